/*
 * These tests build NGUI input scenes, tap objects through UICamera and step the frame loop so
 * each tap has taken effect before the next check. The debug-mode test holds fake touches through
 * Input.SetTouches, and the exception and sample tests run console commands through Player.Program
 * and read what the program prints from Output. Every test starts from the empty scene and fresh
 * data folder that Frames gives it.
 */
using System;
using System.IO;
using com.seldelix.reader.samples;
using com.seldelix.reader.utils;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The on-screen keyboard and its text field, the debug toggle and the exception handler, the samples.</summary>
	public class KeyboardDebugSampleTests : Frames, IDisposable
	{
		/// <summary>
		/// Reimplementing IDisposable makes xUnit's call land here first: the held touches are
		/// cleared before Frames.Dispose resets the loop and deletes the folder, so no fingers stay
		/// down for the next test.
		/// </summary>
		void IDisposable.Dispose()
		{
			Input.SetTouches();
			Dispose();
		}

		/// <summary>The keyboard and a text field, as `add KeyboardController` and `add TYPE` place them under a UI root.</summary>
		static GameObject TextInput(string type = "SimpleUIInput")
		{
			GameObject root = new GameObject("UI Root");
			// A manualHeight of 768 fixes the UI root's virtual height, which the lifted panel's
			// positions below are measured in.
			root.AddComponent<UIRoot>().manualHeight = 768;
			NGUITools.AddChild(root, (GameObject)Resources.Load("Prefabs/Add/KeyboardController", typeof(GameObject)));
			NGUITools.AddChild(root, (GameObject)Resources.Load("Prefabs/Add/" + type, typeof(GameObject)));
			// One frame lets the added keyboard and field start before a test looks them up by
			// path.
			FrameLoop.Step();
			return root;
		}

		/// <summary>
		/// The path prefix of every key, below the keyboard clone the root holds.
		/// </summary>
		const string Keys = "OnScreenKeyboard(Clone)/Keyboard/";

		static void Tap(GameObject root, string path)
		{
			UICamera.Tap(root.transform.Find(path).gameObject);
			// A tenth of a second of frames lets the tap's effect, such as a typed character or a
			// switched key set, finish before the caller checks it.
			FrameLoop.Run(0.1f);
		}

		[Fact]
		public void KeysTypedOnTheKeyboardReachTheFieldAndReturnSubmits()
		{
			GameObject ui = TextInput();
			SimpleUIInput field = ui.GetComponentInChildren<SimpleUIInput>();
			KeyboardController keyboard = ui.GetComponentInChildren<KeyboardController>();
			Assert.False(keyboard.StandardKeyboard.gameObject.activeSelf);
			int submitted = 0;
			field.onSubmit += () => submitted++;

			Tap(ui, "TextInput(Clone)/Panel/Field");
			Assert.True(keyboard.KeyboardVisible);
			foreach (string key in new[] { "H", "I", "Space" }) {
				Tap(ui, Keys + "Standard/Keys/" + key);
			}
			Tap(ui, Keys + "Standard/Keys/Specials");
			Assert.True(keyboard.SpecialsKeyboard.gameObject.activeSelf);
			Tap(ui, Keys + "Specials/Keys/Exclamation");
			Tap(ui, Keys + "Specials/Keys/Backspace");
			Tap(ui, Keys + "Specials/Keys/Standard");
			Tap(ui, Keys + "Standard/Keys/Z");
			Assert.Equal("Hi z", field.Value);
			// While the field is focused, its label shows the value followed by a "|" cursor.
			Assert.Equal("Hi z|", field.Label.text);

			Tap(ui, Keys + "Standard/Keys/Return");
			Assert.Equal(1, submitted);
			Assert.False(keyboard.KeyboardVisible);
			// After Return submits once, the keyboard is hidden and the cursor is gone from the
			// label.
			Assert.Equal("Hi z", field.Label.text);
		}

		[Fact]
		public void TappingTheGivenObjectHidesTheKeyboardAndAnEmptyFieldShowsItsPlaceholder()
		{
			GameObject ui = TextInput();
			KeyboardController keyboard = ui.GetComponentInChildren<KeyboardController>();
			Tap(ui, "TextInput(Clone)/Panel/Field");
			Assert.True(keyboard.StandardKeyboard.gameObject.activeSelf);
			Tap(ui, "TextInput(Clone)/Panel/Background");
			Assert.False(keyboard.KeyboardVisible);
			Assert.False(keyboard.StandardKeyboard.gameObject.activeSelf);
			// With nothing typed, the label falls back to the field's placeholder text.
			Assert.Equal("Your name", ui.GetComponentInChildren<SimpleUIInput>().Label.text);
		}

		[Fact]
		public void AnNGUIInputOpensTheKeyboardAndLiftsItsPanelUntilDeselected()
		{
			GameObject ui = TextInput("TBUIInput");
			KeyboardController keyboard = ui.GetComponentInChildren<KeyboardController>();
			Transform panel = ui.transform.Find("TBTextInput(Clone)/Panel");
			Tap(ui, "TBTextInput(Clone)/Panel/MailField");
			// The panel reaches y 392 only after some frames, so the test waits rather than
			// checking at once.
			Assert.True(RunUntil(() => panel.localPosition.y == 392f));
			Assert.True(keyboard.KeyboardVisible);
			Tap(ui, "TBTextInput(Clone)/Panel/Background");
			Assert.True(RunUntil(() => panel.localPosition.y == 0f));
			Assert.False(keyboard.KeyboardVisible);
		}

		/// <summary>
		/// Each finger id is a separate held touch. Stationary counts as held without moving.
		/// </summary>
		static Touch Finger(int id)
		{
			Touch touch = new Touch();
			touch.fingerId = id;
			touch.phase = TouchPhase.Stationary;
			return touch;
		}

		[Fact]
		public void FourFingersHeldFiveSecondsToggleDebugModeAndNotBefore()
		{
			GameObject target = new GameObject("DebugTarget");
			GameObject activatorObject = new GameObject("DebugActivator");
			// The object is inactive while Target is set, so the activator sees its target when it
			// becomes active.
			activatorObject.SetActive(false);
			activatorObject.AddComponent<DebugActivator>().Target = target;
			activatorObject.SetActive(true);
			bool before = TBConst.DebugModeActive;
			FrameLoop.Step();
			Assert.False(target.activeSelf);

			Input.SetTouches(Finger(0), Finger(1), Finger(2), Finger(3));
			// Four fingers for 4.5 s is short of five seconds. Lifting one for a second breaks the
			// hold, so the next 4.5 s start again from zero, and only 0.6 s more gives an unbroken
			// 5.1 s and the toggle.
			FrameLoop.Run(4.5f);
			Assert.Equal(before, TBConst.DebugModeActive);
			Input.SetTouches(Finger(0), Finger(1), Finger(2));
			FrameLoop.Run(1f);
			Input.SetTouches(Finger(0), Finger(1), Finger(2), Finger(3));
			FrameLoop.Run(4.5f);
			Assert.Equal(before, TBConst.DebugModeActive);
			FrameLoop.Run(0.6f);
			Assert.NotEqual(before, TBConst.DebugModeActive);
			Assert.Equal(TBConst.DebugModeActive, target.activeSelf);
			// DebugModeActive is static, so it is put back for later tests.
			TBConst.DebugModeActive = before;
		}

		[Fact]
		public void AnExceptionOnTheMainThreadIsLoggedOneInTheBackgroundReachesTheAppsHandlerAndTheLoopGoesOn()
		{
			Player.Scene.Build();
			Player.Program.Execute("add NMExceptionHandlerSample");
			Player.Program.Execute("gui Application Exception 2");
			Assert.Contains("Exception: ApplicationException: Error in the application.", Output.ToString());
			// Only output printed after this point is searched, so the first exception's lines are
			// not counted.
			int before = Output.ToString().Length;
			Player.Program.Execute("gui Null Reference");
			// NMExceptionHandler's line (one a handler: earlier scenes' stay added), then the engine's own as it parks the thread.
			Assert.True(RunUntil(() => Output.ToString().Substring(before).Split("Exception: NullReferenceException").Length > 2));
			Player.Program.Execute("gui Catch in Background 2");
			// The background exception is caught by the app's own handler, which prints this line.
			Assert.Contains("System.Exception didn't reach the Handler!", Output.ToString());
		}

		[Fact]
		public void ReaderAPISampleUnzipsAnEpubItFindsAndOpensIt()
		{
			string epub = Path.Combine(Temp, "sample.epub");
			// ReaderAPISample finds this archive in the persistent data folder, unzips it to
			// MY_EPUBS/sample and removes it, so the file disappearing marks the end of the unzip.
			System.IO.Compression.ZipFile.CreateFromDirectory(Book, epub);
			Player.ReaderScene.Build();
			Player.Program.Execute("add ReaderAPISample");
			Assert.True(RunUntil(() => !File.Exists(epub), 20), Output.ToString());
			Assert.True(File.Exists(Path.Combine(Temp, "MY_EPUBS/sample/OEBPS/content.opf")));
			Player.Program.Execute("gui Buch öffnen");
			// The first page's scene object appears once the opened book has displayed it.
			Assert.True(RunUntil(() => GameObject.Find("page1[PicturebookScene]") != null, 20), Output.ToString());
		}

		[Fact]
		public void ParseXMLReadsTheUnzippedBooksDetailsInTheBackgroundAndParseXMLWithTextReaderAnAnimationFile()
		{
			CopyOfBook("unzippedTest");
			new GameObject("FileStreamHelper").AddComponent<com.next.utils.FileStreamHelper>();
			new GameObject("Sample").AddComponent<ParseXML>();
			// The details are printed from a background thread, so the test waits for the first of
			// them before checking the rest.
			Assert.True(RunUntil(() => Output.ToString().Contains("BookTitle: "), 20));
			Assert.Contains("BookTitle: Sun, Apple and Moon", Output.ToString());
			Assert.Contains("BookCreator: Sample Author", Output.ToString());

			// ParseXMLWithTextReader's start, on the main thread: both parsers count the page's animation file.
			File.Copy(Book + "/OEBPS/anim/page1.xml", Application.persistentDataPath + "/anim_test.xml");
			Player.Program.Execute("add ParseXMLWithTextReader");
			Player.Program.Execute("gui start");
			foreach (string parser in new[] { "XMLSerializer", "XMLTextReader" }) {
				Assert.Contains("==== parseUsing" + parser + " ====\nNumber of animations found: 3\nNumber of objects found: 2\nNumber of frames found: 8\n", Output.ToString());
			}
		}
	}
}
