/*
 * Plays the reader's games end to end. Open loads the sample book or an edited copy, shows the
 * first page and subscribes to the GameAPI events, which are recorded as "loaded", "closed" and
 * "finished" strings in events, with the last score kept in score. Start asks GameAPI for a game
 * and waits for its loaded event. Tests then drive the game with UICamera taps, Finger drags and
 * Mouse presses given as world points, each step advancing frames. Close taps a button and waits
 * until the reader has left the game and the game's object is gone. Edited copies of the book or
 * streaming assets check that a missing picture is reported.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.norvibex.games.paint;
using com.seldelix.games.shared;
using com.seldelix.games.shared.match;
using com.seldelix.games.shared.memory;
using com.seldelix.games.shared.puzzle;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The games started through GameAPI on the player's reader scene with the sample book,
	/// played by taps, drags and the mouse, closed back to the reader.</summary>
	public class GamesTests : Frames
	{
		/// <summary>
		/// Each event as text, such as "loaded MEMORY", so tests can count or search them.
		/// </summary>
		readonly List<string> events = new List<string>();
		GameScoreInfo score;
		Reader reader;

		void Open(string book = null)
		{
			// The memory record file's path is fixed at its first use, as persistentDataPath is on a device.
			typeof(MemoryPlayerSaver).GetField("_prefsPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.SetValue(null, Application.persistentDataPath + "/PlayerPrefs.pp");
			reader = LoadBook(book ?? Book, "Imprint");
			bool page = false;
			reader.PageLoaded += n => page = true;
			reader.DisplayPage(0, true);
			Assert.True(RunUntil(() => page, 20));
			GameAPI api = ReaderAPI.Instance.Games;
			// Event texts use the game's GameName, which Start and Close compare with the
			// GAME_TYPE name.
			api.GameFinishedLoading += g => events.Add("loaded " + g.GameName);
			api.GameClosed += g => events.Add("closed " + g.GameName);
			api.GameFinished += (g, s) => { score = s; events.Add("finished " + g.GameName); };
		}

		void Start(GAME_TYPE type)
		{
			GameAPI api = ReaderAPI.Instance.Games;
			// MATCH is given as a new GameInfo; every other type must be among the book's
			// AvailableGames, or First throws.
			api.StartGame(type == GAME_TYPE.MATCH ? new GameInfo(type, "MATCH") : api.AvailableGames.First(g => g.GameType == type));
			Assert.True(RunUntil(() => events.Contains("loaded " + type), 20));
		}

		void Close(GameObject button, string game)
		{
			UICamera.Tap(button);
			Assert.True(RunUntil(() => !reader.PicturebookReader.IsInGame && GameObject.Find(game) == null, 20));
			Assert.Contains("closed " + game, events);
		}

		/// <summary>A finger on the object that moves to a world point and lifts.</summary>
		static void Finger(GameObject go, Vector3 to)
		{
			// Presses at the object's own position, moves while it is held, then releases at the
			// target, with each Mouse call stepping one frame.
			Mouse(go.transform.position, true);
			UICamera.Hold(go, true);
			Mouse(to, true);
			UICamera.Hold(go, false);
			Mouse(to, false);
		}

		static void Mouse(Vector3 world, bool down)
		{
			// World points go through the UI camera to screen points, so targets follow the camera
			// and the board's scale.
			Input.SetMouse(UICamera.currentCamera.WorldToScreenPoint(world), down);
			FrameLoop.Step();
		}

		/// <summary>
		/// c != null uses Unity's overloaded comparison, so destroyed components are left out.
		/// </summary>
		static List<T> All<T>() where T : Component { return Object.FindObjectsOfType<T>().Where(c => c != null).ToList(); }

		void StartMemory()
		{
			Start(GAME_TYPE.MEMORY);
			// The board reports loaded once its cards are dealt, after the game's own report.
			Assert.True(RunUntil(() => events.Count(e => e == "loaded MEMORY") == 2 && All<MemoryCard>().All(c => c.CardClickable)));
			// The board takes taps once its start pause (waitGameBegin) is over, a frame or two after the last card lands.
			FrameLoop.Run(0.1f);
		}

		[Fact]
		public void MemoryIsPlayedToTheEndByTappingPairs()
		{
			Open();
			StartMemory();
			// Sixteen cards, eight pairs.
			Assert.Equal(16, All<MemoryCard>().Count);
			while (All<MemoryCard>().Count > 0) {
				// Each round takes the first card's number and taps every card with that number;
				// the pair is gone once no card shows it.
				int n = All<MemoryCard>()[0].CardNumber;
				foreach (MemoryCard c in All<MemoryCard>().Where(c => c.CardNumber == n).ToList()) {
					UICamera.Tap(c.gameObject);
					// Each tapped card must be clickable again before the next tap.
					Assert.True(RunUntil(() => c.CardClickable));
				}
				Assert.True(RunUntil(() => All<MemoryCard>().All(c => c.CardNumber != n)));
			}
			Assert.True(RunUntil(() => score != null));
			Assert.Equal(800, score.Score);
			Close(Object.FindObjectOfType<MemoryBoard>().CloseButton.gameObject, "MEMORY");
		}

		[Fact]
		public void AWrongPairTurnsBack()
		{
			Open();
			StartMemory();
			MemoryCard a = All<MemoryCard>()[0];
			// b has a different number, so the pair is wrong.
			MemoryCard b = All<MemoryCard>().First(c => c.CardNumber != a.CardNumber);
			UICamera.Tap(a.gameObject);
			UICamera.Tap(b.gameObject);
			Assert.True(RunUntil(() => a.Cardfacing && b.Cardfacing));
			// Both cards turn face down, become tappable again and stay on the board, still 16
			// cards.
			Assert.True(RunUntil(() => !a.Cardfacing && !b.Cardfacing && a.CardClickable && b.CardClickable));
			Assert.Equal(16, All<MemoryCard>().Count);
		}

		/// <summary>
		/// Pieces are found by the name Piece_x_y; Join passes the column as x (0 to 3) and the row
		/// as y (0 to 2).
		/// </summary>
		static PuzzlePiece Piece(int x, int y) { return GameObject.Find("Piece_" + x + "_" + y).GetComponent<PuzzlePiece>(); }

		PuzzleBoard StartPuzzle()
		{
			Start(GAME_TYPE.PUZZLE);
			PuzzleBoard board = Object.FindObjectOfType<PuzzleBoard>();
			// The pieces are dropped one by one; the clock starts after the last.
			Assert.True(RunUntil(() => All<PuzzleChunk>().Count > 0 && board.Game_Clock.enabled, 20));
			return board;
		}

		/// <summary>Drags the piece onto its place beside the piece at the top left.</summary>
		static void Join(int x, int y)
		{
			PuzzlePiece p = Piece(x, y);
			int chunks = All<PuzzleChunk>().Count;
			// The target is the piece's snap location whose grandparent is the chunk holding piece
			// (0, 0). A join merges two chunks, so the count drops by one.
			Finger(p.gameObject, p.SnapLocations.First(a => a.parent.parent == Piece(0, 0).transform.parent).position);
			Assert.True(RunUntil(() => All<PuzzleChunk>().Count == chunks - 1));
		}

		[Fact]
		public void PuzzleIsPlayedToTheEndByDraggingPieces()
		{
			Open();
			PuzzleBoard board = StartPuzzle();
			Assert.Equal(12, All<PuzzleChunk>().Count);
			// The first piece goes where the whole picture lies in the middle of the drop zone.
			float s = board.transform.lossyScale.x;
			// The offsets from the drop zone's centre are in board units and are multiplied by the
			// board's scale.
			Finger(Piece(0, 0).gameObject, board.SaveZone.bounds.center + new Vector3(-1.5f * 210 * s, 180 * s, 0));
			for (int i = 1; i < 12; i++) {
				// The remaining 11 pieces go row by row; for example i = 5 gives column 1, row 1.
				Join(i % 4, i / 4);
			}
			Assert.Contains("finished PUZZLE", events);
			// After the last join, the clock's time becomes the record and is stored under
			// RecordTime_12.
			Assert.Equal(board.Game_Clock.Label.text, board.Label_RecordTime.text);
			Assert.True(PlayerPrefs.HasKey("RecordTime_12"));
			Close(board.CloseButton.gameObject, "PUZZLE");
		}

		[Fact]
		public void APieceDroppedOffItsPlaceStaysLoose()
		{
			Open();
			PuzzleBoard board = StartPuzzle();
			Vector3 spot = board.SaveZone.bounds.center;
			// The zone's centre is not a snap location, so nothing joins and the piece stays where
			// it was released.
			Finger(Piece(0, 0).gameObject, spot);
			FrameLoop.Run(1f);
			Assert.Equal(12, All<PuzzleChunk>().Count);
			Assert.Equal(spot.x, Piece(0, 0).transform.position.x, 3);
		}

		[Fact]
		public void ASavedPuzzleComesBackOnTheNextStart()
		{
			Open();
			PuzzleBoard board = StartPuzzle();
			Join(1, 0);
			Close(board.CloseButton.gameObject, "PUZZLE");
			// Closing writes SaveGame.sav to Temp, and the next start restores the joined pair as
			// one chunk, leaving 11.
			Assert.True(File.Exists(Temp + "/SaveGame.sav"));
			StartPuzzle();
			Assert.True(RunUntil(() => All<PuzzleChunk>().Count == 11));
			Assert.Equal(Piece(0, 0).transform.parent, Piece(1, 0).transform.parent);
		}

		PaintDrawer StartPaint()
		{
			Start(GAME_TYPE.DOODLE);
			FrameLoop.Run(0.5f);
			return Object.FindObjectOfType<PaintDrawer>();
		}

		[Fact]
		public void PaintIsPaintedAndSavedToTheGallery()
		{
			// ScreenshotManager saves to persistentDataPath/../../../../DCIM, as on a device.
			Application.persistentDataPath = Temp + "/a/b/c/d";
			Open();
			PaintDrawer drawer = StartPaint();
			Transform paper = drawer.WhitePaper.transform;
			// Press, a move while held, and a release on the paper draw a line that appears under
			// PaintCollector as New Line.
			Mouse(paper.TransformPoint(new Vector3(-100, 0, 0)), true);
			Mouse(paper.TransformPoint(new Vector3(0, 40, 0)), true);
			Mouse(paper.TransformPoint(new Vector3(100, 40, 0)), false);
			Assert.Contains("New Line", drawer.PaintCollector.GetComponentsInChildren<Transform>().Select(t => t.name));
			UICamera.Tap(GameObject.Find("Button_SaveImage"));
			// The save must produce exactly one PaintedImage_*.png file in DCIM/PaintGallery.
			Assert.True(RunUntil(() => Directory.Exists(Temp + "/DCIM/PaintGallery") && Directory.GetFiles(Temp + "/DCIM/PaintGallery", "PaintedImage_*.png").Length == 1));
			Close(GameObject.Find("Button_Close"), "DOODLE");
		}

		[Fact]
		public void AFillStopsAtTheOutline()
		{
			Open();
			PaintDrawer drawer = StartPaint();
			UICamera.Tap(GameObject.Find("Button_FillTool"));
			FrameLoop.Run(0.5f);
			// The outline is a frame with a cross at the middle: the tap is in the lower left quarter.
			Mouse(drawer.WhitePaper.transform.TransformPoint(new Vector3(-200, -150, 0)), true);
			// The release position does not matter here.
			Mouse(Vector3.zero, false);
			Texture2D fill = (Texture2D)typeof(PaintDrawer).GetField("fillTex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(drawer);
			Color32 yellow = new Color32(0xFE, 0xEF, 0x00, 255);
			// Pixels are indexed as x + y * 1024. Point (500, 500) in the tapped quarter turns
			// yellow, while (520, 256) and (256, 520) lie past the cross and stay transparent.
			Assert.True(RunUntil(() => fill.GetPixels32()[500 + 500 * 1024].Equals(yellow)));
			Assert.Equal(0, fill.GetPixels32()[520 + 256 * 1024].a);
			Assert.Equal(0, fill.GetPixels32()[256 + 520 * 1024].a);
		}

		void StartMatch()
		{
			Start(GAME_TYPE.MATCH);
			FrameLoop.Run(0.5f);
			// Button_1 starts play, and the countdown object must appear.
			UICamera.Tap(GameObject.Find("Button_1"));
			Assert.True(RunUntil(() => GameObject.Find("CountDown") != null));
		}

		[Fact]
		public void MatchIsPlayedThroughItsFifteenLevels()
		{
			Open();
			StartMatch();
			// 3.2 seconds lets the countdown end and the first pieces appear.
			FrameLoop.Run(3.2f);
			PlayerZone zone = Object.FindObjectOfType<PlayerZone>();
			for (int level = 1; level <= 15; level++) {
				// CORRECTOBJECTS[0] is the current level's right piece; waiting until it is
				// destroyed lets the next level begin before the next tap.
				GameObject right = PlayerZone.CORRECTOBJECTS[0];
				UICamera.Tap(right);
				Assert.True(RunUntil(() => right == null));
			}
			Assert.Equal(15, zone.Score);
			Assert.True(RunUntil(() => GameObject.Find("PauseMenu") != null));
			// One more frame before Quit is tapped on the pause menu.
			FrameLoop.Step();
			Close(GameObject.Find("Button_Quit"), "MATCH");
		}

		[Fact]
		public void TheCountdownEndsOnTimeAndAWrongPieceCosts()
		{
			Open();
			StartMatch();
			UILabel count = GameObject.Find("CountDown").GetComponentInChildren<UILabel>();
			// After 1.1 s the label reads 2 and no pieces are out; 2 s later the countdown is
			// hidden and 4 pieces are out.
			FrameLoop.Run(1.1f);
			Assert.Equal("2", count.text);
			Assert.Empty(GameObject.FindGameObjectsWithTag("MatchPiece"));
			FrameLoop.Run(2f);
			Assert.False(count.gameObject.activeInHierarchy);
			GameObject[] pieces = GameObject.FindGameObjectsWithTag("MatchPiece");
			Assert.Equal(4, pieces.Length);
			PlayerZone zone = Object.FindObjectOfType<PlayerZone>();
			GameObject right = PlayerZone.CORRECTOBJECTS[0];
			UICamera.Tap(right);
			Assert.Equal(1, zone.Score);
			// The next round starts when the right piece has flown to the score.
			Assert.True(RunUntil(() => right == null));
			// Tapping a piece that is not the right one takes the score from 1 back to 0.
			UICamera.Tap(GameObject.FindGameObjectsWithTag("MatchPiece").First(p => !PlayerZone.CORRECTOBJECTS.Contains(p)));
			Assert.Equal(0, zone.Score);
		}

		[Theory]
		[InlineData(GAME_TYPE.MEMORY, "memory/card_4_4_05.png")]
		[InlineData(GAME_TYPE.PUZZLE, "puzzle/Puzzle12_05.png")]
		public void AMissingPictureOfTheBooksGameIsReportedAsALoadingError(GAME_TYPE type, string picture)
		{
			string book = CopyOfBook("book");
			File.Delete(Path.Combine(book, "OEBPS", picture));
			Open(book);
			string error = null;
			// The handler is added before Start so the error cannot be missed; the message must
			// end with the deleted picture's path.
			ReaderAPI.Instance.Games.GameErrorLoading += (g, e) => error = e;
			Start(type);
			Assert.True(RunUntil(() => error != null));
			Assert.EndsWith(picture, error);
		}

		[Fact]
		public void AMissingMatchPictureIsReportedAsALoadingError()
		{
			Open();
			string assets = Directory.CreateDirectory(Path.Combine(Temp, "StreamingAssets")).FullName, streamingAssets = Application.streamingAssetsPath;
			// Only paar_1 to paar_13 are copied, so paar_14 is missing from the substitute folder.
			for (int i = 1; i < 14; i++) {
				File.Copy(Path.Combine(streamingAssets, "paar_" + i + ".png"), Path.Combine(assets, "paar_" + i + ".png"));
			}
			string error = null;
			ReaderAPI.Instance.Games.GameErrorLoading += (g, e) => error = e;
			// The folder is swapped only while the game starts and is restored in finally.
			Application.streamingAssetsPath = assets;
			try {
				Start(GAME_TYPE.MATCH);
			} finally {
				Application.streamingAssetsPath = streamingAssets;
			}
			Assert.True(RunUntil(() => error != null));
			Assert.EndsWith("paar_14.png", error);
		}

		[Fact]
		public void ANewGameFromThePauseMenuShowsItsPieces()
		{
			Open();
			StartMatch();
			FrameLoop.Run(3.2f);
			UICamera.Tap(GameObject.Find("Button_Pause"));
			FrameLoop.Step();
			UICamera.Tap(GameObject.Find("Button_NewGame"));
			// A new game clears the countdown and every piece. Tapping Button_1 again must bring
			// back 4 pieces.
			Assert.True(RunUntil(() => GameObject.Find("CountDown") == null && GameObject.FindGameObjectsWithTag("MatchPiece").Length == 0));
			UICamera.Tap(GameObject.Find("Button_1"));
			FrameLoop.Run(4f);
			Assert.Equal(4, GameObject.FindGameObjectsWithTag("MatchPiece").Length);
		}
	}
}
