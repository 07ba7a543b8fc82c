/*
 * Drives a picture book inside a Unity scene: it shows the book's scenes one page at a time, with
 * an optional imprint page after the last scene, and it can swap the reader out for a mini game
 * and back. A page change runs through DisplayPage, then displayScene, which builds the new
 * layout, textblade and window box off to the side, then flipPage, which hands old and new to
 * TBPageFlip. The flip's start, middle and finish callbacks unload the old page, load the new one,
 * and then restart animations, hints and the speaker. The current/previous field pairs hold the
 * incoming and outgoing page during a flip, and the shared singletons (animation core, speaker,
 * audio recorder, hint manager, page flip) carry the running scene. Games pause the scene, zoom a
 * screenshot in, rotate to landscape and start; closing reverses those steps and resumes the
 * scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using com.next.utils;
using com.seldelix.epub.model.games;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.parsing;
using com.seldelix.games.shared;
using com.seldelix.games.shared.doodle;
using com.seldelix.games.shared.match;
using com.seldelix.games.shared.memory;
using com.seldelix.games.shared.puzzle;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.presentation.audiorecorder;
using com.seldelix.reader.presentation.controlpanel;
using com.seldelix.reader.presentation.imprint;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.presentation.pageflip;
using com.seldelix.reader.presentation.popup;
using com.seldelix.reader.presentation.speaker;
using com.seldelix.reader.presentation.textblade;
using com.seldelix.reader.presentation.window;
using com.seldelix.reader.utils;

namespace com.seldelix.reader.picturebook
{
	public class PicturebookReader:MonoBehaviour,IReader
	{
		
		
		/// <summary>
		/// Every event starts with an empty delegate, so raising it when nobody has subscribed does
		/// nothing instead of throwing.
		/// </summary>
		public event System.Action IsReadyToStartScene = delegate{};
		public event System.Action<int> PageLoaded = delegate{};
		public event System.Action<int> PageUnloaded = delegate{};
		public event System.Action PageTransitionWillStart = delegate{};
		public event System.Action PageTransitionDidStart = delegate{};
		public event System.Action PageTransitionDidFinish = delegate{};
		public event System.Action ReaderWillChangeLanguage = delegate{};
		public event System.Action<string> ReaderInitFailed = delegate {};
		public event System.Action DisabledUserInteraction = delegate{};
		public event System.Action EnabledUserInteraction = delegate{};

		/// <summary>
		/// Read only on the imprint page, where setNavigationElementsVisibility ANDs them with
		/// HasPreviousPage and HasNextPage to enable the arrow buttons.
		/// </summary>
		public bool LeftNavigationControlAllowedOnImprintPage = true;
		public bool RightNavigationControlAllowedOnImprintPage = true;

		/// <summary>
		/// Read in onPageFlipAnimationFinished: when false, that one flip does not start the scene,
		/// and the flag is set back to true, so setting it false suppresses exactly one automatic
		/// start.
		/// </summary>
		public bool StartSceneAutomatically = true;

		/// <summary>
		/// Resolved again on every access, so this class keeps no reference of its own to the core
		/// reader.
		/// </summary>
		private com.seldelix.reader.core.Reader reader { get { return com.seldelix.reader.core.Reader.Instance; } }

		/// <summary>
		/// Non-empty text adds one extra page at index NumberOfPages and is the content handed to
		/// TBImprintLayout.
		/// </summary>
		public string BookImprint;

		private ExtendedBookDetails bookDetails;
		
		/// <summary>
		/// Raw page index; NumberOfCurrentPage ignores it while the imprint layout is current.
		/// </summary>
		private int curPageNumber = 0;
		/// <summary>
		/// Target of numberOfNextPage and numberOfPreviousPage when stepping would leave the range,
		/// so stepping past either end lands on page 0.
		/// </summary>
		private static int FALLBACK_PAGE = 0;

		/// <summary>
		/// Null on the imprint page, because getScene returns null for it, and also when no scene
		/// carries the requested SceneNumber.
		/// </summary>
		private TBPicturebookScene currentScene;

		/// <summary>
		/// Each current/previous pair holds the incoming and outgoing page during a flip; layouts
		/// and textblades are destroyed at flip middle, and window boxes at flip finish.
		/// </summary>
		private TextbladeController currentTextblade;
		private TextbladeController previousTextblade;
		private TBLayout currentLayout;
		private TBLayout previousLayout;
		private TBWindowBoxLayout currentWindowBox;
		private TBWindowBoxLayout previousWindowBox;

		private TBControlPanel controlPanel {get{return reader.ControlPanel;}}

		/// <summary>
		/// Computed in DisplayPage from the old and new page numbers and passed on as the flip
		/// direction.
		/// </summary>
		private bool isNextPageFlipForward = true;
		/// <summary>
		/// Carried from scene to scene so that a new textblade opens in the state the last one was
		/// left in; the two Save handlers update it.
		/// </summary>
		private TextbladeConfig.TextbladeStatus lastTextbladeState = TextbladeConfig.TextbladeStatus.closed;
		/// <summary>
		/// True only for a language reload. The flip then starts without waiting for the control
		/// panel, the panel is not repositioned at flip middle, and the panel is closed after the
		/// flip.
		/// </summary>
		private bool closeControlPanelAfterPageFlip = false;


		/// <summary>
		/// Set in Initialize and ChangeLanguage; ChangeLanguage stores codes upper-cased.
		/// </summary>
		private string currentLanguage;
		/// <summary>
		/// Cleared only when a parse succeeds; while set, Co_StartAnimationsWhenReady stops waiting
		/// for animation data.
		/// </summary>
		private bool animationParsingFailed;
		/// <summary>
		/// Incremented for each background parse task and decremented in either callback;
		/// Co_CheckIfReadyToStartScene keeps waiting while it is above zero.
		/// </summary>
		private int animationParseTasksRunning;
		/// <summary>
		/// Guards StartReaderScene and ResumeReaderScene against starting twice; PauseReaderScene
		/// and stopReaderScene clear it.
		/// </summary>
		private bool isReaderSceneRunning = false;
		private bool isTextHighlightingActive = false;
		private bool areBackgroundSoundsActive = true;
		/// <summary>
		/// Captured by PauseReaderScene so that ResumeReaderScene restarts the speaker only if it
		/// was enabled.
		/// </summary>
		private bool wasSpeakerActiveBeforePausingReaderScene;
		
		/// <summary>
		/// Non-null while the popup is open, which stops OpenAudioRecorderUI from creating a second
		/// one.
		/// </summary>
		private TBMultiPopupViewController audioRecorderPopup;

		private UIPanel readerPanel { get { return reader.ReaderPanel; } }

		/// <summary>
		/// Passed into every game config; it is kept from StartGame on.
		/// </summary>
		private IGameListener currentGameListener;
		/// <summary>
		/// Non-null from game start until destroyGame; IsInGame reports this.
		/// </summary>
		private Game curGame;
		/// <summary>
		/// Needs a layout to be loaded, because it reads currentLayout directly.
		/// </summary>
		public UnityEngine.GameObject currentLayoutParent { get { return currentLayout.LayoutParent; } }

        /// <summary>
        /// Write-only; it sets static flags on four classes, so it affects every instance of them
        /// at once.
        /// </summary>
        public bool ShowDebugUI {
            set {
                TBPicturebookSceneLayout.ShowRegion = value;
                TBSprite.ShowTouchArea = value;
                AttachedObject.ShowTouchArea = value;
                FreeObjectAnimationCore.ShowTouchArea = value;
            }
        }

        public bool IsInGame {
            get {
                return this.curGame != null;
            }
        }

		/// <summary>
		/// One instance reused for every scene; createTextbladeConfigForScene overwrites its fields
		/// each time.
		/// </summary>
		private TextbladeConfig currentTextbladeConfig = new TextbladeConfig();

		/// <summary>
		/// On the first call currentLanguage is null, so getCurrentLanguage yields the book's
		/// default (the first available language, else "DE"); on a later call the language already
		/// chosen is kept.
		/// </summary>
		public void Initialize (ExtendedBookDetails bookDetails)
		{
			this.bookDetails = bookDetails;			
			
			string languageToUse = getCurrentLanguage();

			TBLog.LogInfo("PicturebookReader: Initializing with language: " + languageToUse);
			currentLanguage = languageToUse;
		}
		
		public void FinishInitialization(){
			
		}
		
		public void CloseUI ()
		{
			CloseAudioRecorderUI();
		}
		
		/// <summary>
		/// closeReaderCoroutine has no yield before its end, so all its work runs inside this
		/// StartCoroutine call.
		/// </summary>
		public void Unload ()
		{
			StartCoroutine(closeReaderCoroutine());
		}

		/// <summary>
		/// Stops the scene (animations, hints, recorder, speaker) before destroying the layouts and
		/// singletons it uses, and unloads unreferenced assets only after everything has been
		/// released.
		/// </summary>
		private IEnumerator closeReaderCoroutine(){
			stopReaderScene();
			
			destroyReaderModel();
			
			destroyLogicInstances();

			Resources.UnloadUnusedAssets();
			
			yield break;
		}

		/// <summary>
		/// Releases both layouts, the current window box and both textblades, nulling each field so
		/// that a repeated call skips them.
		/// </summary>
		private void destroyReaderModel() {
			if (previousLayout != null) {
				previousLayout.Destroy ();
				previousLayout = null;
			}

			if (currentLayout != null) {
				currentLayout.Destroy ();
				currentLayout = null;
			}

			if (currentWindowBox != null) {
				currentWindowBox.Destroy ();
				currentWindowBox = null;
			}

			destroyPreviousTextblade ();
			destroyCurrentTextblade ();
		}
		
		/// <summary>
		/// Tears down the five singleton services this reader drives.
		/// </summary>
		private void destroyLogicInstances() {
			TBAudioRecorder.Instance.DestroyInstance ();
			TBSpeaker.Instance.DestroyInstance ();
			TBAnimationCore.Instance.DestroyInstance();
			TBHintManager.Instance.DestroyInstance();
			TBPageFlip.Instance.DestroyInstance ();
		}

		/// <summary>
		/// Example with 10 scenes: from page 9 the next page is 10, which is the imprint when there
		/// is one; without an imprint DisplayPage finds 10 unavailable and shows page 0. From the
		/// imprint itself the next page is FALLBACK_PAGE.
		/// </summary>
		public void DisplayNextPage(bool animated)
		{
			DisplayPage(numberOfNextPage, animated);
		}

		/// <summary>
		/// From page 0 the target is FALLBACK_PAGE, so page 0 is displayed again.
		/// </summary>
		public void DisplayPreviousPage(bool animated)
		{
			DisplayPage(numberOfPreviousPage, animated);
		}

		public void DisplayPage(int pageNumber, bool animated)
		{
			DisplayPage(pageNumber, getCurrentLanguage(), animated);
		}

		/// <summary>
		/// Valid pages are 0 to NumberOfPages-1, plus NumberOfPages when an imprint exists; with 10
		/// scenes that is 0 to 9, or 0 to 10.
		/// </summary>
		private bool IsPageAvailable (int page)
		{
			return page >= 0 && (page < NumberOfPages || (page < NumberOfPages + 1 && HasImprint));
		}

		/// <summary>
		/// Full page change: clamp, lock interaction (unlocked again in
		/// onPageFlipAnimationFinished), switch language before the layout is built so the new
		/// layout uses it, record the page numbers, pick the scene, and display it.
		/// </summary>
		public void DisplayPage (int pageNumber, string languageCode, bool animated)
		{
			if (!IsPageAvailable(pageNumber))
			{
				TBLog.LogWarning("Page " + pageNumber + " not available!");
				// Any unavailable number, negative or too large, is replaced by page 0 after a
				// warning.
				pageNumber = 0;
			}

			DisableUserInteraction();

			ChangeLanguage(languageCode);
			
			// currentLayout is still the outgoing one here, so NumberOfCurrentPage reports the
			// page being left (NumberOfPages on the imprint), and this comparison gives the flip
			// direction.
			isNextPageFlipForward = (NumberOfCurrentPage < pageNumber);
			
			NumberOfPreviousPage = NumberOfCurrentPage;
			// If the imprint is being left, the getter keeps returning NumberOfPages until
			// prepareLayoutsForPageFlip replaces currentLayout.
			NumberOfCurrentPage = pageNumber;
			
			currentScene = getScene(pageNumber);
			
			closeControlPanelAfterPageFlip = false;
			TBLog.LogInfo("DisplayPage: " + pageNumber + " language: " + languageCode + " animated: "	+ animated);
			
			if (pageNumberIsImprintPage (pageNumber)) {
				displayScene (animated, true);
			} else {
				// Runs before displayScene replaces currentLayout, so the IsImprintPage checks
				// inside it see the page being left.
				triggerSceneAnimationParseTaskIfNeeded ();
				displayScene (animated, false);
			}
		}

		public bool HasNextPage
		{
			get
			{
				// On the last scene this is true only with an imprint; on the imprint it is always
				// false.
				return IsPageAvailable(NumberOfCurrentPage + 1);
			}
		}

		public bool HasPreviousPage
		{
			get
			{
				// On the imprint NumberOfCurrentPage equals NumberOfPages, so this is true
				// whenever the book has scenes.
				return NumberOfCurrentPage > 0;
			}
		}
		
		public int NumberOfPages
		{
            get
            {
                // Counts story scenes only; the imprint page is not included.
                return this.bookDetails.BookScenes.Count;
            }
		}

        public int ShiftTextOption
        {
            get
            {
                return this.bookDetails.BookReaderConfig.ReaderOption;
            }
        }

        public BookOrientation ReaderOrientation
        {
            get
            {
                return this.bookDetails.BookReaderConfig.Orientation;
            }
        }

		public int NumberOfCurrentPage
        {
            get
            {
                // The page is decided by the layout's type, not by curPageNumber, so while the
                // imprint layout is shown the number is NumberOfPages.
                if (this.IsImprintPage) {
                    return this.NumberOfPages;
                }
                return this.curPageNumber;
            }
            set
            {
                this.curPageNumber = value;
            }
        }

        public long CurrentChapter
        {
            get
            {
                return this.NumberOfCurrentPage;
            }
        }

        public long CurrentProgress
        {
            get
            {
                // Always 0.
                return 0;
            }
        }

        public bool IsImprintPage {
            get {
				// Changes as soon as prepareLayoutsForPageFlip installs the new layout, which is
				// before the flip animation starts.
				return (this.currentLayout is TBImprintLayout);
            }
        }
		
		public int NumberOfPreviousPage { get; set; }

		private int numberOfNextPage
		{
			get
			{
				// Uses the current page's getter, so on the imprint (NumberOfPages) this wraps to
				// FALLBACK_PAGE.
				return (NumberOfCurrentPage < NumberOfPages) ? NumberOfCurrentPage + 1 : FALLBACK_PAGE;
			}
		}

		private int numberOfPreviousPage
		{
			get
			{
				return (NumberOfCurrentPage > 0) ? NumberOfCurrentPage - 1 : FALLBACK_PAGE;
			}
		}

		/// <summary>
		/// Clamps to the range 0 to NumberOfPages; with 10 scenes, -3 becomes 0 and 12 becomes 10.
		/// The upper bound is the count itself, so a clamped value may match no SceneNumber, and
		/// getScene then returns null.
		/// </summary>
		private int getClosestValidPageNumber (int pageNumber)
		{
			int pageToReturn = pageNumber;

			if (pageNumber < 0)
			{
				pageToReturn = 0;
			}
			else if (pageNumber > NumberOfPages)
			{
				pageToReturn = NumberOfPages;
			}

			return pageToReturn;
		}

        public bool HasImprint {
			get {
				return !string.IsNullOrEmpty(BookImprint);
			}
		}

        private bool pageNumberIsImprintPage ( int pageNumber) {
            TBLog.LogInfo("pageNumberIsImprintPage: " + pageNumber + " == " + NumberOfPages + " && HasImprint ? : " + (pageNumber == NumberOfPages) + " && " + HasImprint);
            // Index NumberOfPages is the imprint only when imprint text exists; without it, that
            // index is simply out of range.
            return pageNumber == NumberOfPages && this.HasImprint;
        }

        /// <summary>
        /// Called at flip middle, after currentLayout has become the new page. Each arrow is shown
        /// only if the page's settings allow it and a page exists in that direction; the imprint
        /// uses this class's two flags, a scene uses its frame's flags, and anything else uses
        /// availability alone.
        /// </summary>
        private void setNavigationElementsVisibility ()
        {
			if (controlPanel != null)
			{
	            if (this.IsImprintPage)
	            {
					TBLog.LogInfo("setNavigationElementsVisibility for Imprint : HasPreviousPage:" + HasPreviousPage + "  HasNextPage: " + HasNextPage + " LeftNavigationControlAllowedOnImprintPage: " + LeftNavigationControlAllowedOnImprintPage + " RightNavigationControlAllowedOnImprintPage: " + RightNavigationControlAllowedOnImprintPage);
					controlPanel.SetPrevPageButtonActive (this.LeftNavigationControlAllowedOnImprintPage && this.HasPreviousPage);
	                controlPanel.SetNextPageButtonActive (this.RightNavigationControlAllowedOnImprintPage && this.HasNextPage);
	            }
	            else if (currentScene != null && currentScene.SceneFrame != null)
	            {
					TBLog.LogInfo("setNavigationElementsVisibility for Scene : HasPreviousPage:" + HasPreviousPage + "  HasNextPage: " + HasNextPage + " currentScene.SceneFrame.IsLeftNavigationControlVisible: " + currentScene.SceneFrame.IsLeftNavigationControlVisible + " currentScene.SceneFrame.IsRightNavigationControlVisible: " + currentScene.SceneFrame.IsRightNavigationControlVisible);
	                controlPanel.SetPrevPageButtonActive (currentScene.SceneFrame.IsLeftNavigationControlVisible && this.HasPreviousPage);
	                controlPanel.SetNextPageButtonActive (currentScene.SceneFrame.IsRightNavigationControlVisible && this.HasNextPage);
	                
	                // needed for imprint. User may hide left navigation controls, so we have to set back play button.
	                controlPanel.ForceAlternativePlayButtonPosition = !currentScene.SceneFrame.IsLeftNavigationControlVisible;
	            }
	            else
	            {
					TBLog.LogInfo("setNavigationElementsVisibility for Else : HasPreviousPage:" + HasPreviousPage + "  HasNextPage: " + HasNextPage);
					controlPanel.SetPrevPageButtonActive (this.HasPreviousPage);
					controlPanel.SetNextPageButtonActive (this.HasNextPage);
					// Reset here and in the scene branch; the imprint branch leaves the previous
					// value in place.
					controlPanel.ForceAlternativePlayButtonPosition = false;
	            }

				// The recorder play button depends on a recording existing, and its position
				// depends on whether the textblade is open.
				controlPanel.SetAudioRecorderPlayButtonActive (TBAudioRecorder.Instance.HasRecordedAudio ());
				controlPanel.RefreshAudioRecorderPlayButtonPosition (IsTextbladeOpen ());

				controlPanel.RefreshNavigationButtonType(this.IsTextbladeOpen ());
			}
        }

		/// <summary>
		/// Stores the flag and restarts every sound in the animation core; DisableBackgroundSounds
		/// is the mirror image.
		/// </summary>
		public void EnableBackgroundSounds ()
		{
			areBackgroundSoundsActive = true;
			TBAnimationCore.Instance.ARAnimationCore.StartAllSounds ();
		}

		public void DisableBackgroundSounds ()
		{
			areBackgroundSoundsActive = false;
			TBAnimationCore.Instance.ARAnimationCore.StopAllSounds ();	
		}

		public void ChangeLanguageToLanguageWithCode (string code)
		{
			// Does nothing while user interaction is disabled; see ChangeLanguageAndReloadPage.
			ChangeLanguageAndReloadPage(code);
		}

		public string CurrentlyActiveLanguage {
			get {
				return currentLanguage;
			}
		}

		public bool AreBackgroundSoundsActive {
			get {
				return areBackgroundSoundsActive;
			}
		}

		public bool IsTextHighlightingActive {
			get {
				return isTextHighlightingActive;
			}
		}

		public void OpenAudioRecorderUI(){
			if(audioRecorderPopup == null) {
				loadAndDisplayAudioRecorderUI();
			}
		}

		public void CloseAudioRecorderUI(){
			if (audioRecorderPopup != null) {
				// Closes the popup through its rejection path and then drops the reference, so the
				// next OpenAudioRecorderUI builds a fresh popup.
				audioRecorderPopup.OnRejection();
				audioRecorderPopup = null;
			}
		}

		private void loadAndDisplayAudioRecorderUI(){
			// The recorder UI content comes from a prefab under Resources and is shown in a
			// draggable, shadowed content window parented to this GameObject.
			GameObject resourceObject = Resources.Load("Prefabs/AudioRecorderContent") as GameObject;

			PopupViewModel viewModel = new PopupViewModel(null, null, null, resourceObject, null, ReaderLoca.READER_AUDIO_RECORDER_CLOSE, null, null);
			viewModel.IsDraggable = true;
			viewModel.HasShadow = true;
			viewModel.TopBackground = BackgroundColor.Blue;
			viewModel.Width = 125;
			audioRecorderPopup = TBPopupManager.Instance.ShowContentWindow(viewModel, gameObject);
		}

		/// <summary>
		/// Runs from displayScene after the new layout is installed, so the scene number is the new
		/// page's (NumberOfPages on the imprint).
		/// </summary>
		private void configureAudioRecorderForCurrentScene(){
			TBAudioRecorder.Instance.ConfigureCurrentSceneNumber(NumberOfCurrentPage);
			TBAudioRecorder.Instance.ConfigureMaxRecordTimeInSeconds(getMaxRecordTimeInSeconds());
			TBAudioRecorder.Instance.ConfigureRecordedAudioDirectory(getDirectoryForAudioRecorderRecordings());
		}

		private string getDirectoryForAudioRecorderRecordings(){
			// Recordings go under RECORDED_AUDIO_PATH in a folder per book; CreateDirectory also
			// creates any missing parent folders.
			string directoryPath = TBConst.RECORDED_AUDIO_PATH + Path.AltDirectorySeparatorChar + TBUtils.GetBookFolderNameForBookPath(bookDetails.BookFullPath);

			if (!Directory.Exists(directoryPath)) {
				Directory.CreateDirectory(directoryPath);
			} 

			return directoryPath;
		}

		private float getMaxRecordTimeInSeconds(){
			// A configured value of 0 means no limit was set, so the limit becomes 60 seconds per
			// scene; 12 scenes give 720 seconds. The imprint is not counted.
			if (bookDetails.BookReaderConfig.MaxRecordTime == 0) {
				return bookDetails.BookScenes.Count * 60; // 1 minute per scene as default value
			} 

			return bookDetails.BookReaderConfig.MaxRecordTime;
		}

		/// <summary>
		/// Pauses the scene, hides the layout and closes the recorder before anything else. The
		/// listener is stored before the switch because the start methods read it. For an unknown
		/// type only a warning is logged, and the reader stays paused with the layout hidden.
		/// </summary>
		public void StartGame(GameInfo gameInfo, IGameListener listener) {
			PauseReaderScene();
			currentLayout.LayoutFullyVisible(false);
			CloseAudioRecorderUI();

			// The game forces landscape; onCloseScreenshotFinished rotates back to
			// reader.readerOrientation.
			reader.saveReaderOrientation ();

			currentGameListener = listener;
			
			switch (gameInfo.GameType) {
				case GAME_TYPE.MEMORY:
					startMemoryGame();
					break;	
				case GAME_TYPE.PUZZLE:
					startPuzzleGame();
					break;
				case GAME_TYPE.MATCH:
				    this.startMatchGame();
				    break;    
				case GAME_TYPE.DOODLE:
				    this.startPaintGame();
				    break;
				default:
					TBLog.LogWarning("Game not found!");
					break;
			}
		}

		private void startMemoryGame() {
			// Repacks the book's game metadata, the landscape view port, the fixed scale factor,
			// the listener and the scoreboard setting into a game config. The game runs as a
			// component on the reader panel's GameObject and is only shown after the screenshot
			// zoom animation.
			TBMemoryGameMetaData gameMetaData = bookDetails.BookReaderConfig.getGameConfig<TBMemoryGameMetaData>();
			if (gameMetaData != null) {
                MemoryConfig config = GameConfigRepacker.getMemoryConfigFromGameMetaData(gameMetaData, readerPanel.gameObject, this.convertGameViewPortToLandscapeIfNeeded(this.ReaderViewPort), this.gameScaleFactor, currentGameListener, this.reader.GamesHaveScoreboard);
				MemoryGame memoryGame = readerPanel.cachedGameObject.AddComponent<MemoryGame>();
				memoryGame.Config = config;
				// curGame is set before the screenshot so that CloseGame can find the game later.
				curGame = memoryGame;

				CamerashotMaker.Instance.TakeCamerashotOffScreenUsingNGUIHeight(Camera.main, memoryGame, (Screenshot screenShot) =>
                {
                    this.finishedScreenShot(memoryGame, screenShot);
                });
			} else {
				// Without a config the game is not created, and the reader stays paused and hidden
				// as StartGame left it.
				TBLog.LogWarning("Couldn't start memory game. No Configuration Found!");
			}
		}

		/// <summary>
		/// Same steps as startMemoryGame, using the puzzle metadata.
		/// </summary>
		private void startPuzzleGame() {
			TBPuzzleGameMetaData gameMetaData = bookDetails.BookReaderConfig.getGameConfig<TBPuzzleGameMetaData>();
			if (gameMetaData != null) {
                PuzzleConfig config = GameConfigRepacker.getPuzzleConfigFromGameMetaData(gameMetaData, readerPanel.gameObject, this.convertGameViewPortToLandscapeIfNeeded(this.ReaderViewPort), this.gameScaleFactor, currentGameListener, this.reader.GamesHaveScoreboard);
				PuzzleGame puzzleGame = readerPanel.cachedGameObject.AddComponent<PuzzleGame>();
				puzzleGame.Config = config;
				curGame = puzzleGame;

				CamerashotMaker.Instance.TakeCamerashotOffScreenUsingNGUIHeight(Camera.main, puzzleGame, (Screenshot screenShot) =>
                {
                    this.finishedScreenShot(puzzleGame, screenShot);
                });
			} else {
				TBLog.LogWarning("Couldn't start puzzle game. No Configuration Found!");
			}
		}

        /// <summary>
        /// Same steps as startMemoryGame; a missing config is skipped without a warning.
        /// </summary>
        private void startPaintGame() {
            TBDoodleGameMetaData gameMetaData = bookDetails.BookReaderConfig.getGameConfig<TBDoodleGameMetaData>();
            if (gameMetaData != null)
            {
                PaintConfig config = GameConfigRepacker.getPaintConfigFromGameMetaData(gameMetaData, readerPanel.gameObject, this.convertGameViewPortToLandscapeIfNeeded(this.ReaderViewPort), this.gameScaleFactor, currentGameListener, this.reader.GamesHaveScoreboard);
                PaintGame paintGame = readerPanel.cachedGameObject.AddComponent<PaintGame>();
                paintGame.Config = config;
                this.curGame = paintGame;

                CamerashotMaker.Instance.TakeCamerashotOffScreenUsingNGUIHeight(Camera.main, paintGame, (Screenshot screenShot) =>
                {
                    this.finishedScreenShot(paintGame, screenShot);
                });
            }
        }

        private void startMatchGame() {
            // Falls back to a default metadata object, so a match game always starts and the null
            // check below always passes.
            TBMatchGameMetaData gameMetaData = bookDetails.BookReaderConfig.getGameConfig<TBMatchGameMetaData>() ?? new TBMatchGameMetaData();
            if (gameMetaData != null)
            {
                MatchConfig config = GameConfigRepacker.getMatchConfigFromGameMetaData(gameMetaData,  readerPanel.gameObject,this.convertGameViewPortToLandscapeIfNeeded(this.ReaderViewPort), this.gameScaleFactor, currentGameListener, this.reader.GamesHaveScoreboard);
                MatchGame matchGame = readerPanel.cachedGameObject.AddComponent<MatchGame>();
                matchGame.Config = config;
                curGame = matchGame;
    
                CamerashotMaker.Instance.TakeCamerashotOffScreenUsingNGUIHeight(Camera.main, matchGame, (Screenshot screenShot) =>
                {
                    this.finishedScreenShot(matchGame, screenShot);
                });
            }
        }

	    /// <summary>
	    /// In portrait this ignores the argument and returns the core reader's screen with x/y and
	    /// width/height swapped, so (0,0,768,1024) becomes (0,0,1024,768). Otherwise the view port
	    /// is passed through unchanged.
	    /// </summary>
	    private Rect convertGameViewPortToLandscapeIfNeeded(Rect viewPort)
	    {
	        if (this.reader.readerOrientation.IsPortrait())
	        {
	            return new Rect(this.reader.ReaderScreen.y, this.reader.ReaderScreen.x, this.reader.ReaderScreen.height, this.reader.ReaderScreen.width);
	        }

	        return viewPort;
	    }

	    private float gameScaleFactor
	    {
	        // Games are always configured at scale 1.
	        get { return 1.0f;
	        }
	    }

    
        private void finishedScreenShot(Game game, Screenshot screenshot) {
			// Waits 0.1 s and then zooms the screenshot in over the reader panel; only after that
			// animation does the rotation and game start follow.
			UnityExtensions.DoDelayed(this, 0.1f, () => {
                TextureAnimator.Instance.StartScreenshotAnimation(screenshot, readerPanel.gameObject, 600, SCREEN_ANIMATION.ZOOM_IN, () => {
					onFinishedGameLoadingAnimation(game);
				});
			});
		}

		private void onFinishedGameLoadingAnimation(Game game) {
            // Frees the screenshot's render texture, forces landscape-left, and starts the game
            // only once the rotation callback fires.
            CamerashotMaker.Instance.cleanUpIncludingRenderTexture();

            this.reader.OrientationChangeHandler.ChangeScreenOrientation(new ScreenOrientationSettings(ScreenOrientation.LandscapeLeft, true), () =>
            {
                onFinishedOrientationChange(game);
            });
 		}

        private void onFinishedOrientationChange(Game game)
        {
            game.StartGame();
            
            // The window box is hidden only for portrait readers; onCloseScreenshotFinished
            // re-enables it under the same condition.
            if (reader.readerOrientation.IsPortrait())
            {
                currentWindowBox.Enable(false);
            }
            
            StartCoroutine(currentLayout.Co_ResetLayout());
        }
	    
		public void CloseGame(GameInfo gameInfo) {
            // Captures the running game in place; the image is used for the zoom-out animation
            // after the screen rotates back.
            CamerashotMaker.Instance.TakeCamerashotInPlaceUsingNGUIHeight(Camera.main, curGame, (Screenshot screenshot) =>
            {
                this.onCloseScreenshotFinished(gameInfo, screenshot);
            });
		}

		private void onCloseScreenshotFinished(GameInfo gameInfo, Screenshot screenshot) {
			UITexture texture = screenshot.GetScreenshotTexture(readerPanel.gameObject, 600);

            if (reader.readerOrientation.IsPortrait())
            {
                // For portrait readers the captured image is replaced with a plain white texture,
                // so the zoom-out shows white instead of the landscape game image.
                texture.mainTexture = (Resources.Load("Images/white") as Texture);
            }
            
			// The game is destroyed only in the rotation callback, but the window box below is
			// re-enabled right after the call returns.
			this.reader.OrientationChangeHandler.ChangeScreenOrientation(this.reader.readerOrientation, () => { orientationChangeFinished(gameInfo, texture); });

            if (reader.readerOrientation.IsPortrait())
            {
                currentWindowBox.Enable(true);
            }
		}

		private void orientationChangeFinished(GameInfo gameInfo, UITexture texture) {
			// The game's root is found by the game's name and destroyed before the close animation
			// plays.
			GameObject gameParent = GameObject.Find(gameInfo.GameName);
			destroyGame(gameParent);

			// Same 0.1 s delay as on opening; the layout reappears and the scene resumes only
			// after the zoom-out finishes.
			UnityExtensions.DoDelayed(this, 0.1f, () => {
                TextureAnimator.Instance.StartTextureAnimation(texture, true, SCREEN_ANIMATION.ZOOM_OUT, () =>
				{
					onGameCloseAnimationFinished();
				});
			});
		}

		private void onGameCloseAnimationFinished()
		{
			TBLog.LogInfo("Game closed finished");
			CamerashotMaker.Instance.cleanUpIncludingRenderTexture();
			Resources.UnloadUnusedAssets();

			currentLayout.LayoutFullyVisible(true);
			// Resume restarts animations, and restarts the speaker only if it was enabled when
			// StartGame paused the scene.
			ResumeReaderScene();
		}

		/// <summary>
		/// Clears curGame first so that IsInGame turns false. It also removes any Game component on
		/// this component's own GameObject, which is a different object from the reader panel the
		/// games were added to.
		/// </summary>
		private void destroyGame(GameObject gameParent) {
			this.curGame = null;
			DestroyImmediate(gameParent);
			Game game = (Game) GetComponent(typeof(Game));
			if (game != null) {
				Destroy(game);
			}
		}

		/// <summary>
		/// Builds the new page first, which also stops the running scene, and points the recorder
		/// at the new page. It flips at once on a language reload; otherwise it waits for an open
		/// control panel to close.
		/// </summary>
		private void displayScene (bool animated, bool isImprint)
		{
			prepareLayoutsForPageFlip (isImprint);
			configureAudioRecorderForCurrentScene ();

			if (closeControlPanelAfterPageFlip) {
				flipPage (animated);
			} else {
				delayPageFlipUntilControlPanelIsClosed (animated);
			}
		}

		private void delayPageFlipUntilControlPanelIsClosed (bool animated)
		{
			if (controlPanel != null) {
				if (controlPanel.IsControlPanelOpen) {
					// The animated flag travels as a boxed object through the panel's close
					// callback and comes back in controlPanelDidClose.
					controlPanel.OnCloseAnimationFinished = controlPanelDidClose;
					controlPanel.OnCloseAnimationFinishedObject = animated;
					controlPanel.CloseControlPanelAnimated ();
				} else {
					flipPage (animated);
				}
			} else {
				flipPage (animated);
			}
		}

		private void controlPanelDidClose(object animated)
		{
			// Only a boxed bool leads to a flip; any other value means the page never flips.
			if (animated is bool) {
				flipPage ((bool)animated);
			}
		}
		
		/// <summary>
		/// Returns null without book details or scenes, for the imprint, or when no scene matches.
		/// The match is on SceneNumber, by linear search, and not on the list position.
		/// </summary>
		private TBPicturebookScene getScene(int sceneNumber)
		{
			TBPicturebookScene scene = null;

			if (hasBookDetails && bookDetails.BookScenes != null) {
				if (pageNumberIsImprintPage (sceneNumber)) {
					// the imprint page has no corresponding "story" scene
					
					return null;
				}
				
				sceneNumber = getClosestValidPageNumber (sceneNumber);

				foreach (TBPicturebookScene nextScene in bookDetails.BookScenes) {
					if (nextScene.SceneNumber == sceneNumber) {
						scene = nextScene;
						break;
					}
				}
			}

			return scene;
		}

		/// <summary>
		/// Animations start in a coroutine that may wait for parsing; the speaker is loaded and
		/// started right away, and it only runs on scene layouts.
		/// </summary>
		public void StartReaderScene ()
		{
			if (isReaderSceneRunning) {
				TBLog.LogWarning("Cannot start reader scene, it is already running.");
			} else {
				TBLog.LogInfo ("StartReaderScene");
				StartCoroutine (Co_StartAnimationsWhenReady ());
				loadAndStartSpeakerForCurrentScene ();
				isReaderSceneRunning = true;
			}
		}

        /// <summary>
        /// Unlike StartReaderScene, this does not reload the speaker scene; it plays the speaker
        /// again only if it was enabled when the scene was paused.
        /// </summary>
        public void ResumeReaderScene() {

			if (isReaderSceneRunning) {
				TBLog.LogWarning("Cannot resume reader scene, it is already running.");
			} else {
				TBLog.LogInfo ("resumeReaderScene");
				StartCoroutine (Co_StartAnimationsWhenReady ());
				
				if (wasSpeakerActiveBeforePausingReaderScene) {
					TBSpeaker.Instance.Play (true);
				}

				isReaderSceneRunning = true;
			}
		}
		
		/// <summary>
		/// A lighter stop than stopReaderScene: free-object animations and the loaded speaker
		/// survive, so ResumeReaderScene can continue. The speaker's enabled state is read before
		/// Stop changes it.
		/// </summary>
		public void PauseReaderScene ()
		{
			TBAnimationCore.Instance.ARAnimationCore.StopAllRunningAnimations ();
			TBHintManager.Instance.DestroyHints ();
			
			wasSpeakerActiveBeforePausingReaderScene = TBSpeaker.Instance.SpeakerEnabled;
			TBSpeaker.Instance.Stop ();
			TBAudioRecorder.Instance.StopPlayingRecordedAudio ();
			TBAudioRecorder.Instance.StopRecordingAudio ();

			isReaderSceneRunning = false;
		}
		
		/// <summary>
		/// Full stop used before every page change and on unload; it also destroys free-object
		/// animations and unloads the speaker.
		/// </summary>
		private void stopReaderScene ()
		{
			TBAnimationCore.Instance.ARAnimationCore.StopAllRunningAnimations ();
			TBAnimationCore.Instance.FreeObjectAnimationCore.Destroy ();
			TBHintManager.Instance.DestroyHints ();
			TBAudioRecorder.Instance.StopPlayingRecordedAudio ();
			TBAudioRecorder.Instance.StopRecordingAudio ();
			TBSpeaker.Instance.UnloadSpeaker ();

			isReaderSceneRunning = false;
		}

		/// <summary>
		/// Parses in the background only when no animation data for the scene's frame exists yet;
		/// the counter is raised before the task is handed off.
		/// </summary>
		private void triggerSceneAnimationParseTaskIfNeeded ()
		{
			if (!animationMetaAvailable && !IsImprintPage) {
				TBLog.LogInfo ("create TBAnimationSceneParseTask because no meta data is available for scene.");

				TBAnimationSceneParseTask task = new TBAnimationSceneParseTask (bookDetails, this.currentScene,
					parsingSceneAnimationsFinished, parsingSceneAnimationsFailed);
				animationParseTasksRunning++;
				TBEpubManager.Instance.ParseAnimationForSceneInBackground (task);
			}
		}

		private void parsingSceneAnimationsFinished (com.next.threading.NMTask parseTask)
		{
			// Decremented before the type check, so a task of the wrong type still counts as
			// finished.
			animationParseTasksRunning--;
			if (parseTask is TBAnimationSceneParseTask) {
				TBLog.LogInfo (">>>>> Finished parsing scene animations");
				animationParsingFailed = false;
				TBAnimationSceneParseTask sceneParseTask = (TBAnimationSceneParseTask)parseTask;
				// The result is stored under its SceneID, while lookups use SceneFrame.FrameId;
				// Dictionary.Add needs the key to be absent.
				bookDetails.AnimationScenes.Add (sceneParseTask.ParsedAnimationScene.SceneID, sceneParseTask.ParsedAnimationScene);
			} else {
				TBLog.LogWarning ("Scene Animations parse task had the wrong type!");
			}
		}

		private void parsingSceneAnimationsFailed (com.next.errors.NMError error)
		{
			animationParseTasksRunning--;
			// Lets Co_StartAnimationsWhenReady stop waiting and log that animations could not
			// start.
			animationParsingFailed = true;
			TBLog.LogWarning ("Parsing animations for Scene failed: " + error.ErrMessage);
		}
		
		private IEnumerator Co_CheckIfReadyToStartScene(){
			// The event fires once animations can start or no parse task is running any more (a
			// page without animation data). It also fires at once on the imprint page.
			while(!canStartAnimations && animationParseTasksRunning > 0 && !IsImprintPage){
				yield return null;
			}
			// Raised once per coroutine, and onPageFlipAnimationFinished starts one coroutine per
			// finished flip.
			IsReadyToStartScene();
		}

		/// <summary>
		/// Polls once per frame until the scene's animation data exists or a parse has failed. It
		/// then gives the same config to all three animation cores before running the on-start
		/// animations and hints; setup has to come before RunSceneOnStartAnimationsWhenReady.
		/// </summary>
		private IEnumerator Co_StartAnimationsWhenReady ()
		{
			if (IsImprintPage) {
				yield break;
			}

			while (!canStartAnimations && !animationParsingFailed) {
				yield return null;
			}

			if (canStartAnimations) {
				TBLog.LogInfo ("startAnimationsWhenReady");
				// The config is looked up by frame id, the same key animationMetaAvailable checks.
				TBAnimationScene animScene = bookDetails.AnimationScenes [currentScene.SceneFrame.FrameId];

				TBPicturebookSceneLayout pictureBookLayout = (TBPicturebookSceneLayout)currentLayout;

				TBSceneAnimationConfig config = new TBSceneAnimationConfig ();
				config.OptimizedForReaderVersion = bookDetails.BookReaderConfig.Version;
				config.AnimationScene = animScene;
				config.SceneSprites = pictureBookLayout.GetAllLayoutImages ();
				config.SceneLayout = pictureBookLayout;
				config.UserDefinedAnimationActionLogic = bookDetails.userDefinedActionObjects;
				TBHintManager.Instance.HintConfig = bookDetails.hintConfig;

				TBAnimationCore.Instance.ARAnimationCore.SetupSceneAnimations (config);
				TBAnimationCore.Instance.AttachAnimationCore.SetupAttachedObjectAnimations (config);
				TBAnimationCore.Instance.FreeObjectAnimationCore.SetupFreeObjectAnimations (config);

				TBAnimationCore.Instance.ARAnimationCore.RunSceneOnStartAnimationsWhenReady ();
				TBHintManager.Instance.SetupHints ();
				TBHintManager.Instance.StartAnimatingHints ();
			} else {
				TBLog.LogWarning("Couldnt start animations for Scene");
			}
		}

		private bool canStartAnimations{
			get{
				if (IsImprintPage) {
					return false;
				}

				// Needs a scene with a frame, a picture book layout and parsed animation data; the
				// imprint never qualifies.
				return ((currentScene != null) && (currentLayout is TBPicturebookSceneLayout) && (currentScene.SceneFrame != null) && animationMetaAvailable);
			}
		}

		private bool animationMetaAvailable{
			get{
				if (IsImprintPage) {
					return false;
				}

				if (currentScene != null && currentScene.SceneFrame != null) {
					
					// Data counts as available once an entry exists for the current frame id.
					bool ret = (bookDetails != null) && 
							(bookDetails.AnimationScenes != null) && 
							bookDetails.AnimationScenes.ContainsKey (currentScene.SceneFrame.FrameId);

					return ret;
				}

				return false;
			}
		}

		/// <summary>
		/// The current scene is stopped before new layouts are built. The imprint gets no
		/// textblade; every page gets a new window box. The old objects move into the previous
		/// fields for the flip.
		/// </summary>
		private void prepareLayoutsForPageFlip (bool isImprint)
		{
			stopReaderScene ();

			if (isImprint) {
				createImprintLayout ();
			} else {
				createLayoutForPageFlip ();
				createTextbladeForPageFlip ();
			}
			
			createWindowBoxForPageFlip();
		}

		private void createImprintLayout ()
		{
			previousLayout = currentLayout;
            TBLog.LogInfo("reader.ImprintSharingOptionsEnabled: " + this.reader.ImprintSharingOptionsEnabled);
            currentLayout = new TBImprintLayout(BookImprint, this.reader.ImprintSharingOptionsEnabled, this.reader.HideImprintTitle, readerPanel.gameObject);
			// Like every incoming part, the new layout is offset on x by
			// LOAD_NEXT_LAYOUT_X_POSITION; the imprint also zeroes y and z, while the scene layout
			// keeps them.
			currentLayout.LayoutParent.transform.localPosition = new Vector3 (currentLayout.LayoutParent.transform.localPosition.x + TBConst.LOAD_NEXT_LAYOUT_X_POSITION, 0, 0);
		}

		private void createLayoutForPageFlip ()
		{
			previousLayout = currentLayout;
			currentLayout = new TBPicturebookSceneLayout (currentScene, readerPanel.gameObject, currentLanguage, bookDetails);
			currentLayout.LayoutParent.transform.localPosition = new Vector3 (currentLayout.LayoutParent.transform.localPosition.x + TBConst.LOAD_NEXT_LAYOUT_X_POSITION,  currentLayout.LayoutParent.transform.localPosition.y,  currentLayout.LayoutParent.transform.localPosition.z);
		}

		private void createWindowBoxForPageFlip ()
		{
			previousWindowBox = currentWindowBox;
			currentWindowBox = new TBWindowBoxLayout (ReaderScreen, ReaderViewPort, readerPanel.gameObject);
            currentWindowBox.LayoutParent.transform.localPosition = new Vector3(currentWindowBox.LayoutParent.transform.localPosition.x + TBConst.LOAD_NEXT_LAYOUT_X_POSITION, currentWindowBox.LayoutParent.transform.localPosition.y, currentWindowBox.LayoutParent.transform.localPosition.z);
		}

		private void createTextbladeForPageFlip ()
		{
			// The outgoing textblade is kept for the flip; a new one is created only for textblade
			// books whose frame shows it on a scene layout. This needs currentScene to be
			// non-null.
			previousTextblade = currentTextblade;
			currentTextblade = null;

			if (bookDetails.BookReaderConfig.IsTextbladeBook
				&& currentScene.SceneFrame.TextbladeIsVisible
				&& currentLayout is TBPicturebookSceneLayout) {

				currentTextblade = this.CreateAndAddTextblade (this.gameObject, currentLayout as TBPicturebookSceneLayout, currentScene);
			}
		}

		private void flipPage (bool animated)
		{
			// Locks interaction again; the language reload path reaches here having disabled only
			// the core reader's interaction.
			DisableUserInteraction();
			TBPageFlipConfig config = createPageFlipConfigForCurrentScene (animated);
			
			TBPageFlip.Instance.FlipPageWithConfig (config);
		}

		private TBPageFlipConfig createPageFlipConfigForCurrentScene (bool animated)
		{
			TBPageFlipConfig config = new TBPageFlipConfig ();
			// Previous objects are the page being flipped away and current ones the page arriving.
			// The control panel always turns with the page; the recorder popup does too, except
			// when the imprint arrives, where it is closed at flip middle.
			config.curLayout = previousLayout;
			config.nextLayout = currentLayout;
			config.currentTextblade = previousTextblade;
			config.nextTextblade = currentTextblade;
			config.currentWindowBox = previousWindowBox;
			config.nextWindowBox = currentWindowBox;
			config.gameObjectsIncludedInFlipAnimation.Add(controlPanel.gameObject);

			if (audioRecorderPopup != null && currentLayout is TBImprintLayout == false) {
				config.gameObjectsIncludedInFlipAnimation.Add(audioRecorderPopup.gameObject);
			}

			config.readerCam = NGUITools.FindInParents<UIAnchor>(readerPanel.gameObject).uiCamera;
			// A non-animated change still goes through the flip with PageFlipAnimation.None, so
			// the same three callbacks run.
			config.animation = (animated) ? PageFlipAnimation.Default : PageFlipAnimation.None;
			config.flipForward = isNextPageFlipForward;
			config.viewPort = getViewPortForPageFlip();
			config.onFlipStart = onPageFlipAnimationStarted;
			config.onFlipMiddle = onPageFlipAnimationMiddle;
			config.onFlipFinish = onPageFlipAnimationFinished;
			return config;
		}

		private Rect getViewPortForPageFlip ()
		{
			// Between two scene layouts, the previous view port wins if it is wider or taller. For
			// example, 1024x768 before 1024x700 uses 1024x768, and 1000x800 before 1024x700 also
			// uses the previous one. Any imprint involvement uses the core reader's screen.
			if (currentLayout is TBPicturebookSceneLayout && previousLayout is TBPicturebookSceneLayout) {
				Rect prevLayout = ((TBPicturebookSceneLayout)(previousLayout)).ViewPort;
				Rect currLayout = ((TBPicturebookSceneLayout)(currentLayout)).ViewPort;

				if (prevLayout.width > currLayout.width || prevLayout.height > currLayout.height) {
					return prevLayout;
				} else {
					return currLayout;
				}
			} else {
				return this.reader.ReaderScreen;
			}
		}

		private void onPageFlipAnimationStarted ()
		{
			TBLog.LogInfo("onPageFlipAnimationStarted");
			PageTransitionWillStart();
			PageUnloaded(NumberOfPreviousPage);

			// The new layout is hidden until onPageFlipAnimationFinished shows it.
			currentLayout.LayoutFullyVisible (false);
		}

		/// <summary>
		/// Halfway through the flip the UI is switched to the new page: arrows, panel size (skipped
		/// on a language reload), home-only mode for the imprint, window box view port and recorder
		/// UI. The old textblade and layout are then destroyed, and the new layout is loaded; the
		/// flip continues once it reports loaded.
		/// </summary>
		private void onPageFlipAnimationMiddle ()
		{
			TBLog.LogInfo("onPageFlipAnimationMiddle");
			PageTransitionDidStart();
			
			setNavigationElementsVisibility ();

			if (closeControlPanelAfterPageFlip == false){
				updateControlPanelPositionAndSize();
			}
			
			if (currentLayout is TBImprintLayout) {
				controlPanel.ShouldEnableHomeButtonOnly(true);
				CloseAudioRecorderUI();
			}
			else
			{
				controlPanel.ShouldEnableHomeButtonOnly(false);
			}

			controlPanel.RefreshNavigationButtonType(this.IsTextbladeOpen());
			currentWindowBox.ViewPort = ReaderViewPort;

			if (audioRecorderPopup != null) {
				((TBAudioRecorderUI)audioRecorderPopup.Content).UpdateUI ();
			}

			destroyPreviousTextblade();
			destroyPreviousLayout ();
			// Set before Load starts, so the callback is in place even if loading finishes
			// immediately.
			currentLayout.OnLayoutLoaded = resumePageCurlAnimation;
			StartCoroutine (currentLayout.Load ());
		}

		private void destroyPreviousWindowBox ()
		{
			// Window boxes outlive layouts by half a flip; the old one is released only in
			// onPageFlipAnimationFinished.
			if (previousWindowBox != null) {
				previousWindowBox.Destroy ();
				previousWindowBox = null;
			}
		}

		private void destroyPreviousLayout ()
		{
			if (previousLayout != null) {
				previousLayout.Destroy ();
				previousLayout = null;
			}
		}

		private void resumePageCurlAnimation ()
		{
			TBLog.LogInfo("resumePageCurlAnimation");
			// Cleared so a later load of the same layout does not resume the flip again.
			currentLayout.OnLayoutLoaded = null;

			// The textblade is configured only now, because its config reads the labels of the
			// freshly loaded layout.
			loadTextbladeForCurrentScene();

			TBPageFlip.Instance.ResumePageCurlAnimation ();
		}
		
		private void updateControlPanelPositionAndSize ()
		{
			if (controlPanel != null)
			{
				controlPanel.UpdateViewPort(ReaderViewPort);
	            controlPanel.UpdateControlPanelPositionAndSize(IsTextbladeOpen());
			}
		}

		private void onPageFlipAnimationFinished ()
		{
			TBLog.LogInfo("onPageFlipAnimationFinished");
            // Starts the readiness check, raises the transition events, drops the old window box,
            // starts the scene unless suppressed once, closes the panel after a language reload,
            // and finally shows the layout and unlocks interaction.
            StartCoroutine(Co_CheckIfReadyToStartScene());
			TBLog.LogInfo("PageTransitionDidFinish");
			PageTransitionDidFinish();
			TBLog.LogInfo("PageLoaded: " + NumberOfCurrentPage);
			PageLoaded (NumberOfCurrentPage);

			destroyPreviousWindowBox();

			TBLog.LogInfo("StartSceneAutomatically: " + StartSceneAutomatically);
			if (StartSceneAutomatically) {
				StartReaderScene();
			}
			else {
				StartSceneAutomatically = true;
			}
            
			if (closeControlPanelAfterPageFlip) {
				TBLog.LogInfo("closeControlPanelAfterPageFlip->CloseControlPanel");
				this.reader.CloseControlPanel();
			}
			
			currentLayout.LayoutFullyVisible (true);

            EnableUserInteraction();
		}

		private void loadAndStartSpeakerForCurrentScene ()
		{
			if (currentLayout is TBPicturebookSceneLayout) {
				// The speaker scene is looked up by SceneNumber and receives the layout's text
				// labels by key, in the current language; a scene without speaker data starts no
				// speaker.
				TBSpeakerScene speakerScene = getSpeakerScene (this.currentScene.SceneNumber);
                TBLog.LogInfo("PicturebookReader.loadAndStartSpeakerForCurrentScene");
				if (speakerScene != null) {
					Dictionary<string, TBLabel> textLabels = ((TBPicturebookSceneLayout)this.currentLayout).TextLabelsForLayout;
					TBSpeaker.Instance.LoadSpeakerSceneAndStartSpeaker (speakerScene, textLabels, this.currentLanguage);
				}
			}
		}

		private TBSpeakerScene getSpeakerScene (int sceneNumber)
		{
			TBSpeakerScene scene = null;

			if (bookDetails.SpeakerScenes.ContainsKey (sceneNumber)) {
				scene = bookDetails.SpeakerScenes [sceneNumber];
			}

			return scene;
		}

		public void OnSpeakerFinished ()
		{
			// With auto-forward, the end of narration advances the page, which goes to the imprint
			// or wraps to page 0 after the last scene.
			if (bookDetails.BookReaderConfig.AutoForwardAudio) {
				DisplayNextPage (true);
			}
		}

		public string GetScreenshotsDirectory ()
		{
			// Only builds the path; the folder is not created here.
			return bookDetails.BookFullPath + Path.AltDirectorySeparatorChar + "screenshots";
		}
		#region textblade

		public void LockTextblade ()
		{
			if (currentTextblade != null) {
				currentTextblade.LockTextblade ();
			}
		}

		public void UnlockTextblade ()
		{
			if (currentTextblade != null) {
				currentTextblade.UnlockTextblade ();
			}
		}
		
		/// <summary>
		/// Unlike Lock and Unlock, this needs a textblade to exist.
		/// </summary>
		public bool isTextbladeLocked ()
		{
			return this.currentTextblade.IsTextbladeLocked ();
		}

		/// <summary>
		/// Instantiates the textblade prefab as a child of the anchor; it is positioned and
		/// configured later, in loadTextbladeForCurrentScene.
		/// </summary>
		private TextbladeController CreateAndAddTextblade (GameObject anchor, TBPicturebookSceneLayout layout, TBPicturebookScene scene)
		{
			TextbladeController textblade;
			GameObject prefab = Resources.Load ("Prefabs/Textblade", typeof(GameObject)) as GameObject;
			GameObject tb = NGUITools.AddChild (anchor, prefab);
			textblade = tb.GetComponent<TextbladeController> ();

			return textblade;
		}

		private void loadTextbladeForCurrentScene ()
		{
			// These are the same conditions under which createTextbladeForPageFlip made a
			// textblade, so the one found here is the incoming textblade. It gets the same x
			// offset as the other incoming parts.
			if (this.IsImprintPage == false && bookDetails.BookReaderConfig.IsTextbladeBook && currentScene.SceneFrame.TextbladeIsVisible) {
				currentTextblade.gameObject.transform.localPosition = new Vector3 (currentTextblade.gameObject.transform.localPosition.x + TBConst.LOAD_NEXT_LAYOUT_X_POSITION,  currentTextblade.gameObject.transform.localPosition.y,  currentTextblade.gameObject.transform.localPosition.z);
				currentTextblade.ConfigureTextblade (createTextbladeConfigForScene (currentLayout as TBPicturebookSceneLayout, currentScene));
			}
		}

		private TextbladeConfig createTextbladeConfigForScene (TBPicturebookSceneLayout layout, TBPicturebookScene scene)
		{
			// The status is copied from lastTextbladeState, so the open or closed state carries
			// over between scenes.
			currentTextbladeConfig.IsVisible = scene.SceneFrame.TextbladeIsVisible;
			currentTextbladeConfig.Status = lastTextbladeState;
			currentTextbladeConfig.SceneViewPort = ReaderViewPort;
			currentTextbladeConfig.Layout = layout;
			currentTextbladeConfig.Textlabels = layout.GetAllLabels();
			currentTextbladeConfig.MaxHeightInPercentage = scene.SceneFrame.TextbladeMaxHeight;
			currentTextbladeConfig.SceneCenterInPercentage = scene.SceneFrame.TextbladeSceneCenter;

			currentTextbladeConfig.OnTextbladeWillOpenWithDuration = UpdateUIWhenTextbladeWillOpenWithDuration;
			currentTextbladeConfig.OnTextbladeWillCloseWithDuration = UpdateUIWhenTextbladeWillCloseWithDuration;
			// Plain assignment replaces any close handlers left from the previous scene before the
			// save handler is added again.
			currentTextbladeConfig.OnTextbladeDidClose = UpdateUIWhenTextbladeDidClose;

			currentTextbladeConfig.OnTextbladeDidClose += SaveTextbladeCloseStateForTheNextScene;
			// Open handlers are only ever added; each save handler removes itself when it runs, so
			// it records the first open or close after configuration.
			currentTextbladeConfig.OnTextbladeDidOpen += SaveTextbladeOpenStateForTheNextScene;

			return currentTextbladeConfig;
		}

		private void destroyPreviousTextblade ()
		{
			if (previousTextblade != null) {
				previousTextblade.Destroy ();
				previousTextblade = null;
			}
		}

		private void destroyCurrentTextblade ()
		{
			if (currentTextblade != null) {
				currentTextblade.Destroy ();
				currentTextblade = null;
			}
		}
		
		/// <summary>
		/// Starts the recorder button tween for the opening duration and switches the panel buttons
		/// to the textblade style; the close handlers below undo this.
		/// </summary>
		public void UpdateUIWhenTextbladeWillOpenWithDuration(float duration) {
			if (controlPanel != null) {
				controlPanel.StartTextbladeAudioRecorderPlayButtonTweens(duration);
				controlPanel.SetButtonsToTextbladeType ();
			}
		}

		public void UpdateUIWhenTextbladeWillCloseWithDuration(float duration) {
			if (controlPanel != null) {
				controlPanel.StartDefaultAudioRecorderPlayButtonTweens(duration);
			}
		}

		public void UpdateUIWhenTextbladeDidClose() {
			if (controlPanel != null) {
				controlPanel.SetButtonsToDefaultType ();
			}
		}

		public bool IsTextbladeOpen ()
		{
            if (this.IsImprintPage) {
                return false;
            }

            // Needs currentScene to be set; it combines the remembered state with whether the
            // frame shows a textblade at all.
            return lastTextbladeState == TextbladeConfig.TextbladeStatus.opened && this.currentScene.SceneFrame.TextbladeIsVisible;
		}
		
		private void SaveTextbladeCloseStateForTheNextScene()
		{
			currentTextbladeConfig.OnTextbladeDidClose -= SaveTextbladeCloseStateForTheNextScene;
			lastTextbladeState = TextbladeConfig.TextbladeStatus.closed;
		}
		
		private void SaveTextbladeOpenStateForTheNextScene()
		{
			currentTextbladeConfig.OnTextbladeDidOpen -= SaveTextbladeOpenStateForTheNextScene;
			lastTextbladeState = TextbladeConfig.TextbladeStatus.opened;
		}

		#endregion

		public void DisplayCurrentPageWithNewLanguage ()
		{
			// On the imprint, a language change only closes the control panel; the page is not
			// rebuilt.
			if (this.IsImprintPage) {
				reader.CloseControlPanel ();
			} else if (hasBookDetails) {
                this.reader.DisableUserInteraction();
				currentScene = getScene (NumberOfCurrentPage);				
				// As in DisplayPage: a page not shown before (the frame's language before the first page) has no parsed animations yet.
				triggerSceneAnimationParseTaskIfNeeded ();
				// Marks the rebuild as a language reload: the flip starts without waiting for the
				// panel, and the panel is closed afterwards.
				closeControlPanelAfterPageFlip = true;
				// The imprint case returned above, so this always passes false; the page is
				// redrawn without animation.
				displayScene (false, IsImprintPage);
			}
		}

		private string GetSupportedLanguagesAsString ()
		{
			// Used only for logging; the codes are separated by spaces with a trailing space, and
			// the list is empty when the book lists no available languages.
			string returnString = string.Empty;

			string[] allLanguages = reader.LanguagesAvailableInBook;
			if (allLanguages != null && allLanguages.Length > 0) {
				foreach (string lang in bookDetails.BookReaderConfig.SupportedLanguages) {
					returnString = returnString + lang + " ";
				}
			}

			return returnString;
		}

		public bool ChangeLanguage (string languageCode)
		{
			// Input is upper-cased before the comparisons, so "en" matches only a supported entry
			// written "EN". It returns true only for a real change to a supported language, after
			// raising ReaderWillChangeLanguage.
			languageCode = languageCode.ToUpper ();
			TBLog.LogInfo("PicturebookReader: Try Changing Language to " + languageCode + " current: " + currentLanguage + " supported: " + GetSupportedLanguagesAsString ());
			if (currentLanguage != languageCode && isLanguageSupported (languageCode)) {
				TBLog.LogInfo ("PicturebookReader: Changing Language to " + languageCode);
				currentLanguage = languageCode;
				ReaderWillChangeLanguage ();
				return true;
			}
			
			return false;
		}

		public void ChangeLanguageAndReloadPage (string languageCode)
		{
			// only if userInteraction has NOT been disabled due to ongoing page transition or game loading....
			if (this.reader.IsUserInteractionEnabled) {
				if (ChangeLanguage (languageCode)) {
					DisplayCurrentPageWithNewLanguage ();
				}
			}
		}

		/// <summary>
		/// Cycles through the available languages, for example DE, EN, FR: from FR the index 3
		/// equals the length, so it wraps to DE. An unknown current language falls back to the
		/// default.
		/// </summary>
		private string getNextAvailableLanguage ()
		{
			int indexOfLanguage = getIndexOfStringInArray (currentLanguage, reader.LanguagesAvailableInBook);
			int indexOfNextLanguage = indexOfLanguage + 1;

			if (indexOfLanguage >= 0 && indexOfNextLanguage > 0) {
				if ((indexOfNextLanguage) < reader.LanguagesAvailableInBook.Length) {
					return reader.LanguagesAvailableInBook [indexOfNextLanguage];
				} else {
					return reader.LanguagesAvailableInBook [0];
				}
			}

			// Fallback to the book's default language
			return getDefaultLanguageForLoadedBook ();
		}

		/// <summary>
		/// Linear, case-sensitive search; it returns -1 for a null or empty array or when nothing
		/// matches.
		/// </summary>
		private int getIndexOfStringInArray (string stringToFind, string[] arrayOfStrings)
		{
			if (arrayOfStrings != null && arrayOfStrings.Length > 0) {
				for (int i = 0; i < arrayOfStrings.Length; i++) {
					if (arrayOfStrings [i] == stringToFind) {
						return i;
					}
				}
			}

			return -1;
		}

		private string getCurrentLanguage ()
		{
			// Null only before a language has been stored, so callers then get the book default.
			if (currentLanguage == null) {
				return this.getDefaultLanguageForLoadedBook();
			} else {
				return currentLanguage;
			}
		}

		private bool isLanguageSupported (string languageCode)
		{
			// The null check is on the book's available languages, but membership is tested
			// against the config's SupportedLanguages with case-sensitive Equals.
			if (reader.LanguagesAvailableInBook != null) {
				foreach (string lang in this.bookDetails.BookReaderConfig.SupportedLanguages) {
					if (lang.Equals (languageCode)) {
						return true;
					}
				}
			}

			return false;
		}

		// convenient methods
		private string getDefaultLanguageForLoadedBook ()
		{
			string[] allLanguages = reader.LanguagesAvailableInBook;
			string defaultLang = "DE"; // German as fallback

			if (allLanguages != null && allLanguages.Length > 0) {
				defaultLang = allLanguages [0]; // first language is the default language
			}

			return defaultLang;
		}

		/// <summary>
		/// Logs a warning each time it finds no book details.
		/// </summary>
		private bool hasBookDetails {
			get{ 
				if (bookDetails == null) {
					TBLog.LogWarning ("Reader.hasBookDetails() will return false as bookDetails==null");
					return false;
				} else {
					return true;
				}
			}
		}

		/// <summary>
		/// Locks the textblade and raises DisabledUserInteraction; EnableUserInteraction is its
		/// exact mirror.
		/// </summary>
		public void DisableUserInteraction ()
		{
			if (currentTextblade != null)
            {
                currentTextblade.LockTextblade ();
            }

            if (this.DisabledUserInteraction != null)
            {
                this.DisabledUserInteraction ();
            }
		}

		public void EnableUserInteraction ()
		{
			if (currentTextblade != null)
			{
				currentTextblade.UnlockTextblade ();
			}
			
			if (this.EnabledUserInteraction != null)
			{
				this.EnabledUserInteraction ();
			}
		}

		public Rect ReaderScreen
		{
			get
			{
				// Uses the current layout's screen, and a constant default before any layout
				// exists.
				if (currentLayout != null) {
					return currentLayout.LayoutScreen;
				} 

				return TBConst.DEFAULT_SCREEN;
			}
		}

		public Rect ReaderViewPort
		{
			get
			{
				// Scene layouts have their own view port; the imprint and the no-layout case fall
				// back to ReaderScreen.
				if (currentLayout != null && currentLayout is TBPicturebookSceneLayout) {
					return ((TBPicturebookSceneLayout)currentLayout).ViewPort;
				}

				return ReaderScreen;
			}
		}
		
		public Vector2 ReaderSceneSize
		{
			get
			{
				// A constant landscape size is returned when no scene layout is current.
				if (currentLayout != null && currentLayout is TBPicturebookSceneLayout) {
					return ((TBPicturebookSceneLayout)currentLayout).SceneSize;
				}

				return TBConst.DEFAULT_LANDSCAPE_SCENE_SIZE;
			}
		}

		public Rect ReaderRegion
		{
			get
			{
				// Same rule as ReaderSceneSize: the scene layout's region, otherwise a constant
				// default.
				if (currentLayout != null && currentLayout is TBPicturebookSceneLayout) {
					return ((TBPicturebookSceneLayout)currentLayout).Region;
				}

				return TBConst.DEFAULT_REGION;
			}
		}
	}
}
