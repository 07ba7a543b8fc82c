/*
 * Drives the match game from menu to win screen. Start fits the layout to Config's viewport (768
 * by 1024 when no config was set), wires the player-count buttons and loads NumPieces images into
 * a pool of piece templates. StartGame picks the zones for the chosen player count, resets scores
 * and slides the Board left by one viewport width. StartRound then places one correct picture in
 * every zone among distinct distractors and adds modifiers. Each RoundFinished sent up by a zone
 * advances the level; after level 15 the highest scorer gets the win effect and the pause menu
 * opens without Resume.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using com.next.utils;
using System.Linq;
using com.seldelix.games.shared.match;

namespace com.seldelix.games.shared.match
{
public class MatchBoard : MonoBehaviour 
{
	public UIImageButton		CloseButton;
	public GameObject 			PlayerSelectScreen;
	public GameObject 			Button_SinglePlayer;
	public GameObject 			Button_TwoPlayer;
	public GameObject 			Button_ThreePlayer;
	public GameObject 			Button_FourPlayer;
	public PlayerZone			PracticeZone;
	public List<PlayerZone>		TwoPlayerZones;
	public List<PlayerZone>		FourPlayerZones;
	public List<Modifier>		Modifier;
	
	public GameObject			FourPlayerBackground;
	public GameObject			TwoPlayerBackground;
	public GameObject			SinglePlayerBackground;
	public PauseMenu			Pause_Menu;
	public GameObject			WinParticles;

 	/// <summary>
 	/// Number of image files tried, named paar_1.png up to paar_N.png in Config.Directory.
 	/// </summary>
 	public int 					NumPieces;
	public float 				MenuTransitionTime;
	public float 				CorrectTweenTime;	
	public GameObject			ObjectPool;
	public GameObject			MatchPiecePrefab;
	public GameObject			Board;
	/// <summary>
	/// Longest side allowed for a piece; larger images are scaled down keeping their aspect ratio.
	/// </summary>
	public float				MaxPieceSize;


	/// <summary>
	/// Templates built once by LoadTextures; rounds instantiate copies through PlaceObject, so the
	/// pool itself is never used up.
	/// </summary>
	List<GameObject> 			objectPool;
	/// <summary>
	/// Per-round copy of the pool from which pictures are drawn without replacement, shared by all
	/// zones.
	/// </summary>
	List<GameObject>			availableObjects;
	List<PlayerZone>			activeZones = new List<PlayerZone>();
	Dictionary<string, List<Texture2D>>    images = new Dictionary<string, List<Texture2D>>();

	GameObject					pauseButton;
	
	int							currentNumPlayers;
	int							currentLevel;
	/// <summary>
	/// Countdown value set by ShowCountdown and lowered by DecreaseTimer.
	/// </summary>
	int							timeLeft = 3;

	/// <summary>
	/// Snapshot of every piece after a round is laid out, hidden and shown again by the countdown.
	/// </summary>
	GameObject[] 				pieces;
	
    public MatchConfig Config { get; set; }

    public UIPanel Panel {get;set;}
	
    private void Start()
	{	
		if(Config == null)
		{
			Config = new MatchConfig();
			Config.GameViewPort = new Rect(0,0,768,1024);
			Config.GameInfo = new GameInfo(GAME_TYPE.MATCH,"MATCH");
		}

		ScaleToViewPort();
		
		// Each zone fits itself to the viewport and deactivates until a round starts.
		PlayerZone[]  zones = (PlayerZone[]) FindObjectsOfType(typeof(PlayerZone));
		 foreach (PlayerZone zone in zones) 
		{
			zone.ScaleToViewPort(Config);
		}	
		
		// Parks the zone container one viewport width to the right; StartGame's tween moves Board
		// left by the same amount.
		GameObject.Find("PlayerZones").transform.localPosition = new Vector3(transform.localPosition.x + Config.GameViewPort.width,transform.localPosition.y,transform.localPosition.z);
		
 
		UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClicked;
			
		objectPool = new List<GameObject>();
		UIEventListener.Get(Button_SinglePlayer).onClick += delegate(GameObject go)
		{
			StartGame(1);
		};
		
		UIEventListener.Get(Button_TwoPlayer).onClick += delegate(GameObject go)
		{
			StartGame(2);
		};
		
		UIEventListener.Get(Button_ThreePlayer).onClick += delegate(GameObject go)
		{
			StartGame(3);
		};
		
		UIEventListener.Get(Button_FourPlayer).onClick += delegate(GameObject go)
		{
			StartGame(4);
		};
		
		// The pool fills asynchronously, so a player button tapped before loading ends is
		// ignored.
		StartCoroutine (LoadTextures ());
	}
	
	int numObjects = 1;

	
	void StartGame(int numPlayers)
	{
		if(objectPool.Count == 0)
			return;
		currentNumPlayers = numPlayers;
		currentLevel = 1;
		
		activeZones = new List<PlayerZone>();
		
		// Three players use the first three of the four-player zones; any count other than 1, 2 or
		// 3 uses all four.
		if(numPlayers == 1)
		{
			SinglePlayerBackground.SetActive(true);
			activeZones.Add(PracticeZone);
		}
		else if(numPlayers == 2)
		{
			TwoPlayerBackground.SetActive(true);
			activeZones.AddRange(TwoPlayerZones);
		}
		else if(numPlayers == 3)
		{
			FourPlayerBackground.SetActive(true);
			activeZones.Add(FourPlayerZones[0]);
			activeZones.Add(FourPlayerZones[1]);
			activeZones.Add(FourPlayerZones[2]);
		}
		else
		{
			FourPlayerBackground.SetActive(true);
			activeZones.AddRange(FourPlayerZones);
		}
	
		foreach(PlayerZone zone in activeZones)
		{
			zone.CorrectTweenTime = CorrectTweenTime;
			zone.Score = 0;
		}
		
		// Clearing the delegate first keeps repeated games from stacking extra Show handlers.
		pauseButton = GameObject.Find("Button_Pause");
		if(UIEventListener.Get(pauseButton).onClick != null)
			UIEventListener.Get(pauseButton).onClick = null;
		
		UIEventListener.Get(pauseButton).onClick += delegate(GameObject go) {
			
			Pause_Menu.Show(true);		
		};

		TBLog.LogInfo("GameViewport: " + Config.GameViewPort);
		

		
		
		// EventDelegate.Set replaces earlier finish handlers, so only StartRound runs after the
		// slide.
		TweenPosition tween = TweenPosition.Begin(Board, MenuTransitionTime, new Vector3(transform.localPosition.x - Config.GameViewPort.width, transform.localPosition.y,transform.localPosition.z));
 		EventDelegate.Set(tween.onFinished,StartRound);
	}
	
	void ScaleToViewPort()
	{
		GameObject	seperator_right = GameObject.Find("Separator_Right");
		GameObject	seperator_left = GameObject.Find("Separator_Left");
		
		// Separator length is half the viewport width minus a 30-unit margin and the right
		// separator's x, e.g. 768/2 - 30 - 0 = 354.
		float ySize = Config.GameViewPort.width / 2f - 30 - seperator_right.transform.localPosition.x;
		
		
		seperator_right.GetComponent<UISprite>().height = (int)ySize;
		seperator_left.GetComponent<UISprite>().height = (int)ySize;
	
		CloseButton.transform.localPosition = new Vector3(Config.GameViewPort.width / 2f - 80,CloseButton.transform.localPosition.y,CloseButton.transform.localPosition.z);
		
		seperator_left.transform.parent.gameObject.SetActive(false);
	}
	

	void StartRound()
	{
		PlayerZone.ClaerZones();
		PlayerZone.CORRECTOBJECTS = new List<GameObject>();
		// Copying keeps objectPool intact, and removing the correct picture from the copy stops it
		// from also appearing as a distractor.
		availableObjects = new List<GameObject>(objectPool);
		
		GameObject correctObject = availableObjects[UnityEngine.Random.Range(0,availableObjects.Count)];
		availableObjects.Remove(correctObject);
		
		if(activeZones.Count == 1)
		{
			PracticeZone.collider.enabled = true;
			PracticeZone.gameObject.SetActive(true);
			// PracticeZone is also in activeZones, so the loop below places this correct picture
			// in it a second time: alone on the board, the correct picture is the one shown twice.
			PracticeZone.PlaceObject(correctObject,true);
		}
		

		TBLog.LogInfo("Starting Level:" + currentLevel);
		
		foreach(PlayerZone zone in activeZones)
		{
			zone.collider.enabled = true;
			zone.gameObject.SetActive(true);
			zone.PlaceObject(correctObject,true);
			
			int numObjects = 1;
			// Distractors per zone: 2 for levels 1-2, 3 for 3-4, 4 for 5-6, 5 for 7-8, 6 for 9-12,
			// 5 for 13-15 and 7 above. For example, level 3 with four players draws 12 distinct
			// pictures.
			if(currentLevel <= 2)
				numObjects = 2;
			else if(currentLevel <= 4)
				numObjects = 3;
			else if(currentLevel <= 6)
				numObjects = 4;
			else if(currentLevel <= 8)
				numObjects = 5;
			else if( currentLevel <= 12)
				numObjects = 6;
			else if(currentLevel <= 15)
				numObjects = 5;
			else numObjects = 7;
			
			TBLog.LogInfo("NumObjects: " + numObjects);
			
			// availableObjects shrinks as each zone draws, so later zones can fall short, and such
			// a zone gets only its correct picture.
			if(numObjects > availableObjects.Count)
			{
				TBLog.LogError("Number of Match Pieces that should be spawned in this Level is greater than the available Objects! Make sure that enough object of each color are available!");
			}
			else
			{
				for( int i = 1; i < numObjects+1; i++)
				{
					GameObject obj = availableObjects[UnityEngine.Random.Range(0,availableObjects.Count)];
					availableObjects.Remove(obj);
					zone.PlaceObject(obj);
				}
			}
			// ScaleUp regrows pieces shrunk during placement; the collider stays enabled only
			// while this zone places pieces.
			zone.ScaleUp();
			zone.collider.enabled = false;
		}
		
		pieces = GameObject.FindGameObjectsWithTag("MatchPiece");
		
		ApplyModifiers(currentLevel);
		// Only level 1 shows the 3-2-1 countdown before the pieces appear.
		if(currentLevel == 1)
			ShowCountdown();
	}
	
	void ShowCountdown()
	{
		timeLeft = 3;
		
		foreach(GameObject go in pieces)
		{
			go.SetActive(false);
		}
		
		foreach(PlayerZone zone in activeZones)
		{
			GameObject countdown = zone.transform.FindChild("CountDown").gameObject;
			countdown.SetActive(true);
			countdown.transform.localScale = Vector3.one;
			countdown.GetComponent<iTweenEvent>().Play();
			countdown.GetComponentInChildren<UILabel>().text = "3";
			
		}
	}
	
	/// <summary>
	/// Each call lowers the count: after ShowCountdown sets 3, calls show 2, then 1, and the third
	/// call hides the countdowns and reveals the pieces.
	/// </summary>
	public void DecreaseTimer()
	{
		timeLeft--;
		
		if(timeLeft > 0)
		{
			foreach(PlayerZone zone in activeZones)
			{
				zone.transform.FindChild("CountDown").GetComponentInChildren<UILabel>().text = timeLeft.ToString();
			}
		}
		else
		{
			foreach(PlayerZone zone in activeZones)
			{
				zone.transform.FindChild("CountDown").gameObject.SetActive(false);
				zone.transform.FindChild("CountDown").gameObject.GetComponent<iTweenEvent>().Stop();
			}
		
			foreach(GameObject go in pieces)
			{
				go.SetActive(true);
			}
		}
	}
	
	void ApplyModifiers(int level)
	{
		int numModifiers = 0;
		// Modifier counts by level: 1 for levels 2 and 4, 2 for 5, 6 and 8, 3 for 9, 10 and 12, 4
		// for 13 and 14, 5 for 15, and none for any other level.
		if(level == 2 || level == 4) 
			numModifiers = 1;
		
		if(level == 5 || level == 6 || level == 8)
			numModifiers = 2;
		
		if(level == 9 || level == 10 || level == 12)
			numModifiers = 3;
	
		if(level == 13 || level == 14)
			numModifiers = 4;
		
		if(level == 15)
			numModifiers = 5;
		
		
		
		Modifier mod = null;
		if(numModifiers > 0)
		{
			TBLog.LogInfo("Adding NumModifiers: " + numModifiers);
			for( int i = 0; i < numModifiers; i++)
			{
				// Each pick takes a random template and a random zone, so one zone may get
				// several. AddModifier's false result is ignored, so a full zone yields fewer
				// modifiers.
				int random_mod = UnityEngine.Random.Range(0,Modifier.Count);
				mod = Modifier[random_mod];
				
				PlayerZone zone = activeZones[UnityEngine.Random.Range(0,activeZones.Count)];
				zone.AddModifier(mod);
				
			}
		}
	}
	
	

	
	void RoundFinished()
	{
		// Levels 1 to 15 are played, and the call that raises the level to 16 shows the win.
		currentLevel ++;
		if(currentLevel <= 15)
		{
			StartRound ();
		
		}
		else
		{
			ShowWinAnimation();
			
		}
		
	}
	
	void ShowWinAnimation()
	{
		PlayerZone winner = null;
		foreach(PlayerZone zone in activeZones)
		{
			// Strict greater-than keeps the earlier zone in activeZones on a tie.
			if(winner == null || zone.Score > winner.Score)
				winner = zone;
		}
		
		WinParticles.transform.parent = winner.transform;
		// Puts the effect at the winner's CountDown position, at z -100.
		WinParticles.transform.localPosition = new Vector3(winner.transform.FindChild("CountDown").localPosition.x, winner.transform.FindChild("CountDown").localPosition.y, -100);
		
		ParticleEmitter[] emitters = WinParticles.GetComponentsInChildren<ParticleEmitter>();
		foreach(ParticleEmitter emitter in emitters)
		{
			emitter.Emit();
		}
					
	
		WinParticles.GetComponentInChildren<UILabel>().enabled = true;
		
		StartCoroutine("WaitForParticleEffect");
		
	}
	
	 /// <summary>
	 /// Polls every frame until no emitter has live particles, then opens the pause menu without
	 /// Resume, which also sets time scale to 0.
	 /// </summary>
	 IEnumerator WaitForParticleEffect() {
		
		ParticleEmitter[] emitters = WinParticles.GetComponentsInChildren<ParticleEmitter>();
		bool finished = false;
       while(!finished)
		{
			finished = true;
			for(int i = 0; i < emitters.Length;i++)
			{
				if(emitters[i].particleCount > 0)
					finished = false;
			}
			
			yield return new WaitForEndOfFrame();
		}
        
    
		
		Pause_Menu.Show(false);
	}
	
	void OnCloseButtonClicked(GameObject go)
	{		
		// Textures are released before the listener is told the game closed.
		DestroyBoard();
		Config.GameListener.OnGameClosed(Config.GameInfo);
	}
	
	void Quit()
	{
		// Reached through SendMessageUpwards from PauseMenu's Quit button.
		OnCloseButtonClicked(null);
	}

	IEnumerator LoadTextures ()
	{
		List<Texture2D> textures = new List<Texture2D> ();
		// Files load one after another, with each yield waiting for loadFile to finish. Failed
		// files are reported and skipped, so the pool can hold fewer than NumPieces pieces.
		for (int i = 1; i <= NumPieces; i++) {
			yield return StartCoroutine (loadFile (Config.Directory + "paar_" + (i) + ".png", textures));

            
        }
        
		foreach(Texture2D texture in textures)
		{
			GameObject obj = NGUITools.AddChild(gameObject,MatchPiecePrefab);
			obj.transform.position = MatchPiecePrefab.transform.position;
			obj.transform.localScale = Vector3.one;
			
			TBLog.LogInfo("Texture scale:  " + texture.width + ";" + texture.height);
			
			float width = texture.width;
			float height = texture.height;
			
			// With MaxPieceSize 400, an 800x400 image has ratio 2 and becomes 400x200. A 300x600
			// image takes the height branch with ratio 0.5 and becomes 200x400. An image wider
			// than the limit but taller still also goes to the height branch.
			if(texture.width > MaxPieceSize && texture.width >= texture.height)
			{
				TBLog.LogInfo("Texture width to big scaling down");
				float ratio = (float)texture.width / (float) texture.height;
				TBLog.LogInfo("ratio: " + ratio);
				width = MaxPieceSize;
				height = width / ratio;
			}
			else if(texture.height > MaxPieceSize)
			{
				TBLog.LogInfo("Texture height to big scaling down");
				
				float ratio = (float)texture.width / (float) texture.height;
				TBLog.LogInfo("ratio: " + ratio);
				height = MaxPieceSize;
				width = height * ratio;
			}
			
			
			
			UITexture tex = obj.GetComponent<UITexture>();
			tex.mainTexture = texture;
			tex.width = (int)width;
			tex.height = (int)height;
			
			
			
			objectPool.Add(obj);
		}
	}
	
	IEnumerator loadFile (string url ,List<Texture2D> textures)
	{
	
		TBLog.LogInfo ("Trying to load: " + url);
		WWW www = new WWW (TBUtils.prepareFilePath (url));
        yield return www;
        
        // On a load error the listener is told and no texture is added.
        if(!string.IsNullOrEmpty(www.error))
        {
            Config.GameListener.OnGameLoadingError(Config.GameInfo,"FileLoadError:" + url);
        }
        else
        {
            textures.Add(www.textureNonReadable);
            
        }
     
        
		
	}
	
	public void DestroyBoard()
	{
		// Destroys every texture held in images and empties those lists, then lets Unity unload
		// assets that nothing references.
		foreach (List<Texture2D> texList in images.Values) {
			DestroyTextures(texList);
		}
		
		

		Resources.UnloadUnusedAssets();

	}
	
	void DestroyTextures(List<Texture2D> textures)
	{
		foreach(Texture2D texture in textures)
		{
			Destroy(texture);
		}
		textures.Clear();
		
	}
	
	void NewGame()
	{
		foreach(PlayerZone zone in activeZones)
		{
			GameObject countdown = zone.transform.FindChild("CountDown").gameObject;
			if(countdown != null)
			{
				countdown.GetComponent<iTweenEvent>().Stop();
			}
		}
		
		// The pause menu set time scale to 0, and it is restored before the board slides back.
		Time.timeScale = 1f;
		
		// Slides Board back to this object's position; HideGameTweenFinished then clears the
		// round.
		TweenPosition tween = TweenPosition.Begin(Board, MenuTransitionTime, new Vector3(transform.localPosition.x , transform.localPosition.y,transform.localPosition.z));
		EventDelegate.Set(tween.onFinished,HideGameTweenFinished);
		
		
	}
	
	void HideGameTweenFinished()
	{
		// Returns the board to its pre-game state: no pieces, backgrounds hidden, win label off
		// and zones deactivated.
		PlayerZone.ClaerZones();
		
		FourPlayerBackground.SetActive(false);
		TwoPlayerBackground.SetActive(false);
		SinglePlayerBackground.SetActive(false);
		
		StopCoroutine("Timer");
		
		WinParticles.GetComponentInChildren<UILabel>().enabled=false;
		
		foreach(PlayerZone zone in activeZones)
		{
			zone.gameObject.SetActive(false);
		}
	}
	
}
}
