using System.Collections.Generic;
using System.Linq;
using com.seldelix.games.shared;
using com.seldelix.games.shared.puzzle;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GamesScratch : Frames
	{
		List<string> ev = new List<string>();
		Reader reader;
		void Open()
		{
			reader = Player.ReaderScene.Build();
			GameObject.Find("Camera").transform.localScale = Vector3.one;
			FrameLoop.Step();
			bool loaded = false;
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook += () => loaded = true;
			ReaderAPI.Instance.Bookloading.LoadBook(Application.streamingAssetsPath + "/ePub", "Imprint");
			Assert.True(RunUntil(() => loaded, 20));
			bool page = false;
			reader.PageLoaded += n => page = true;
			reader.DisplayPage(0, true);
			Assert.True(RunUntil(() => page, 20));
			GameAPI api = ReaderAPI.Instance.Games;
			api.GameFinishedLoading += g => ev.Add("loaded " + g.GameType);
			api.GameClosed += g => ev.Add("closed " + g.GameType);
			api.GameFinished += (g, s) => ev.Add("finished " + g.GameType + " " + s.Score);
			api.GameErrorLoading += (g, e) => ev.Add("error " + e);
		}
		static void Finger(GameObject go, Vector3 worldTo)
		{
			Camera cam = UICamera.currentCamera;
			Vector3 from = cam.WorldToScreenPoint(go.transform.position);
			Vector3 to = cam.WorldToScreenPoint(worldTo);
			Input.SetMouse(from, true);
			UICamera.Hold(go, true);
			FrameLoop.Step();
			Input.SetMouse(to, true);
			FrameLoop.Step();
			UICamera.Hold(go, false);
			Input.SetMouse(to, false);
			FrameLoop.Step();
		}

		static List<PuzzleChunk> Chunks() { return Object.FindObjectsOfType<PuzzleChunk>().Where(c => c != null).ToList(); }
		static GameObject Piece(int x, int y) { return GameObject.Find("Piece_" + x + "_" + y); }

		PuzzleBoard StartPuzzle()
		{
			GameAPI api = ReaderAPI.Instance.Games;
			api.StartGame(api.AvailableGames.First(g => g.GameType == GAME_TYPE.PUZZLE));
			PuzzleBoard board = null;
			Assert.True(RunUntil(() => (board = Object.FindObjectOfType<PuzzleBoard>()) != null && Chunks().Count > 0 && board.Game_Clock.enabled, 20));
			return board;
		}
		static void Mouse(Vector3 world, bool down) { Input.SetMouse(UICamera.currentCamera.WorldToScreenPoint(world), down); FrameLoop.Step(); }
		[Fact]
		public void Scratch()
		{
			Open();
			Application.persistentDataPath = Temp + "/a/b/c/d";
			GameAPI api = ReaderAPI.Instance.Games;
			api.StartGame(api.AvailableGames.First(g => g.GameType == GAME_TYPE.DOODLE));
			Assert.True(RunUntil(() => ev.Contains("loaded DOODLE"), 20), string.Join(",", ev));
			FrameLoop.Run(0.5f);
			com.norvibex.games.paint.PaintDrawer drawer = Object.FindObjectOfType<com.norvibex.games.paint.PaintDrawer>();
			Transform paper = drawer.WhitePaper.transform;
			Mouse(paper.TransformPoint(new Vector3(-100, 0, 0)), true);
			Mouse(paper.TransformPoint(new Vector3(-50, 20, 0)), true);
			Mouse(paper.TransformPoint(new Vector3(0, 40, 0)), false);
			System.Console.WriteLine("PAINT " + string.Join(",", drawer.PaintCollector.GetComponentsInChildren<Transform>().Select(t => t.name)));
			UICamera.Tap(GameObject.Find("Button_FillTool"));
			FrameLoop.Run(0.5f);
			Mouse(paper.TransformPoint(new Vector3(-200, -150, 0)), true);
			Mouse(paper.TransformPoint(new Vector3(-200, -150, 0)), false);
			Assert.True(RunUntil(() => !drawer.IsBusy, 10));
			Texture2D fill = (Texture2D)typeof(com.norvibex.games.paint.PaintDrawer).GetField("fillTex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(drawer);
			System.Console.WriteLine("FILL " + fill.GetPixel(256, 256) + " " + fill.GetPixel(768, 768) + " " + fill.GetPixel(600, 256));
			UICamera.Tap(GameObject.Find("Button_SaveImage"));
			FrameLoop.Run(1f);
			System.Console.WriteLine("FILES " + string.Join(",", System.IO.Directory.GetFiles(Temp, "*.png", System.IO.SearchOption.AllDirectories)));
			UICamera.Tap(GameObject.Find("Button_Close"));
			Assert.True(RunUntil(() => !reader.PicturebookReader.IsInGame && GameObject.Find("DOODLE") == null, 20));
			System.Console.WriteLine("EV " + string.Join(",", ev));
		}
	}
}
