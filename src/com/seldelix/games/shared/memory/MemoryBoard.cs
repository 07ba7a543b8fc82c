/*
 * Runs a memory card game inside a panel. StartGame wires the buttons, loads the saved record
 * times and starts a coroutine that loads one texture per card path. Each loaded texture becomes a
 * card, and each card is then duplicated to make a pair. The cards are shuffled into grid slots
 * and flipped one by one, and then play begins. Update checks a pair once two cards are selected.
 * Matches are scored and removed, mismatches are turned back, and removing the last card ends the
 * game and saves the time. The grid buttons restart with the other layout, and _gameState (INIT,
 * LOAD, PLAY, FINISH) gates each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.reader.utils;
using com.next.utils;

namespace com.seldelix.games.shared.memory
{
	
	public class MemoryBoard : MonoBehaviour, IMemoryCardListener
	{
		#region constants

		/// <summary>
		/// Subtracted from the board's vertical offset, which shifts the whole grid down by this
		/// many units.
		/// </summary>
		float GRID_BUTTOM_SAFEZONE = 39;
		/// <summary>
		/// A percentage of the card texture width, used as the gap between cards; with a 200 px
		/// card the gap is 13.
		/// </summary>
		float GRID_CARD_PADDING = 6.5f;
		/// <summary>
		/// The number of digits the score label is zero-padded to.
		/// </summary>
		int SCORE_FILL_COUNT = 4;
		/// <summary>
		/// These are delays in seconds: how long a matched pair stays visible, how long a mismatch
		/// stays face up, the extra lock after flipping back, and the pause before a restart.
		/// </summary>
		float CARD_REMOVE_TIME = 1.5f;
		float CARD_BACK_FLIP_TIME = 2.0f;
		float CARD_USER_REACT = 0.5f;
		float WAIT_TO_RESTART_GAME = 0.1f;
		#endregion
	
		/// <summary>
		/// Holds the cards still on the board; matched cards are removed, and an empty list means
		/// the game is finished.
		/// </summary>
		List<MemoryCard> _gameCards;
		
		/// <summary>
		/// Holds the cards picked this turn, at most two.
		/// </summary>
		List<MemoryCard> _discoveredCards = new List<MemoryCard> ();
		
		/// <summary>
		/// A permutation of card indices: slot i holds card _randomizeCardPositions[i], and the
		/// start flip walks it from the end.
		/// </summary>
		List<int> _randomizeCardPositions;
		
		int cardDepth = 1;
		
		bool _gameTimeRunning;
		
		float _startTime;
		
		float _gameTime;
		
		int _curPlayerScore;
	
		/// <summary>
		/// Cleared once a pair check starts and set again by the coroutine that resolves it, so
		/// each selected pair is checked only once.
		/// </summary>
		bool _enableAllCards = true;
		GameState _gameState;
		#region public properties for unity components view part

		/// <summary>
		/// Must be assigned before StartGame, since nearly every method reads it; assigning it also
		/// hides the score widgets when the config has no scoreboard.
		/// </summary>
		public MemoryConfig MemoryConfig {
			get {
				return _memoryConfig;
			}
			set {	
				_memoryConfig = value;
				hideGameScoreBoardIfNeeded ();
			}
		}

		public UISprite GameScoreBoard;
	
		public UILabel GameScoreLabel;
	
		public UISprite GameTimeBoard;
	
		public UILabel GameTimeLabel;
		
		public UILabel RecordTimeLabel;
		/* grid layout selection */
		public UIButton SmallGridButton;
		
		public UIButton BigGridButton;
	
		public UIButton CloseButton;
		/* playerStatistics */
		public UIButton RecordButton;
		
		public UILabel RecordLabel;
		#endregion
		
		MemoryConfig _memoryConfig;
	
		#region MemoryBoard methods
		/// <summary>
		/// The order matters: loadCards only proceeds from INIT, and the card and record data it
		/// later uses are set up first.
		/// </summary>
		public void StartGame ()
		{
			_gameState = GameState.INIT;
			setOnClickListeners ();
			loadGameStatistics ();
			loadCards ();
		}
	
		/// <summary>
		/// Runs once all textures are loaded and the cards are placed.
		/// </summary>
		void gameInit ()
		{
			labelsInit ();
			cardGameStartFlip ();
			//notify game controller that game is loaded
			this.MemoryConfig.GameListener.OnGameFinishedLoading (this.MemoryConfig.GameInfo);
		}
		/// <summary>
	    /// Is called when the cards have finished their start flipping.
	    /// </summary>
		void gameStart ()
		{
			_gameState = GameState.PLAY;
			// The shuffle order is needed only for the start flip; setCardsRandomPosition builds a
			// new one on restart.
			_randomizeCardPositions.Clear ();
			_enableAllCards = true;
		}
	
		/// <summary>
		/// Called when the last pair is removed; it stops the timer and reports the final score and
		/// elapsed time.
		/// </summary>
		void gameReady ()
		{
			_gameState = GameState.FINISH;
			_gameTimeRunning = false;
			playSound (this.MemoryConfig.GameFinishedSound);
			saveGameStatistics ();
			this.MemoryConfig.GameListener.OnGameFinished (this.MemoryConfig.GameInfo, new GameScoreInfo (_curPlayerScore, _gameTime));
		}
		/// <summary>
		/// Game restart method. Is called when player selectes a new grid layout.
		/// </summary>
		void gameRestart ()
		{
			// Must be INIT before loadCards below, and it also keeps Update from checking pairs
			// during the reload.
			_gameState = GameState.INIT;
			//Stop all asynchronous framework coroutines like removeCardPair coroutine.
			StopAllCoroutines ();
			//Destroy all cards and delete reference in list
			DestroyCards (_gameCards);
			DestroyCards (_discoveredCards);
			//release ressources from destroyed cards
			Resources.UnloadUnusedAssets ();
			//load new cart layout
			loadCards ();
			//reloadSave
			loadGameStatistics ();
			//update statistics record time label view
			UpdateRecordTimeLabel ();
			SmallGridButton.ReleasePressedState ();
			BigGridButton.ReleasePressedState ();
		}
		#region view methods assiciated button configurations
		/// <summary>
		/// Each frame the two grid buttons' selected state is matched to GridLayoutIndex; an index
		/// other than 0 or 1 leaves them as they are.
		/// </summary>
		void Update ()
		{
			//popup select analog component implementation
			if (this.MemoryConfig.GridLayoutIndex == 1) {
				BigGridButton.IsSelected = true;
				SmallGridButton.IsSelected = false;					
			} else if (this.MemoryConfig.GridLayoutIndex == 0) {
				BigGridButton.IsSelected = false;
				SmallGridButton.IsSelected = true;					
			}
			
			if (_gameState != GameState.PLAY) {
				return;
			}
	
			// Fires once when the second card is selected; after that _enableAllCards stays false
			// until the pair is resolved.
			if (_discoveredCards.Count == 2 && _enableAllCards) {
				_enableAllCards = false;
				CheckCardPair ();
			}
			
			// The timer only runs after the first card click, and it measures from _startTime.
			if (_gameTimeRunning) {
				_gameTime = Time.time - _startTime;
				GameTimeLabel.text = calculateTimer (_gameTime);
			}
		}
		
		/// <summary>
		/// The big grid button takes the first left slot, the small one the second left slot, and
		/// the close button the first right slot.
		/// </summary>
		public void repositionButtons (Vector2 objectSize)
		{
			BigGridButton.transform.localPosition = getLeftButtonPositionForPosition (0, objectSize);
			SmallGridButton.transform.localPosition = getLeftButtonPositionForPosition (1, objectSize);
			CloseButton.transform.localPosition = getRightButtonPositionForPosition (0, objectSize);
		}
		
		Vector3 getLeftButtonPositionForPosition (int position, Vector2 viewPortSize)
		{
			// The origin is the viewport centre. With width 1024, edge margin 10, button 60 and
			// gap 5, slot 1 gives 10 + 30 + 65 − 512 = −407.
			float x = (TBConst.buttonMarginToViewPort.x	+ TBConst.buttonSize.x / 2 + position * (TBConst.buttonMargin.x + TBConst.buttonSize.x)) - (viewPortSize.x / 2);
			float y = (viewPortSize.y / 2) - (TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y / 2);
			return new Vector3 (x, y, 0);
		}
		
		Vector3 getRightButtonPositionForPosition (int position, Vector2 viewPortSize)
		{
			// Mirrors the left layout from the right edge; y is the same top-aligned row.
			float x = (viewPortSize.x / 2) - (TBConst.buttonMarginToViewPort.x + TBConst.buttonSize.x / 2 + position * (TBConst.buttonMargin.x + TBConst.buttonSize.x));
			float y = (viewPortSize.y / 2) - (TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y / 2);
			return new Vector3 (x, y, 0);
		}
		#endregion
		
		/// <summary>
		/// Sets the on click listeners of the close button and
		/// the grid layout buttons.
		/// </summary>
		void setOnClickListeners ()
		{
	
			// The close handler is added with +=, so each StartGame call adds another one; the
			// grid handlers use =, which replaces any earlier handler.
			UIEventListener.Get (CloseButton.gameObject).onClick += gameCloseClick;
			SmallGridButton.IsSelected = true;
			UIEventListener.Get(SmallGridButton.gameObject).onClick = delegate(GameObject go)
			{
				changeToSmallGridSize ();
			};
			
			UIEventListener.Get(BigGridButton.gameObject).onClick = delegate(GameObject go)
			{
				changeToBigGridSize ();
			};
			
		}
		
		void UpdateRecordTimeLabel ()
		{
			// Layout 0 shows the 16 record and layout 1 the 30 record; any other index leaves the
			// label unchanged.
			if (this.MemoryConfig.GridLayoutIndex == 0) {
				RecordTimeLabel.text = calculateTimer (this.MemoryConfig.PlayerRecordTime16);					
			} else if (this.MemoryConfig.GridLayoutIndex == 1) {
				RecordTimeLabel.text = calculateTimer (this.MemoryConfig.PlayerRecordTime30);					
			}
		}
		
		void gameCloseClick (GameObject sender)
		{
			this.MemoryConfig.GameListener.OnGameClosed (this.MemoryConfig.GameInfo);
		}
	
		void OnDestroy ()
		{
			StopAllCoroutines ();
			DestroyResources ();
		}
	
		void DestroyResources ()
		{
			//Destroy all game cards and release reference
			DestroyCards (_gameCards);
			DestroyCards (_discoveredCards);
			//Destroy all unity components
			Destroy (GameScoreLabel);
			Destroy (GameTimeLabel);
			Destroy (RecordTimeLabel);
			//release ressources unused assets 
			Resources.UnloadUnusedAssets ();
		}
	
		void DestroyCards (List<MemoryCard> memoryCards)
		{
			// Destroys every card and then empties the list, so the list holds no references to
			// destroyed objects.
			foreach (MemoryCard duplicate in memoryCards) {
				duplicate.DestroyCard ();
			}
			memoryCards.Clear ();
		}
	
		void labelsInit ()
		{
			_curPlayerScore = 0;
			GameTimeLabel.text = "00:00";
			// With SCORE_FILL_COUNT 4, a score of 0 is shown as "0000".
			GameScoreLabel.text = fillScoreString (_curPlayerScore.ToString ());
			UpdateRecordTimeLabel ();
		}
		
		void updateScoreDisplay ()
		{
			// With the default 100 points, the first pair shows "0100".
			_curPlayerScore += this.MemoryConfig.PointsForCoverAPair;
			GameScoreLabel.text = fillScoreString (_curPlayerScore.ToString ());
		}
		
	
		/// <summary>
		/// Hides the game score board if needed.
		/// </summary>
		void hideGameScoreBoardIfNeeded ()
		{
			// Without a scoreboard, the score and record widgets are hidden and the time board and
			// label are centred horizontally at x = 0.
			if (!_memoryConfig.GameHasScoreboard) {
				this.GameScoreBoard.gameObject.SetActive (false);
				this.GameScoreLabel.gameObject.SetActive (false);
				this.RecordButton.gameObject.SetActive (false);
				this.RecordLabel.gameObject.SetActive (false);
				this.GameTimeBoard.gameObject.transform.localPosition = new Vector3 (0, GameTimeBoard.gameObject.transform.localPosition.y, GameTimeBoard.gameObject.transform.localPosition.z);
				this.GameTimeLabel.gameObject.transform.localPosition = new Vector3 (0, GameTimeLabel.gameObject.transform.localPosition.y, GameTimeLabel.gameObject.transform.localPosition.z);
			}
		}
		#endregion

		#region initial card board creation methods 
		void loadCards ()
		{
			// Switching to LOAD means a second call cannot start a parallel load.
			if (_gameState == GameState.INIT) {
				_gameState = GameState.LOAD;
				_gameCards = new List<MemoryCard> ();
				// BoardSize is set from the GridLayout entry selected by GridLayoutIndex, and
				// positionVectors later reads it as columns and rows.
				this.MemoryConfig.BoardSize = Point2D.Add (this.MemoryConfig.GridLayout [this.MemoryConfig.GridLayoutIndex].x, this.MemoryConfig.GridLayout [this.MemoryConfig.GridLayoutIndex].y);
				StartCoroutine (loadAllCardTextures ());
			}
			
		}

		IEnumerator loadAllCardTextures ()
		{
			/* loads cards from filepaths */
			List<string> standardGridCardPaths = this.MemoryConfig.CardPaths [this.MemoryConfig.GridLayoutIndex];
			foreach (string cardPath in standardGridCardPaths) {
				// Waiting on each nested coroutine loads files one after another, so card numbers
				// follow the order of the paths.
				yield return StartCoroutine (loadFile (cardPath));
			}
			cardsLoadedReady ();
		}

		IEnumerator loadFile (string url)
		{
			WWW www = new WWW (TBUtils.prepareFilePath (url));
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				// A failed file is reported and skipped, and loading goes on with the next path.
				this.MemoryConfig.GameListener.OnGameLoadingError (this.MemoryConfig.GameInfo, "FileLoadError:" + url);
			} else {					
				// Because the card's index is the current list count, the numbers stay contiguous
				// even when files are skipped.
				_gameCards.Add (addGameCard (_gameCards.Count, www.textureNonReadable, this.MemoryConfig.CardBack));	
			}
			www.Dispose ();
		}
		
		void cardsLoadedReady ()
		{
			gameCardsSetup ();			
			gameInit ();				
		}
		
		void gameCardsSetup ()
		{
			addCardPairs ();
			setCardsRandomPosition ();
		}
		
		void addCardPairs ()
		{
			// The count is captured before the loop, so the duplicates added during it are not
			// duplicated again. Each copy shares the original's texture and index; for example 8
			// textures give 16 cards numbered 0 to 7 twice, and IsSelectionAPair relies on this.
			int listCount = _gameCards.Count;
			for (int i = 0; i < listCount; i++) {
				MemoryCard duplicate = addGameCard (i, _gameCards [i].FrontFace, this.MemoryConfig.CardBack);
				_gameCards.Add (duplicate);
			}
		}
		
		void setCardsRandomPosition ()
		{
			// The list must not be empty: every card is sized from the first card's texture width.
			float gameCardSize = _gameCards [0].FrontFace.width;
			float gameCardPadding = gameCardSize / 100 * GRID_CARD_PADDING;
			List<Vector3> possiblePositions = positionVectors (gameCardSize, gameCardPadding);
			_randomizeCardPositions = randomCardsPositions ();
			for (int i = 0; i < _gameCards.Count; i++) {
				int randmomId = _randomizeCardPositions [i];
				// Shuffles by placement: card _randomizeCardPositions[i] goes to slot i.
				_gameCards [randmomId].cachedTransform.localPosition = possiblePositions [i];
				// Cards are created inactive and become visible only here.
				_gameCards [i].cachedGameObject.SetActive (true);
				_gameCards [i].depth = cardDepth;
			}
		}

		List<int> randomCardsPositions ()
		{
			List<int> result = new List<int> ();
			// Draws random indices and keeps only unseen ones until it has a permutation of 0 to
			// n−1; Random.Range with ints excludes the upper bound, and with no cards the result
			// is empty.
			while (result.Count < _gameCards.Count) {
				int randomposition = Random.Range (0, _gameCards.Count);
				if (!result.Contains (randomposition)) {
					result.Add (randomposition);
				}
			}
			return result;
		}
		
		List<Vector3> positionVectors (float size, float padding)
		{
			List<Vector3> result = new List<Vector3> ();
			// Note special case where if boardSize height is not a multiple of 2, adjustment is needed 
			int gameoardHeightAdjustment = (((this.MemoryConfig.BoardSize.y / 2) % 2) == 0) ? 1 : 2;
			// Half the span of the columns and rows, in units of card plus gap; slot 0 sits at
			// this corner.
			Vector2 boardVector = new Vector2 ((size + padding) * (this.MemoryConfig.BoardSize.x - 1) * 0.5f, (size + padding) * (this.MemoryConfig.BoardSize.y - gameoardHeightAdjustment) * 0.5f - GRID_BUTTOM_SAFEZONE);
			
			for (int i = 0; i < _gameCards.Count; i++) {
				// With 4 columns, slot 5 falls in column 1, row 1.
				float x = (i % this.MemoryConfig.BoardSize.x) * (size + padding);
				// Row index comes from integer division by the board width, as the column does.
				float y = Mathf.RoundToInt (i / this.MemoryConfig.BoardSize.x) * (size + padding);
				// Slots are subtracted from the corner, so later slots move toward negative x and
				// y.
				result.Add (new Vector3 (boardVector.x - x, boardVector.y - y, 0));
			}
			return result;
		}
		#region game animation is all starting from here ...
		void cardGameStartFlip ()
		{
			// Flips run from the last slot with 0.02 s between them. With 16 cards the last flip
			// starts at about 0.31 s, and play begins about 1 s after the chain ends.
			StartCoroutine (waitFliping (0.01f, _gameCards.Count - 1));
		}
		
		IEnumerator waitFliping (float waitTime, int id)
		{
			yield return new WaitForSeconds (waitTime);
			cardFlip (id);
		}

		void cardFlip (int id)
		{ 
			/* set flip animation delay time */
			float startFlipDelay = 0.02f;
			// Each flip schedules the next lower index; reaching −1 ends the chain and schedules
			// gameStart.
			if (id >= 0) {
				//we want to start with last card
				_gameCards [_randomizeCardPositions [id]].StartCardFlip (true);
				StartCoroutine (waitFliping (startFlipDelay, id - 1));
			} else {
				StartCoroutine (waitGameBegin (1));
			}
		}
		
		IEnumerator waitGameBegin (float waitTime)
		{
			yield return new WaitForSeconds (waitTime);
			gameStart ();
		}
		#endregion
		#endregion
		#region Memory Cards Click and Flip methods
		public int GetClickCards {
			get{
				return _discoveredCards.Count;
			}
		}
		/// <summary>
		/// Current found card coordinate in clicked Cards list
		/// </summary>
		/// <param name="card">Card.</param>
		public void markCardAsClicked (MemoryCard card)
		{
			// A third card is ignored until the current pair has been resolved.
			if (isFirstClickedCard ()) {
				_discoveredCards.Add (card);
			} 
		}
	
		bool isFirstClickedCard ()
		{
			return _discoveredCards.Count < 2;
		}
		#region card click and flip methodss 
		/// <summary>
		/// Only called from Update while _enableAllCards is set; both coroutines set it back once
		/// they finish.
		/// </summary>
		void CheckCardPair ()
		{
			if (IsSelectionAPair ()) {
				StartCoroutine (removeCardPair ());
			} else {
				StartCoroutine (flipCardsBack ());
			}
		}
		
		bool IsSelectionAPair ()
		{
			return _discoveredCards [0].CardNumber == _discoveredCards [1].CardNumber;
		}
		
		IEnumerator removeCardPair ()
		{
			// Gives the player time to see the matched pair before it disappears.
			yield return new WaitForSeconds (CARD_REMOVE_TIME);
			//draw score
			updateScoreDisplay ();
			_gameCards.Remove (_discoveredCards [0]);
			_gameCards.Remove (_discoveredCards [1]);
			_discoveredCards [0].DestroyCard ();
			_discoveredCards [1].DestroyCard ();
			_discoveredCards.Clear ();
			_enableAllCards = true;
			playSound (MemoryConfig.SoundFindCardPair);
			// Removing the last pair ends the game.
			if (_gameCards.Count == 0) {
				gameReady ();
			}
		}
		
		IEnumerator flipCardsBack ()
		{
			// Leaves a mismatched pair face up for a while, then starts turning both back.
			yield return new WaitForSeconds (CARD_BACK_FLIP_TIME);
			foreach (MemoryCard card in _discoveredCards) {
				card.StartCardFlip (false);
			}
			// Keeps new selections blocked until the back flips are under way.
			yield return new WaitForSeconds (CARD_USER_REACT);
			_discoveredCards.Clear ();
			_enableAllCards = true;
		}
		#endregion
		#endregion
		#region implementing some methods assigned to button click listeners
		void changeToSmallGridSize ()
		{
			// Clicks are ignored while in INIT, that is, during loading setup or while a restart
			// is already pending.
			if (_gameState != GameState.INIT) {
				SmallGridButton.IsSelected = true;
				BigGridButton.IsSelected = false;
				// The timer is reset so the new round's clock starts on its first card click.
				StartCoroutine (waitToRestartGame (0));
				resetGameTimer ();
			}
		}		
		void changeToBigGridSize ()
		{
			if (_gameState != GameState.INIT) {
				BigGridButton.IsSelected = true;
				SmallGridButton.IsSelected = false;
				StartCoroutine (waitToRestartGame (1));
				resetGameTimer ();
			}
		}
		IEnumerator waitToRestartGame (int newGridLayoutIndex)
		{
			// Setting INIT right away blocks repeated grid clicks and pair checks during the wait.
			_gameState = GameState.INIT; 
			yield return new WaitForSeconds (WAIT_TO_RESTART_GAME);
			this.MemoryConfig.GridLayoutIndex = newGridLayoutIndex;
			gameRestart ();
		}
		#endregion
		#region manage other informations like game sounds
		public void onCardClicked (MemoryCard clickedCard)
		{
			//set press and release action allowed.
			if (clickOnCardsEnabled ()) {
				// The first valid click of a round starts the clock.
				startGameTimeIfNeeded ();
				manageClick (clickedCard);	
			}
		}
		
		void startGameTimeIfNeeded ()
		{
			if (!_gameTimeRunning) {
				_gameTimeRunning = true;	
				_startTime = Time.time;
			}
		}
		/// <summary>
		/// Resets the game timer. For example when grid is changed the timer starts new without click.
		/// </summary>
		void resetGameTimer ()
		{
			_startTime = Time.time;
			_gameTimeRunning = false;
		}
		
		void manageClick (MemoryCard clickedCard)
		{
			// The card is marked unclickable so the same card cannot fill both selection slots.
			if ((GetClickCards <= 1) && clickedCard.CardClickable) {
				playSound (MemoryConfig.SoundCardflipStart);
				markCardAsClicked (clickedCard);
				clickedCard.CardClickable = false;
				clickedCard.StartCardFlip (false);
			}
		}
		
		bool clickOnCardsEnabled ()
		{
			return _gameState == GameState.PLAY;
		}
		
		public void onCardFliped (MemoryCard clickedCard)
		{
			// Cards call this when they finish turning face down, including during the start flip.
			playSound (this.MemoryConfig.SoundCardflipEnd);
		}
		#endregion
		#region some helpers
		string calculateTimer (float time)
		{
			// For 125.4 s: it rounds to 125, giving 2 minutes and 5 seconds, shown as "02:05".
			float minutes = Mathf.RoundToInt (time) / 60;
			float seconds = Mathf.RoundToInt (time) % 60;
			return fillTimerString (minutes) + ":" + fillTimerString (seconds);
		}
		
		string fillTimerString (float time)
		{
			int timer = Mathf.RoundToInt (time);
			// Only single digits are padded; 100 minutes or more prints three digits.
			return timer < 10 ? "0" + timer : timer.ToString ();
		}
		
		string fillScoreString (string score)
		{
			string result = string.Empty;
			// Scores longer than the fill count are not padded: "100" becomes "0100" and "12300"
			// stays as it is.
			for (int i = 0,j = SCORE_FILL_COUNT - score.Length; i < j; i++) {
				result = result + "0";
			}
			return result + score;
		}
		
		void playSound (AudioClip playSnd)
		{
			if (playSnd != null) {
				// A missing clip is skipped; the clip plays at the world origin.
				AudioSource.PlayClipAtPoint (playSnd, Vector3.zero);
			}
		}
	
		MemoryCard addGameCard (int index, Texture2D front, Texture2D back)
		{
			// The object starts inactive under the game panel; setCardsRandomPosition activates it
			// after placement.
			GameObject go = new GameObject ("card_" + index);
			go.SetActive (false);
			go.transform.parent = this.MemoryConfig.GamePanel.transform;
			// The collider lets the card receive the press events its OnPress handler uses.
			go.AddComponent<BoxCollider> ();
			MemoryCard card = go.AddComponent<MemoryCard> ();
			card.CardListener = this;
			card.FrontFace = front;
			card.BackFace = back;
			// The card is square, at 90% of the texture width.
			card.transform.localScale = new Vector3 (front.width * 0.9f, front.width * 0.9f, 1);
			card.CardNumber = index;
			// The card starts out showing its back.
			card.SetCardTexture (true);

			return card;
		}
		#endregion
		#region saving and loading game statistics
		void loadGameStatistics ()
		{
			// InitPrefData creates a zeroed save file if none exists, so LoadPrefData can read it.
			MemoryPlayerSaver.InitPrefData ();
			MemoryPlayerPrefs prefs = MemoryPlayerSaver.LoadPrefData ();
			MemoryConfig.PlayerRecordTime16 = prefs.GameTime16;
			MemoryConfig.PlayerRecordTime30 = prefs.GameTime30;
		}
		
		void saveGameStatistics ()
		{
			MemoryPlayerPrefs prefs = MemoryPlayerSaver.LoadPrefData ();
			bool isNewRecory = false;
			
			if (this.MemoryConfig.GridLayoutIndex == 0) {
				// A stored time of 0 means there is no record yet, so the first finish always
				// counts as a record.
				if (prefs.GameTime16 > _gameTime || prefs.GameTime16 == 0) {
					// The file is overwritten as a whole, so the other layout's stored time is
					// passed through unchanged.
					MemoryPlayerSaver.SavePrefObject (_curPlayerScore, _gameTime, prefs.GameTime30);
					isNewRecory = true;
				}				
			} else if (this.MemoryConfig.GridLayoutIndex == 1) {
				if (prefs.GameTime30 > _gameTime || prefs.GameTime30 == 0) {
					MemoryPlayerSaver.SavePrefObject (_curPlayerScore, prefs.GameTime16, _gameTime);
					isNewRecory = true;
				}
			}
			if (isNewRecory) {
				
				// Reloads from the file so the config and the record label show the new time.
				loadGameStatistics ();
				UpdateRecordTimeLabel ();
			}
		}
		#endregion
	}
}
