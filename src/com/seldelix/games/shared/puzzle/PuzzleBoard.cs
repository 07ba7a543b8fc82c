/*
 * Runs a sliding jigsaw puzzle on a Unity board. StartGame wires up the buttons and starts
 * LoadGame, which either rebuilds a saved board from XML or builds a new small one. InitBoard
 * creates a grid of piece prefabs, gives each one a loaded texture and links neighbours through
 * anchor transforms, and ShufflePieces then scatters the chunks. PiecesCombined is called as
 * chunks merge; when one chunk is left it stops timing, stores the record time, animates the
 * picture and notifies the listener. The readyToPlay flag blocks the size buttons and SaveBoard
 * while a board is being built or restored.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.games.shared.puzzle.com.norvibex.games.puzzle.data;
using System.IO;
using com.seldelix.reader.utils;

namespace com.seldelix.games.shared.puzzle
{

    /// <summary>
    /// The actual puzzle board.
    /// </summary>
    public class PuzzleBoard : MonoBehaviour
    {
        /// <summary>
        /// Shader looked up with Shader.Find for the new material that InitBoard gives each piece.
        /// </summary>
        private string MATERIAL_SHADER = "Unlit/Transparent Colored";

        private PuzzleConfig   config;
        /// <summary>
        /// Setting Config also hides the scoreboard widgets when the config has no scoreboard, so
        /// those widget fields must already be assigned when Config is set.
        /// </summary>
        public  PuzzleConfig Config {
            get {return config;}
            set { config = value; hideScoreBoardIfNeeded();}
        }

        public UIPanel Panel {
            get { return Config.GamePanel; }
        }


        // Reference for 12/24 piece selection buttons
        public int Score;
        public UIButton CloseButton;
        public UIButton Button_12_Pieces;
        public UIButton Button_24_Pieces;
        public Transform TopLeftCornerPiece;
        public GameObject PuzzlePiecePrefab_12;
        public GameObject PuzzlePiecePrefab_24;
        
        /// <summary>
        /// Seconds ShufflePieces waits after dropping each chunk, so the whole shuffle takes the
        /// piece count times this value.
        /// </summary>
        public float TimeBetweenPuzzleDrops;
        /// <summary>
        /// Factor applied to each chunk's x and y scale when it is shuffled; for example 0.5 halves
        /// a chunk's width and height.
        /// </summary>
        public float InitialScale;

        public Clock Game_Clock;
        public UISprite TimeBoardSprite;
        
        public ScoreBoard Game_Score;
        public UISprite ScoreBoardSprite;

        public UILabel Label_RecordTime;
        public UISprite RecordTimeSprite;

        

        public float FinishAnimSpeed;

        public static float UpperBound = 0.55f;

        public List<Texture2D> PuzzleImages_12 {get; set;}
        public List<Texture2D> PuzzleImages_24 {get; set;}


        // Collection of all the puzzle pieces
        private PuzzlePiece[,] puzzlePieces;
        /// <summary>
        /// Chunks that are still separate; a count of 1 means the puzzle is solved, and SaveBoard
        /// stores the count as PiecesLeft.
        /// </summary>
        private List<PuzzleChunk> activeChunks = new List<PuzzleChunk>();

        /// <summary>
        /// Size of the current board; it picks the record time key and the name of the bottom-right
        /// piece used by the finish animation.
        /// </summary>
        private PuzzleType pType = new PuzzleType();

        private SerializationHelper serializer;
        private string savePath;

        /// <summary>
        /// True only once a board has been fully shuffled or restored; InitBoard clears it, and
        /// both size buttons and SaveBoard check it.
        /// </summary>
        private bool readyToPlay = false;


        /// <summary>
        /// Prefab for the current size; its localScale sets the grid spacing and the anchor scale.
        /// </summary>
        GameObject acitvePuzzlePrefab;

        /// <summary>
        /// Margin used by CheckIfCrossedBounds, where it is divided by 100 before being added to
        /// the piece extents.
        /// </summary>
        public float FinishedZoomScale;

        /// <summary>
        /// Box whose world bounds limit where shuffled chunks land; StartGame sets its size.
        /// </summary>
        public BoxCollider SaveZone;


        //===========================================================
        #region

        public void StartGame()
        {
            // Only one touch is handled, so a single finger drags one chunk at a time.
            Input.multiTouchEnabled = false;

            UIEventListener.Get(Button_12_Pieces.gameObject).onClick += On_Button_12_Pieces_Clicked;
            UIEventListener.Get(Button_24_Pieces.gameObject).onClick += On_Button_24_Pieces_Clicked;
            UIEventListener.Get(CloseButton.gameObject).onClick += OnCloseButtonClicked;

            savePath = Application.persistentDataPath+"/SaveGame.sav";
            serializer = new SerializationHelper();

            PuzzleImages_12 = new List<Texture2D>();
            PuzzleImages_24 = new List<Texture2D>();

       
            // Box size comes from the configured safe zone, with 200 taken off the height; for
            // example a 1024x768 safe zone gives a 1024x568x1 box.
            SaveZone.size = new Vector3(Config.GameSafeZone.x,Config.GameSafeZone.y-200,1);
            // LoadGame uses the serializer, the save path and the texture lists, so these must be
            // created first.
            StartCoroutine(LoadGame());
        }




        /// <summary>
        /// Clicks while a board is being built are ignored and only release the button's pressed
        /// look. Otherwise StopAllCoroutines halts any shuffle or restore still running on this
        /// component before the new board starts.
        /// </summary>
        public void On_Button_12_Pieces_Clicked(GameObject go)
		{
            if (readyToPlay  )
            {
                readyToPlay = false;
                StopAllCoroutines();
                StartCoroutine(SetUpNewBoard(PuzzleType.Small));
            }
            else
            {
                Button_12_Pieces.ReleasePressedState();
            }
		}
        


        /// <summary>
        /// Same gating as the 12-piece button, but it builds the Big board type.
        /// </summary>
        private void On_Button_24_Pieces_Clicked(GameObject go)
        {
            if ( readyToPlay  )
            {
                readyToPlay = false;
                StopAllCoroutines();
                StartCoroutine(SetUpNewBoard(PuzzleType.Big));
            }
            else
            {
                Button_24_Pieces.ReleasePressedState();
            }
        }



        /// <summary>
        /// SaveBoard writes only when readyToPlay is true, so closing during setup leaves the
        /// previous save file as it was.
        /// </summary>
        private void OnCloseButtonClicked(GameObject go)
        {
            // The board is left as it is: LoadGame restores it on the next start.
            SaveBoard();
            Config.GameListener.OnGameClosed(Config.GameInfo);
        }


        #endregion
        //===========================================================



        void OnDestroy()
        {
            // Frees the textures loaded for both board sizes when the board object goes away.
            DestroyBoard();
        }
      
       
        //=================================================================================
        #region Board Manipulation


        /// <summary> Replace the puzzle board, or generate a new board </summary>
        private IEnumerator SetUpNewBoard(PuzzleType pType)        
        {
            // Waits until InitBoard has loaded the textures and built the grid; the shuffle is
            // started but not waited on.
            yield return StartCoroutine(InitBoard(pType));
            StartCoroutine(ShufflePieces());
        }


        /// <summary>
        /// Loads the paths one after another, so textures are appended in path order and that order
        /// is the grid order InitBoard uses.
        /// </summary>
        private IEnumerator LoadTextures12()
        {
            for (int i = 0 ; i < Config.PuzzlePiecesFilePath12.Count ; i++)
            {
                    yield return StartCoroutine(loadFile(Config.PuzzlePiecesFilePath12[i], PuzzleImages_12));
                   
            } 
        }

        /// <summary>
        /// Same as LoadTextures12, for the 24-piece paths and list.
        /// </summary>
        private IEnumerator LoadTextures24()
        {
            for (int i = 0 ; i < Config.PuzzlePiecesFilePath24.Count ; i++)
            {
                    yield return StartCoroutine(loadFile(Config.PuzzlePiecesFilePath24[i], PuzzleImages_24));
                    
            } 
        }

        
        private IEnumerator loadFile(string url, List<Texture2D> textures)
        {
            WWW www = new WWW(TBUtils.prepareFilePath(url));
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Config.GameListener.OnGameLoadingError(Config.GameInfo ,"FileLoadError:"+url);
            }
            else
            {
                // A non-readable texture has no CPU-side pixel copy, which is enough for display.
                textures.Add(www.textureNonReadable);
            }
            // Releases the request once its texture has been taken.
            www.Dispose();
        }
       

        /// <summary> Load a saved game from an XML file </summary>
        public IEnumerator LoadGame()
        {
              
            // With a save file, InitBoard first builds a fresh grid of the saved type; the clock
            // and score are set from the save and kept disabled, and ReconnectPieces then regroups
            // the pieces. Without one, a new Small board is built.
            if (File.Exists(Application.persistentDataPath+"/SaveGame.sav"))
            {
                PuzzleBoardData data = serializer.LoadFromXML<PuzzleBoardData>(savePath);
                
                yield return StartCoroutine(InitBoard(data.PType));

                Game_Clock.CurrentTime = data.Time;
                Game_Clock.enabled = false;

                Game_Score.CurrentScore = data.Score;
                Game_Score.enabled = false;

                Label_RecordTime.text = GetRecordTime();

                // Not waited on; ReconnectPieces sets readyToPlay when it finishes.
                StartCoroutine(ReconnectPieces(data));
            }
            else 
            {
                StartCoroutine(SetUpNewBoard(PuzzleType.Small));
            }
        }
        #endregion
        //=================================================================================



        private IEnumerator ReconnectPieces( PuzzleBoardData data)
        {

            // Unity defers Destroy, so waiting until the end of the frame lets the chunks
            // InitBoard destroyed drop out before the search below.
            yield return new WaitForEndOfFrame();
            // After InitBoard each prefab root is a chunk named Chunk_x_y that holds one piece
            // named Piece_x_y, and the saved names are matched against these.
            PuzzleChunk[] chunks = (PuzzleChunk[])FindObjectsOfType(typeof(PuzzleChunk));

            for (int i = 0 ; i < data.Chunks.Length ; i++ )
            {
                // First throws if no chunk in the scene has the saved name.
                PuzzleChunk chunk = chunks.First(x => x.name == data.Chunks[i].Name);					              
                                           
                // The chunk's piece list is rebuilt from the save, and pieces are moved in from
                // other chunks below.
                chunk.Pieces.Clear();
        
                chunk.transform.localPosition = new Vector3(data.Chunks[i].Position.x, data.Chunks[i].Position.y, 0);
                // Each restored chunk takes the next z order, so chunks later in the save are
                // drawn above earlier ones.
                chunk.updatePuzzlePieceDepth(chunk.Increase_Z_Order());
                
                foreach(PuzzlePieceData pieceData in data.Chunks[i].Pieces)
                {
                    GameObject piece = GameObject.Find(pieceData.Name);
                    // Changing a parent keeps the world transform, which would change the local
                    // scale between differently scaled chunks; the local scale is put back after
                    // reparenting.
                    Vector3 origScale = piece.transform.localScale;
                    piece.transform.parent = chunk.transform;
                    piece.transform.localPosition = new Vector3(pieceData.Position.x, pieceData.Position.y, 0);
                    piece.transform.localScale = origScale;
                    // Input on the piece is forwarded to its new chunk, so dragging the piece
                    // moves the whole chunk.
                    piece.GetComponent<UIForwardEvents>().target = piece.transform.parent.gameObject;
             
                    PuzzlePiece p = piece.GetComponent<PuzzlePiece>();
                    chunk.Pieces.Add(p);
                    
                    // Anchors whose local position is not in the saved list are removed and
                    // destroyed. After a removal x is stepped back, because the next anchor slides
                    // into the same index: with [A,B,C] and B removed at x=1, C moves to 1 and is
                    // checked next.
                    for (int x = 0; x < p.SnapLocations.Count; x++)
                    {
                        Transform t = p.SnapLocations[x];
                        if (!pieceData.SnapLocations.Contains(t.localPosition))
                        {
                            p.SnapLocations.Remove(t);
                            Destroy(t.gameObject);
                            x--;
                        }

                    }
                    
                }           
                  
             
            }         

            // Chunks left empty after their pieces moved out are destroyed; the rest become the
            // active chunks.
            for (int i = 0 ; i < chunks.Length ; i ++)
            {
                if (chunks[i].transform.childCount == 0)
                {
                    Destroy(chunks[i].gameObject);
                }
                else
                {
                    activeChunks.Add(chunks[i]);
                }
            }

            // Clock and score restart only if more than one chunk was left at save time, so a
            // saved finished board stays stopped.
            if (data.PiecesLeft > 1)
            {
                Game_Clock.enabled = true;
                Game_Score.enabled = true;
            }


            readyToPlay = true;

        }


        private IEnumerator InitBoard(PuzzleType pType)
        {
            if (pType == PuzzleType.Big)
            {
                Button_12_Pieces.IsSelected = false;
                Button_24_Pieces.IsSelected = true;
            }
            else
            {
                Button_24_Pieces.IsSelected = false;
                Button_12_Pieces.IsSelected = true;
            }

            // Clears the state of any previous board before building: active chunks, the ready
            // flag, the chunk z order, and the config that chunks read through a static field.
            activeChunks.Clear();

            readyToPlay = false;
            PuzzleChunk.Reset_Z_Order(0);
            PuzzleChunk.Config = Config;

            Game_Clock.Reset();
            Game_Clock.enabled = false;


            Game_Score.ResetBoard();
            Game_Score.enabled = false;
            
            this.pType = pType;

            Label_RecordTime.text = GetRecordTime();

            // Removes every chunk of the previous board.
            foreach (UnityEngine.Object o in FindObjectsOfType(typeof(PuzzleChunk)))
			{
				Destroy(((PuzzleChunk)o).gameObject);
			}

            // The layout starts at TopLeftCornerPiece; x grows with each column and y drops with
            // each row.
            float xPos = TopLeftCornerPiece.localPosition.x;	
			float yPos = TopLeftCornerPiece.localPosition.y;
			
			// Textures are handed out in row order, so piece (x,y) gets index y*xCount+x; with 4
			// columns piece (1,2) gets index 9.
			int imageIndex = 0;
			
			int xCount = Config.Puzzle12_xCount;
			int yCount = Config.Puzzle12_yCount;
			
			int ySpace = Config.Puzzle12_ySpace;
			int xSpace = Config.Puzzle12_xSpace;

			
			// Both lists are emptied so that the list used below holds only this board's textures.
			PuzzleImages_24.Clear();
			PuzzleImages_12.Clear();
			acitvePuzzlePrefab	= PuzzlePiecePrefab_12;
			
			List<Texture2D> PuzzleImages ;
			if (pType == PuzzleType.Big)
			{ 
                xCount = Config.Puzzle24_xCount;
                yCount = Config.Puzzle24_yCount;

                ySpace = Config.Puzzle24_ySpace;
                xSpace = Config.Puzzle24_xSpace;

                
                yield return StartCoroutine(LoadTextures24());

                acitvePuzzlePrefab	= PuzzlePiecePrefab_24;
                PuzzleImages = PuzzleImages_24;
			}
			else
			{
                
                yield return StartCoroutine(LoadTextures12());

                acitvePuzzlePrefab	= PuzzlePiecePrefab_12;
                PuzzleImages = PuzzleImages_12;
			}


            // Grid indexed [column, row]; SetUpSnapConnections and ShufflePieces read it.
            puzzlePieces = new PuzzlePiece[xCount, yCount];

            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    GameObject piece = (GameObject) Instantiate(acitvePuzzlePrefab);
                    
                    
                    piece.transform.parent = transform;
                    // Chunk_x_y and Piece_x_y are the names used by save and restore and by the
                    // finish animation.
                    piece.name = "Chunk_"+x+"_"+y;
                    
				    piece.transform.localPosition = new Vector3(xPos, yPos, piece.transform.localPosition.z);
				    
				    piece.transform.localScale	= acitvePuzzlePrefab.transform.localScale ;
				    // Each piece gets its own new material rather than sharing one.
				    piece.GetComponentInChildren<UITexture>().material = new Material(Shader.Find(MATERIAL_SHADER));
                    piece.GetComponentInChildren<UITexture>().mainTexture = PuzzleImages[imageIndex++];

                    puzzlePieces[x, y] = piece.GetComponentInChildren<PuzzlePiece>();
                    puzzlePieces[x, y].gameObject.name = "Piece_"+x+"_"+y;
                    
                    
				   	 	// Column step is xSpace times the prefab scale; for example xSpace 200 at
				   	 	// scale 0.5 moves 100 units per column.
				   	 	xPos += xSpace*acitvePuzzlePrefab.transform.localScale.x;
                
                }

                yPos -= ySpace*acitvePuzzlePrefab.transform.localScale.y;
                xPos = TopLeftCornerPiece.localPosition.x;


            }

            // Runs only after the whole grid exists, because it links each piece to its neighbours
            // in the array.
            SetUpSnapConnections(xCount, yCount);

            Resources.UnloadUnusedAssets();          


			Button_12_Pieces.ReleasePressedState();
			Button_24_Pieces.ReleasePressedState();
        }


        /// <summary>
        /// For each piece, every existing neighbour gets an anchor at that piece's layout position,
        /// and the piece keeps those anchors in its SnapLocations. A corner piece therefore gets 2
        /// anchors, an edge piece 3 and an inner piece 4.
        /// </summary>
        private void SetUpSnapConnections(int xCount, int yCount)
        {
            // Setting Up Chunks
            for (int y = 0; y < yCount; y++)
            {
                for (int x = 0; x < xCount; x++)
                {
                    


                    if (x > 0) // right connection
                    {
                        EstablishConnection(puzzlePieces[x - 1, y], puzzlePieces[x, y], "Right anchor");
                    }

                    if (x < xCount - 1) // left connection
                    {
                        EstablishConnection(puzzlePieces[x + 1, y], puzzlePieces[x, y], "Left anchor");
                    }

                    if (y > 0) // bottom connection
                    {
                        EstablishConnection(puzzlePieces[x, y - 1], puzzlePieces[x, y], "Bottom anchor");
                    }

                    if (y < yCount - 1) // top connection
                    {
                        EstablishConnection(puzzlePieces[x, y + 1], puzzlePieces[x, y], "Top anchor");
                    }
                }
            }
        }

        /// <summary>
        /// Puts the anchor at snapLocation's local position inside snapLocation's chunk, so it sits
        /// exactly where that piece is. It is then reparented to center, which keeps its world
        /// position, so the anchor marks where snapLocation belongs and moves along with center.
        /// </summary>
        private void EstablishConnection(PuzzlePiece center, PuzzlePiece snapLocation, string name)
        {
            GameObject anchorObject = new GameObject();
            anchorObject.name = name;

            anchorObject.transform.parent = snapLocation.transform.parent;
            anchorObject.transform.localPosition = snapLocation.transform.localPosition;
            
            // Make all snap location points children of the piece the connect too.
            // That way all of their locations will be moved together.
            anchorObject.transform.parent = center.transform;
            // Anchor scale is set after reparenting, so it ends up as the prefab's scale in
            // center's space.
            anchorObject.transform.localScale	= acitvePuzzlePrefab.transform.localScale ;

            // Save off the snap location to the connecting piece
            snapLocation.SnapLocations.Add(anchorObject.transform);

        }
       


        /// <summary>
        /// A short delay, then each piece's chunk is shrunk, placed at random, raised in z order,
        /// activated and dropped, one at a time. The clock and score start only after the last
        /// drop.
        /// </summary>
        private IEnumerator ShufflePieces()
        {
          
			yield return new WaitForSeconds(0.1f);
           foreach (PuzzlePiece piece in puzzlePieces)
           {
               // Get the chinked and scale it down for all of the pieces
               // When they are all put back together, it will by proper size
               PuzzleChunk puzzleChunk = piece.transform.parent.GetComponent<PuzzleChunk>();
               // On a fresh board each chunk holds one piece, so activeChunks ends with one entry
               // per piece.
               activeChunks.Add(puzzleChunk);

				// Chunks start scaled down and are shown at full size once merged back together.
				puzzleChunk.transform.localScale = new Vector2(
                    puzzleChunk.transform.localScale.x * InitialScale,
                    puzzleChunk.transform.localScale.y * InitialScale);

           
                // Determine starting position
				puzzleChunk.transform.localPosition = transform.InverseTransformPoint( new Vector2 (

					Random.Range(SaveZone.bounds.min.x + piece.collider.bounds.extents.x,	SaveZone.bounds.max.x - piece.collider.bounds.extents.x),
					Random.Range(SaveZone.bounds.min.y + piece.collider.bounds.extents.y,	SaveZone.bounds.max.y - piece.collider.bounds.extents.y)
					));
                 
                // Set Z-Depth    
                puzzleChunk.transform.localPosition = new Vector3(puzzleChunk.transform.localPosition.x, puzzleChunk.transform.localPosition.y, 0);
                // Each chunk is drawn above the ones dropped before it.
                puzzleChunk.updatePuzzlePieceDepth(puzzleChunk.Increase_Z_Order());
				
				
                puzzleChunk.gameObject.SetActive(true);
                puzzleChunk.Drop();

                // Wait before animating next piece       
                yield return new WaitForSeconds(TimeBetweenPuzzleDrops);

           }


            Game_Clock.enabled = true;
            Game_Score.enabled = true;

            readyToPlay = true;
        }


        /// <summary>
        /// Removes the chunk that has just merged into another. When only one chunk is left, the
        /// puzzle is done.
        /// </summary>
        public void PiecesCombined(PuzzleChunk chunk)
        {
            activeChunks.Remove(chunk);


            // Timing stops and the listener gets the final score and time. The finished chunk is
            // disabled, its colliders are turned off and it is animated to the centre.
            if (activeChunks.Count == 1)
            {
                // Play sound when the puzzle is completed
                audio.Play();

                // STOP the timer
                Game_Clock.enabled = false;
                Game_Score.enabled = false;

                PuzzleChunk lastChunk = activeChunks[0];

                // Stop the chunk's animatin in case it is shrinking
                lastChunk.StopAllCoroutines();

                //  Zoom it into a full screen and move to the center
                StartCoroutine(AnimatePuzzleCompleted(lastChunk));  
                lastChunk.enabled =false;

                // Prevent the user from touching the completed puzzle
                foreach (PuzzlePiece piece in lastChunk.Pieces)
                {
                    piece.collider.enabled = false;
                }

                SetRecordTime();

                // Reports the score and clock time from the moment the last chunk merged.
                Config.GameListener.OnGameFinished(Config.GameInfo, new GameScoreInfo(Game_Score.CurrentScore, Game_Clock.CurrentTime));
                
            }

        }

        /// <summary>
        /// Moves the finished picture to the viewport point (0.5, 0.45) and scales it slightly. The
        /// picture's centre is the midpoint of the top-left and bottom-right pieces; for example
        /// (-2,1) and (2,-1) give (0,0).
        /// </summary>
        private IEnumerator AnimatePuzzleCompleted(PuzzleChunk lastChunk)
        {
            // Get the ViewPort
           	Vector3 viewPortCenter = UICamera.currentCamera.ViewportToWorldPoint(new Vector3(.5f,.45f, transform.position.z)); 
			
			// Get the current size/location of the puzzle piece
			PuzzlePiece topLeftPiece = lastChunk.Pieces.First(x => x.name.Contains("0_0")); 
			// Picks the bottom-right piece by name: 3_2 on the small board and 5_3 on the Big one.
			PuzzlePiece bottomRightPiece = lastChunk.Pieces.First(x => x.name.Contains("3_2")); 
			if (pType == PuzzleType.Big) bottomRightPiece = lastChunk.Pieces.First(x => x.name.Contains("5_3")); 
           
			Vector3 topLeft = topLeftPiece.transform.position;
            Vector3 bottomRight = bottomRightPiece.transform.position;

			// Calculate its center
			Vector3 puzzleCenter = new Vector3(topLeft.x + (Mathf.Abs(topLeft.x - bottomRight.x)  / 2), topLeft.y - (Mathf.Abs(topLeft.y - bottomRight.y)  / 2), lastChunk.transform.position.z);

			// Calculate the offset
			Vector3 distance = viewPortCenter - puzzleCenter;

			// Move it to the game board so it scales right. then back to the chunk
			foreach (PuzzlePiece piece in lastChunk.Pieces)
			{
			    // Pieces are lifted onto the board and shifted by the offset. The chunk pivot is
			    // then moved to the target point and the pieces are reparented, so the pivot lies
			    // at the picture's centre and the scaling grows around it.
			    piece.transform.parent = this.transform;
				piece.transform.Translate(distance.x, distance.y, 0);
			}

			// Move the ChunkPivot to the correct position 
			lastChunk.transform.position = new Vector3(viewPortCenter.x, viewPortCenter.y, lastChunk.transform.position.z);

			foreach (PuzzlePiece piece in lastChunk.Pieces)
			{
				piece.transform.parent =lastChunk.transform;
			}
            // Scale it
            TweenScale ts = TweenScale.Begin(lastChunk.gameObject, 1f, new Vector3(1.01f,1.01f,1));
			ts.Play(true);

            yield return null;
        }

		
		/// <summary>
		/// Returns true when the piece's world position lies within the left, right or bottom 15
		/// percent of the viewport, widened by its collider extents plus FinishedZoomScale/100. It
		/// also returns true when y is above UpperBound minus (0.15 + FinishedZoomScale/100).
		/// </summary>
		private bool CheckIfCrossedBounds(PuzzlePiece piece)
		{
			// Left edge
			if (piece.transform.position.x < UICamera.currentCamera.ViewportToWorldPoint(new Vector3(.15f,0,transform.position.z)).x + (piece.collider.bounds.extents.x+FinishedZoomScale/100) )
			{
				TBLog.LogInfo("Left edge!");
				return true;	
			}
			// Right Edge
			if (piece.transform.position.x > UICamera.currentCamera.ViewportToWorldPoint(new Vector3(.85f,0,transform.position.z)).x - (piece.collider.bounds.extents.x+FinishedZoomScale/100) )
			{
				TBLog.LogInfo("Right edge!");
				return true;	
			}
			// bottom
			if (piece.transform.position.y < UICamera.currentCamera.ViewportToWorldPoint(new Vector3(0,.15f,transform.position.z)).y + (piece.collider.bounds.extents.y+FinishedZoomScale/100) )
			{
				TBLog.LogInfo("Bottom edge!");
				return true;	
			}
			
			if (piece.transform.position.y > UpperBound -  (0.15f + FinishedZoomScale/100) )
			{
				TBLog.LogInfo("Top edge!");
				return true;	
			}
			
			return false;
		}

		/// <summary>
		/// A lower time counts as better. The time is stored when no record exists or the current
		/// time beats it; for example a stored 95 and a current 80 store 80, and the label copies
		/// the clock text.
		/// </summary>
		private void SetRecordTime()
		{
			
			// Each board size keeps its own record under its own PlayerPrefs key.
			string recordKey = (pType == PuzzleType.Small) ? "RecordTime_12" : "RecordTime_24";

			if (PlayerPrefs.HasKey(recordKey))
			{
				if (PlayerPrefs.GetFloat(recordKey) > Game_Clock.CurrentTime)
				{
					Label_RecordTime.text = Game_Clock.Label.text;
					PlayerPrefs.SetFloat(recordKey, Game_Clock.CurrentTime);
				}
			}
			else
			{
					Label_RecordTime.text = Game_Clock.Label.text;
					PlayerPrefs.SetFloat(recordKey, Game_Clock.CurrentTime);
			}
			
			PlayerPrefs.Save();
			
			
		}

		/// <summary>
		/// Returns the stored record for the current size formatted by the clock, or "0:00" if none
		/// has been stored.
		/// </summary>
		private string GetRecordTime()
		{
			string recordKey = (pType == PuzzleType.Small) ? "RecordTime_12" : "RecordTime_24";

			if (PlayerPrefs.HasKey(recordKey))
			{
				return Game_Clock.GetTimeAsString(PlayerPrefs.GetFloat(recordKey));

			}
			
		return "0:00";
		}


        /// <summary>
        /// Writes the time, the score, the board type, the active chunk count and every chunk in
        /// the scene with its pieces' local positions and anchor local positions. ReconnectPieces
        /// rebuilds the board from this, dropping anchors that are not in the save.
        /// </summary>
        public void SaveBoard()
        {
            if (readyToPlay)
            {
                PuzzleBoardData data = new PuzzleBoardData();

                data.Time = Game_Clock.CurrentTime;
                data.Score = Game_Score.CurrentScore;
                data.PType = pType;
                data.PiecesLeft = activeChunks.Count;
                // FindObjectsOfType returns only active objects; chunks are activated when they
                // are shuffled.
                PuzzleChunk[] chunks = (PuzzleChunk[])FindObjectsOfType(typeof(PuzzleChunk));

                data.Chunks = new PuzzleChunkData[chunks.Length];

                for (int i = 0; i < chunks.Length; i++)
                {
                    PuzzleChunkData chunkData = new PuzzleChunkData();
                    chunkData.Pieces = new List<PuzzlePieceData>();

                    chunkData.Position = chunks[i].transform.localPosition;

                    chunkData.Name = chunks[i].name;
                    foreach (PuzzlePiece p in chunks[i].Pieces)
                    {
                        PuzzlePieceData pData = new PuzzlePieceData();
                        pData.Position = p.transform.localPosition;

                        pData.Name = p.gameObject.name;
                        pData.SnapLocations = new List<Vector3>();

                        foreach (Transform anchor in p.SnapLocations)
                        {
                            pData.SnapLocations.Add(anchor.localPosition);

                        }

                        chunkData.Pieces.Add(pData);
                    }

                    data.Chunks[i] = chunkData;

                }

                serializer.SaveToXML<PuzzleBoardData>(savePath, data);
            }
        }



        //===============================================================================
        #region Responce to orientation change

        
        public void repositionButtons(Vector2 objectSize)
        {
            // The 24-piece button takes the first slot from the left, the 12-piece button the
            // second, and the close button the first slot from the right.
            Button_24_Pieces.transform.localPosition = getLeftButtonPositionForPosition(0, objectSize);
            Button_12_Pieces.transform.localPosition = getLeftButtonPositionForPosition(1, objectSize);
            CloseButton.transform.localPosition = getRightButtonPositionForPosition(0, objectSize);
        }

        /// <summary>
        /// The position is measured from the viewport centre. For example, with a margin to the
        /// viewport of 10, a button size of 60, a gap of 5 and an 800x600 viewport, slot 1 gets x =
        /// 10+30+65-400 = -295 and y = 300-40 = 260.
        /// </summary>
        private Vector3 getLeftButtonPositionForPosition(int position, Vector2 viewPortSize)
        {
        
            float xPos = (TBConst.buttonMarginToViewPort.x + (TBConst.buttonSize.x/2)) + (position * (TBConst.buttonMargin.x + TBConst.buttonSize.x) )
                         - viewPortSize.x / 2;

            float yPos = (viewPortSize.y / 2) - (TBConst.buttonMarginToViewPort.y + (TBConst.buttonSize.y/2));

            return new Vector3(xPos, yPos, 0);
        }

        /// <summary>
        /// Mirror of the left-side layout, counting slots inward from the right edge.
        /// </summary>
        private Vector3 getRightButtonPositionForPosition(int position, Vector2 viewPortSize)
        {
            
            float xPos = (viewPortSize.x / 2)
                         - (TBConst.buttonMarginToViewPort.x + (TBConst.buttonSize.x / 2) + (position * (TBConst.buttonMargin.x + TBConst.buttonSize.x)));

            float yPos = (viewPortSize.y / 2) - (TBConst.buttonMarginToViewPort.y + (TBConst.buttonSize.y/2));
            
            return new Vector3(xPos, yPos, 0);
        }



        
        /// <summary>
        /// When the config has no scoreboard, hides the score and record widgets and centres the
        /// clock and its sprite horizontally, keeping their y and z.
        /// </summary>
        private void hideScoreBoardIfNeeded()
        {
            if (!Config.GameHasScoreboard)
            {
                ScoreBoardSprite.gameObject.SetActive(false);
                Game_Score.gameObject.SetActive(false);
                RecordTimeSprite.gameObject.SetActive(false);
                Label_RecordTime.gameObject.SetActive(false);

                TimeBoardSprite.transform.localPosition = 
                    new Vector3(0, TimeBoardSprite.transform.localPosition.y, TimeBoardSprite.transform.localPosition.z);

                Game_Clock.transform.localPosition = 
                    new Vector3(0, Game_Clock.transform.localPosition.y, Game_Clock.transform.localPosition.z);

            }

        }



        #endregion

        //===============================================================================

        
        public void DestroyBoard()
        {

            DestroyTextures(PuzzleImages_12);
            DestroyTextures(PuzzleImages_24);
            
            Resources.UnloadUnusedAssets();  

        }


        /// <summary>
        /// Destroys each texture and then empties the list, so the list holds no destroyed textures
        /// afterwards.
        /// </summary>
        private void DestroyTextures(List<Texture2D> textures)
        {

            foreach (Texture2D tex in textures)
            {
                Destroy(tex);
            }

            textures.Clear();
        }


    }
}
