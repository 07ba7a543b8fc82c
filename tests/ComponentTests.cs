/*
 * Exercises the UI layout and scroll components, texture loading and caching, screenshots, the
 * JSON helpers and the language sets. Each test builds a GameObject hierarchy in code, steps the
 * frame loop and asserts on positions, sizes and callbacks. Add, Widget and ScrollView create
 * parented components. WithAssets points Application.dataPath at the test's own temp Assets
 * folder, and WriteAsset puts files under its Resources subfolder, so resource-loading tests write
 * their files first and then load inside WithAssets. Png writes a real encoded texture to disk for
 * the cache tests. Global settings a test changes are put back afterwards, mostly in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using com.next.nguiextensions;
using com.next.utils;
using UnityEngine;
using Wrench;
using Xunit;

namespace Tests
{
	/// <summary>Layout and scrolling components, textures and screenshots, JSON and the Wrench sets.</summary>
	public class ComponentTests : Frames
	{
		/// <summary>
		/// Creates a named child under parent and returns the new component, so positions asserted
		/// later are local to that parent.
		/// </summary>
		static T Add<T>(GameObject parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// Width and height default to 100; the table tests pass other sizes to build rows of
		/// unequal height.
		/// </summary>
		static GameObject Widget(GameObject parent, string name, int width = 100, int height = 100)
		{
			UIWidget w = Add<UIWidget>(parent, name);
			w.width = width;
			w.height = height;
			return w.gameObject;
		}

		/// <summary>A clipped 400x300 scroll view under a parent, as in the scene.</summary>
		static UIScrollView ScrollView(UIScrollView.Movement movement)
		{
			// The panel is a child of a fresh Root object, so the scroll view moves its own
			// transform relative to that root.
			UIPanel panel = Add<UIPanel>(new GameObject("Root"), "View");
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			// The region is centre x, centre y, width, height: a 400x300 window centred on the
			// panel's origin.
			panel.baseClipRegion = new Vector4(0f, 0f, 400f, 300f);
			UIScrollView view = panel.gameObject.AddComponent<UIScrollView>();
			view.movement = movement;
			return view;
		}

		/// <summary>Runs the action with Resources reading from this test's own Assets folder.</summary>
		void WithAssets(Action action)
		{
			// The old path is kept first so the finally block restores it even when the action
			// throws.
			string before = Application.dataPath;
			Application.dataPath = Path.Combine(Temp, "Assets");
			try {
				action();
			} finally {
				Application.dataPath = before;
			}
		}

		void WriteAsset(string path, string text)
		{
			// Paths are relative to Resources, so "Languages/de/menu.xml" becomes
			// Temp/Assets/Resources/Languages/de/menu.xml, the folder WithAssets makes current.
			// Nested folders are created as needed.
			string file = Path.Combine(Temp, "Assets", "Resources", path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
		}

		/// <summary>A 3x2 PNG in the temp folder, as a file:// URI.</summary>
		string Png(string name)
		{
			string file = Path.Combine(Temp, name + ".png");
			// A fresh 3x2 texture is encoded, and the cache test checks width 3 on the loaded
			// texture to show the file was really read.
			File.WriteAllBytes(file, new Texture2D(3, 2).EncodeToPNG());
			return "file://" + file;
		}

		// Layout and scrolling components

		[Fact]
		public void GridCentresItsActiveChildrenInLinesAndLaysThemOutAgainWhenAsked()
		{
			UIGridX grid = new GameObject("Grid").AddComponent<UIGridX>();
			grid.horizontalPivotPosition = UIGridX.HorizontalPivotPosition.Center;
			grid.maxPerLine = 2;
			grid.cellWidth = 100f;
			grid.cellHeight = 50f;
			GameObject a = Widget(grid.gameObject, "a"), b = Widget(grid.gameObject, "b"), c = Widget(grid.gameObject, "c"), d = Widget(grid.gameObject, "d");
			// An inactive child takes no cell. With two per line and 100-wide cells centred on x =
			// 0, a and b sit at -50 and 50, and d wraps to the second row at y = -50.
			c.SetActive(false);
			FrameLoop.Step();
			Assert.Equal(new Vector3(-50f, 0f, 0f), a.transform.localPosition);
			Assert.Equal(new Vector3(50f, 0f, 0f), b.transform.localPosition);
			Assert.Equal(new Vector3(-50f, -50f, 0f), d.transform.localPosition);
			c.SetActive(true);
			// repositionNow asks for a new layout on the next frame, so c takes the first cell of
			// row two and d moves to x = 50.
			grid.repositionNow = true;
			FrameLoop.Step();
			Assert.Equal(new Vector3(-50f, -50f, 0f), c.transform.localPosition);
			Assert.Equal(new Vector3(50f, -50f, 0f), d.transform.localPosition);
		}

		[Fact]
		public void TableRowsCentreShorterItemsSkipHiddenOnesAndShiftByThePivot()
		{
			UITableX table = new GameObject("Table").AddComponent<UITableX>();
			table.columns = 2;
			table.pivotPosition = UITableX.PivotPosition.Center;
			// The hidden widget sits between a and b in child order; it must leave no gap, so b
			// becomes a's column neighbour.
			GameObject a = Widget(table.gameObject, "a", 100, 40), hidden = Widget(table.gameObject, "h"), b = Widget(table.gameObject, "b", 60, 80), c = Widget(table.gameObject, "c", 50, 50);
			hidden.SetActive(false);
			FrameLoop.Step();
			// Row one is 80 high and 160 wide; the table's centre is moved to x = 0.
			Assert.Equal(new Vector3(-30f, -40f, 0f), a.transform.localPosition);
			Assert.Equal(new Vector3(50f, -40f, 0f), b.transform.localPosition);
			// Row two holds only c, which is 50 high, so its centre lies 80 + 25 below the top. It
			// shares a's 100-wide column, hence x = -30.
			Assert.Equal(new Vector3(-30f, -105f, 0f), c.transform.localPosition);
		}

		[Theory]
		[InlineData(UITableX.Direction.Up)]
		[InlineData(UITableX.Direction.LeftDown)]
		[InlineData(UITableX.Direction.LeftUp)]
		public void TableRowsCentreShorterItemsInEveryDirection(UITableX.Direction direction)
		{
			// Only the vertical alignment is checked: whatever the direction, a 40-high and an
			// 80-high item in one row must share a centre line.
			UITableX table = new GameObject("Table").AddComponent<UITableX>();
			table.columns = 2;
			table.direction = direction;
			GameObject a = Widget(table.gameObject, "a", 100, 40), b = Widget(table.gameObject, "b", 60, 80);
			FrameLoop.Step();
			Assert.Equal(b.transform.localPosition.y, a.transform.localPosition.y);
		}

		[Fact]
		public void SizeTweenGrowsTheWidgetOnTheClockAndRepositionsItsTable()
		{
			UITable table = new GameObject("Table").AddComponent<UITable>();
			GameObject grow = Widget(table.gameObject, "a", 100, 40), next = Widget(table.gameObject, "b", 100, 40);
			FrameLoop.Step();
			// With a 100-wide first widget the second sits at x = 150. It reaches 250 only if the
			// growing widget pushes it, which updateTable requests.
			Assert.Equal(150f, next.transform.localPosition.x);
			// The target height of 60.9 ends as 60 in value, so the size is truncated to whole
			// pixels rather than rounded.
			TweenSize tween = TweenSize.Begin(grow, 0.5f, new Vector2(200f, 60.9f));
			tween.updateTable = true;
			bool finished = false;
			EventDelegate.Add(tween.onFinished, () => finished = true);
			// Halfway through the 0.5 s tween the width lies somewhere between 100 and 200; it is
			// checked loosely as 120 to 180.
			FrameLoop.Run(0.25f);
			Assert.InRange(grow.GetComponent<UIWidget>().width, 120, 180);
			Assert.True(RunUntil(() => finished));
			Assert.Equal(new Vector2(200f, 60f), tween.value);
			Assert.Equal(250f, next.transform.localPosition.x);
		}

		[Fact]
		public void CentringSpringsTheScrollViewAlongItsAxisUntilTheTargetIsInTheMiddle()
		{
			UIScrollView view = ScrollView(UIScrollView.Movement.Horizontal);
			GameObject far = Widget(view.gameObject, "far");
			far.transform.localPosition = new Vector3(600f, 80f, 0f);
			UICenterOnTarget centre = Add<UICenterOnTarget>(view.gameObject, "Centre");
			bool done = false;
			centre.onFinished = () => done = true;
			// Setting CenteredObject starts the move. Because the view only scrolls horizontally,
			// the 80 on y is ignored; the transform ends at -600 while the clip offset moves the
			// other way to +600.
			centre.CenteredObject = far;
			Assert.True(RunUntil(() => done));
			Assert.Equal(-600f, view.transform.localPosition.x, 2);
			Assert.Equal(0f, view.transform.localPosition.y, 2);
			Assert.Equal(600f, view.panel.clipOffset.x, 2);

			// A UICenterOnTarget on an object with no scroll view around it ends up disabled.
			UICenterOnTarget lonely = new GameObject("Lonely").AddComponent<UICenterOnTarget>();
			Assert.False(lonely.enabled);
		}

		[Theory]
		[InlineData(120f, false)]
		[InlineData(145f, true)]
		public void PullingTheListDownRefreshesOnReleaseOnlyPastTheThreshold(float pull, bool refreshes)
		{
			UIScrollView view = ScrollView(UIScrollView.Movement.Vertical);
			// The view stays inactive while the handler, its prefabs, its callback and a draggable
			// item are set up, and it is only activated afterwards.
			view.gameObject.SetActive(false);
			PullToRefreshHandler handler = view.gameObject.AddComponent<PullToRefreshHandler>();
			handler.SpinnerPrefab = new GameObject("Spinner");
			handler.ArrowPrefab = new GameObject("Arrow");
			int refreshed = 0;
			handler.StartRefreshing = () => refreshed++;
			GameObject item = Widget(view.gameObject, "Item");
			item.AddComponent<UIDragScrollView>();
			view.gameObject.SetActive(true);
			FrameLoop.Step();
			// The handler instantiates both prefabs under a PullToRefreshIndicator child, which is
			// why the names end in (Clone).
			Transform spinner = view.transform.Find("PullToRefreshIndicator/Spinner(Clone)"), arrow = view.transform.Find("PullToRefreshIndicator/Arrow(Clone)");

			// The item is dragged pull pixels downward, as negative y. The arrow's z angle then
			// shows the state: 120 after a 120-pixel pull and 180 after a 145-pixel pull.
			UICamera.Hold(item, true);
			Input.SetMouse(Vector3.zero, true);
			UICamera.Drag(item, new Vector2(0f, -pull));
			FrameLoop.Step();
			Assert.True(arrow.gameObject.activeSelf);
			Assert.Equal(refreshes ? 180f : 120f, arrow.localEulerAngles.z, 1);
			Input.SetMouse(Vector3.zero, false);
			UICamera.Hold(item, false);
			FrameLoop.Run(1f);
			// Only the longer pull refreshes: the callback runs once, the spinner shows and the
			// list stays at -pull. A shorter pull springs back to 0.
			Assert.Equal(refreshes ? 1 : 0, refreshed);
			Assert.Equal(refreshes, spinner.gameObject.activeSelf);
			Assert.Equal(refreshes ? -pull : 0f, view.transform.localPosition.y, 2);
			if (!refreshes) {
				return;
			}
			// OnFinishedLoading ends the refresh, so the list springs back to 0 and the spinner
			// hides.
			handler.OnFinishedLoading();
			FrameLoop.Run(1f);
			Assert.Equal(0f, view.transform.localPosition.y, 2);
			Assert.False(spinner.gameObject.activeSelf);
		}

		[Theory]
		[InlineData(BoundWatch.Direction.DOWN, 1f, new[] { 0.5f, 1.2f, 1.5f, 0.8f, 0.9f, 1.1f })]
		[InlineData(BoundWatch.Direction.UP, 0.2f, new[] { 0.5f, 0.1f, 0.05f, 0.3f, 0.25f, 0.15f })]
		public void BoundWatchFiresOnEnteringTheBoundMovingInTheWatchedDirection(BoundWatch.Direction direction, float bound, float[] moves)
		{
			BoundWatch watch = new BoundWatch { WatchedDirection = direction, Bound = bound };
			List<int> fired = new List<int>();
			// In the DOWN case with bound 1, move 1 (1.2) enters the bound and fires. Move 2 (1.5)
			// stays inside and does not fire, 0.8 and 0.9 are outside, and 1.1 enters again as
			// move 5. The UP case mirrors this below 0.2.
			for (int i = 0; i < moves.Length; i++) {
				int n = i;
				// The callback is replaced before each check so it records the index of the move
				// being checked; n is a per-iteration copy of i for the closure.
				watch.OutOfBounds = () => fired.Add(n);
				watch.Check(new Vector2(0f, moves[i]));
			}
			Assert.Equal(new[] { 1, 5 }, fired);
		}

		[Fact]
		public void ClippingHelpersFollowTheSourcePanelAndFitTheScreen()
		{
			UIScrollView source = ScrollView(UIScrollView.Movement.Vertical);
			GameObject shadow = new GameObject("Shadow");
			shadow.AddComponent<UIPanel>();
			shadow.AddComponent<CopyClipping>().SourcePanel = source.panel;
			// Moving the source view up by 40 must make the shadow panel's transform follow after
			// one frame.
			source.MoveRelative(new Vector3(0f, 40f, 0f));
			FrameLoop.Step();
			Assert.Equal(new Vector3(0f, 40f, 0f), shadow.transform.localPosition);

			UIRoot root = new GameObject("UI Root").AddComponent<UIRoot>();
			root.manualHeight = 768;
			UIPanel screen = Add<UIPanel>(root.gameObject, "Screen");
			screen.gameObject.SetActive(false);
			// The component is added and its Margin set while the object is inactive, so the clip
			// is set up with the margin once the object is activated.
			screen.gameObject.AddComponent<UIPanelClipToScreen>().Margin = 20f;
			screen.gameObject.SetActive(true);
			Assert.Equal(UIDrawCall.Clipping.SoftClip, screen.clipping);
			// With manualHeight 768 the UI is 768 high and 768 times the aspect ratio wide. A
			// margin of 20 on each side takes 40 off both, so the height is 728.
			Assert.Equal(768f * Screen.width / Screen.height - 40f, screen.baseClipRegion.z, 2);
			Assert.Equal(728f, screen.baseClipRegion.w);
		}

		// Textures and screenshots

		[Fact]
		public void TextureCacheLoadsAUriOnceAndAnswersLaterRequestsAtOnce()
		{
			string uri = Png("pic");
			TextureCache cache = new GameObject("Cache").AddComponent<TextureCache>();
			List<Texture> got = new List<Texture>();
			cache.GetTextureFromUri(uri, (u, t) => got.Add(t));
			// Both requests come before the load finishes: neither is answered during the call,
			// and both later get the same texture.
			cache.GetTextureFromUri(uri, (u, t) => got.Add(t));
			Assert.Empty(got);
			Assert.True(RunUntil(() => got.Count == 2));
			Assert.Same(got[0], got[1]);
			Assert.Equal(3, got[0].width);
			// Once the texture is loaded, a request is answered during the call itself, so the
			// count is already 3 afterwards.
			cache.GetTextureFromUri(uri, (u, t) => got.Add(t));
			Assert.Equal(3, got.Count);
			Assert.Same(got[0], got[2]);
		}

		[Fact]
		public void TextureCacheDropsTheOldestWhenFullAndEverythingOnLowMemory()
		{
			TextureCache cache = new GameObject("Cache").AddComponent<TextureCache>();
			// Room for two textures, freeing one at a time.
			cache.MaxTexturesInMemory = 2;
			cache.TexturesToFreeAtOnce = 1;
			string a = Png("a"), b = Png("b");
			int answers = 0;
			Action<string, Texture> count = (u, t) => answers++;
			cache.GetTextureFromUri(a, count);
			Assert.True(RunUntil(() => answers == 1));
			cache.GetTextureFromUri(b, count);
			Assert.True(RunUntil(() => answers == 2));
			cache.GetTextureFromUri(b, count);
			Assert.Equal(3, answers);
			// Asking for a again is not answered during the call: a, the oldest texture, was
			// dropped once b filled the cache, so it has to load again.
			cache.GetTextureFromUri(a, count);
			Assert.Equal(3, answers);
			Assert.True(RunUntil(() => answers == 4));

			Texture fallback = cache.GetTextureFromResourcesFolder("Games/Fallback_CB");
			Assert.NotNull(fallback);
			Assert.Same(fallback, cache.GetTextureFromResourcesFolder("Games/Fallback_CB"));
			// The low-memory warning also empties textures taken from the Resources folder, so the
			// next request returns a new object.
			LowMemoryEventObserver.Instance.ReceivedMemoryWarning("low");
			Assert.NotSame(fallback, cache.GetTextureFromResourcesFolder("Games/Fallback_CB"));
		}

		[Fact]
		public void TextureCacheLogsAFailedDownloadAndNeverAnswers()
		{
			List<string> errors = new List<string>();
			Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Error) errors.Add(text); });
			try {
				TextureCache cache = new GameObject("Cache").AddComponent<TextureCache>();
				bool answered = false;
				// The file does not exist: the callback must never run, and an error starting with
				// the given text must be logged.
				cache.GetTextureFromUri("file://" + Path.Combine(Temp, "missing.png"), (u, t) => answered = true);
				FrameLoop.Run(0.2f);
				Assert.False(answered);
				Assert.Contains(errors, e => e.StartsWith("TextureCache: Could not load texture from url"));
			} finally {
				// Unregistering in finally stops the error collector from outliving the test.
				Application.RegisterLogCallback(null);
			}
		}

		[Fact]
		public void CamerashotCameraHandsOnWhatItsCameraRendered()
		{
			RenderTexture target = new RenderTexture(4, 2, 0);
			Texture2D red = new Texture2D(1, 1);
			red.SetPixel(0, 0, Color.red);
			// Blit fills the 4x2 target red. The component must hand back a texture of the
			// target's size whose pixel (3, 1) is red.
			Graphics.Blit(red, target);
			RenderTexture.active = null;
			GameObject go = new GameObject("Camerashot");
			go.AddComponent<Camera>().targetTexture = target;
			Texture2D shot = null;
			go.AddComponent<CamerashotCamera>().CreateTexFinished = t => shot = t;
			// A single frame must be enough for CreateTexFinished to fire.
			FrameLoop.Step();
			Assert.Equal(4, shot.width);
			Assert.Equal(Color.red, shot.GetPixel(3, 1));
		}

		/// <summary>
		/// A minimal ScreenableObject: only X is observed, to show that the animation moves the
		/// page back to its original x of 0.
		/// </summary>
		class Page : ScreenableObject
		{
			/// <summary>
			/// It starts at 40 so that the move to 0 can be seen.
			/// </summary>
			public float X = 40f;
			public void MoveToXPosition(float x) { X = x; }
			public void PrepareForScreenshot(Action<GameObject> onReady) { }
			public Vector2 GetObjectSize() { return Vector2.zero; }
			public float GetOriginalXPosition() { return 0f; }
		}

		[Fact]
		public void ScreenshotZoomsInAboveTheReaderThenGoesAndItsPageIsPutBack()
		{
			GameObject reader = new GameObject("ReaderPanel");
			Page page = new Page();
			Screenshot screenshot = new GameObject("Screenshot").AddComponent<Screenshot>();
			screenshot.Init(new RenderTexture(64, 32, 0), page);
			bool finished = false;
			// The zoom starts at once: a UITexture appears under the reader with panel depth 600,
			// the render texture's 64x32 size and scale zero.
			TextureAnimator.Instance.StartScreenshotAnimation(screenshot, reader, 600, SCREEN_ANIMATION.ZOOM_IN, () => finished = true);
			UITexture shown = reader.GetComponentInChildren<UITexture>();
			Assert.Equal(600, shown.GetComponent<UIPanel>().depth);
			Assert.Equal(new Vector2(64f, 32f), shown.localSize);
			Assert.Equal(Vector3.zero, shown.transform.localScale);
			// Halfway through, the scale is partway up, between 0.2 and 0.8.
			FrameLoop.Run(0.5f);
			Assert.InRange(shown.transform.localScale.x, 0.2f, 0.8f);
			Assert.True(RunUntil(() => finished));
			// At the end the page is back at x = 0 and the shown texture is destroyed; Unity's
			// overloaded == reports a destroyed object as null.
			Assert.Equal(0f, page.X);
			Assert.True(shown == null);

			UITexture kept = NGUITools.AddChild<UITexture>(reader);
			finished = false;
			// A texture animated directly is kept. After rotating right, its z angle is 270.
			TextureAnimator.Instance.StartTextureAnimation(kept, SCREEN_ANIMATION.ROTATE_RIGHT, () => finished = true);
			Assert.True(RunUntil(() => finished));
			// An extra frame lets a destroy issued at the end of the animation take effect before
			// kept is checked.
			FrameLoop.Step();
			Assert.True(kept != null);
			Assert.Equal(270f, kept.transform.localEulerAngles.z, 1);
		}

		[Fact]
		public void SavedScreenshotsAreNumberedWrittenToTheAlbumAndAddedToTheGallery()
		{
			// On the device the album is four folders above the app's data folder.
			Application.persistentDataPath = Path.Combine(Temp, "a", "b", "c", "files");
			ScreenshotManager runner = new GameObject("Runner").AddComponent<ScreenshotManager>();
			// The expected files are Temp/DCIM/Album/page_<number>_<dd-MM-yy>.png.
			string album = Path.Combine(Temp, "DCIM", "Album") + "/page_", day = "_" + DateTime.Now.ToString("dd-MM-yy") + ".png";
			runner.StartCoroutine(ScreenshotManager.SaveExistingImage(new Texture2D(2, 2), "page", "Album"));
			runner.StartCoroutine(ScreenshotManager.SaveExistingImage(new Texture2D(5, 1), "page", "Album"));
			// Both saves run as coroutines, and the test waits until the gallery lists two paths
			// under the album prefix.
			Assert.True(RunUntil(() => com.ryanwebb.androidscreenshot.MainActivity.Gallery.FindAll(p => Path.GetFullPath(p).StartsWith(album)).Count == 2));
			// The second save is numbered 2, and its width of 5 shows it is the 5x1 texture.
			Assert.Equal(2, ScreenshotManager.ScreenShotNumber);
			Texture2D second = new Texture2D(1, 1);
			second.LoadImage(File.ReadAllBytes(album + "2" + day));
			Assert.Equal(5, second.width);
		}

		[Fact]
		public void TheDebugGuisScaleFollowsTheScreensDiagonal()
		{
			// 1024x768 has a diagonal of 1280 pixels: 128 per tenth, against a reference of 132.
			Assert.Equal(128f / 132f, TBUtils.GetOnGUIScale().x, 4);
		}

		[Theory]
		[InlineData(1024, 768, "Buttons SD")]
		[InlineData(1920, 1080, "Buttons HD")]
		public void AtlasSwitcherPointsReferenceAtlasesAtTheScreensQuality(int width, int height, string expected)
		{
			// The SD atlas is written directly under Atlases and the HD atlas under
			// Atlases/Customization, both as prefab JSON with a UIAtlas component.
			WriteAsset("Atlases/Buttons SD.prefab.json", "{\"components\":[{\"type\":\"UIAtlas\"}]}");
			WriteAsset("Atlases/Customization/Buttons HD.prefab.json", "{\"components\":[{\"type\":\"UIAtlas\"}]}");
			UIAtlas buttons = new GameObject("Buttons").AddComponent<UIAtlas>(), icons = new GameObject("Icons").AddComponent<UIAtlas>();
			GameObject page = new GameObject("Page");
			// Only the atlas named Buttons has replacements on disk; Icons has none, so its
			// replacement stays null.
			Add<UISprite>(page, "Next").atlas = buttons;
			Add<UISprite>(page, "Star").atlas = icons;
			int screenWidth = Screen.width, screenHeight = Screen.height;
			// The screen size picks the quality: 1024x768 gives SD and 1920x1080 gives HD. The
			// real size is put back in finally.
			Screen.width = width;
			Screen.height = height;
			try {
				// The call runs inside WithAssets so its Resources loads find the files written
				// above.
				WithAssets(() => NMAtlasSwitcher.Instance.UpdateAtlasesXXX(page));
			} finally {
				Screen.width = screenWidth;
				Screen.height = screenHeight;
			}
			Assert.Equal(expected, buttons.replacement.name);
			Assert.Null(icons.replacement);
		}

		// JSON and the Wrench sets

		[Fact]
		public void JsonExtensionsRoundTripDictionariesAndListsAndRejectOtherShapes()
		{
			Dictionary<string, object> book = new Dictionary<string, object> { { "title", "Der Mond" }, { "pages", 12 }, { "tags", new List<object> { "night", true } } };
			Dictionary<string, object> back = book.toJson().dictionaryFromJson();
			Assert.Equal("Der Mond", back["title"]);
			// Integers come back as long, so the expected values are written as 12L and 1L.
			Assert.Equal(12L, back["pages"]);
			Assert.Equal(new List<object> { "night", true }, back["tags"]);
			Assert.Equal(new List<object> { 1L, "two" }, "[1,\"two\"]".listFromJson());
			// The generic overload casts the result to the requested dictionary type.
			Assert.Equal("x", "{\"k\":\"x\"}".dictionaryFromJson<string, object>()["k"]);
			// Text of another shape fails the cast; text that is no JSON gives null.
			Assert.Throws<InvalidCastException>(() => "[1,2]".dictionaryFromJson());
			Assert.Throws<InvalidCastException>(() => "{\"k\":1}".listFromJson());
			Assert.Throws<InvalidCastException>(() => "{\"k\":1}".dictionaryFromJson<string, int>());
			Assert.Null("not json".dictionaryFromJson());
		}

		[Fact]
		public void LanguageSetAnswersItsOwnCodesAndDottedCodesFromItsGroups()
		{
			LanguageSet english = new LanguageSet("<language name=\"English\" code=\"en\"><title>The Moon</title><var name=\"menu.start\">Begin</var></language>");
			// The group's elements answer under the menu prefix, so while the group is present,
			// menu.start gives the group's Start rather than the var's Begin.
			english.AddGroup("<start>Start</start>", "menu");
			Assert.Equal("en", english.Code);
			Assert.Equal("The Moon", english["title"]);
			Assert.Equal("Start", english["menu.start"]);
			// Once the group is removed, the language's own var named menu.start answers again.
			english.RemoveGroup("menu");
			Assert.Equal("Begin", english["menu.start"]);
			english.Remove("title");
			// Remove deletes a single key, and a lookup of a missing key gives null.
			Assert.Null(english["title"]);
		}

		[Fact]
		public void LanguageSetLoadsUnknownGroupsOnceOrAsksItsResolver()
		{
			// The set has no menu group. Inside WithAssets the first lookup loads
			// Resources/Languages/de/menu.xml through the LanguageLoader.
			WriteAsset("Languages/de/menu.xml", "<start>Los</start>");
			LanguageSet german = new LanguageSet("<language code=\"de\"/><hello>Hallo</hello><hello-x>Servus</hello-x>", new LanguageLoader());
			german.AddGroup("<ok>OK</ok>", "ui");
			WithAssets(() => {
				Assert.Equal("Los", german["menu.start"]);
				// No shop file exists, so that lookup gives null.
				Assert.Null(german["shop.buy"]);
			});
			// The loaded group stays in the set, so the later menu lookup outside WithAssets still
			// gives Los.
			Assert.True(german.ContainsGroup("menu"));
			// With a resolver set, unknown groups are passed to it with the key's pieces and the
			// code; here it returns "shop?".
			german.OnGroupResolve = (pieces, code) => pieces[0] + "?";
			Assert.Equal("shop?", german["shop.buy"]);
			Assert.Equal("Los", german["menu.start"]);
			// With the modifier "-x", a lookup of hello finds hello-x. The setting is reset before
			// the assert, so a failing assert cannot leave it set.
			Text.VariableModifiers = "-x";
			string modified = german["hello"];
			Text.VariableModifiers = string.Empty;
			Assert.Equal("Servus", modified);
		}
	}
}
