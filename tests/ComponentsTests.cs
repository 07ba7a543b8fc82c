using System;
using System.IO;
using com.seldelix.reader.samples;
using com.seldelix.reader.utils;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>J27 the on-screen keyboard and its text field, J32 the debug toggle, J33 the ParseXML sample.</summary>
	public class ComponentsTests : Frames, IDisposable
	{
		readonly StringWriter output = new StringWriter();
		readonly TextWriter console = Console.Out;

		public ComponentsTests()
		{
			Console.SetOut(output);
		}

		void IDisposable.Dispose()
		{
			Console.SetOut(console);
			Input.SetTouches();
			Dispose();
		}

		/// <summary>The text field with its keyboard, as `add SimpleUIInput` places it under a UI root.</summary>
		static GameObject TextInput()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>().manualHeight = 768;
			GameObject input = NGUITools.AddChild(root, (GameObject)Resources.Load("Prefabs/Add/SimpleUIInput", typeof(GameObject)));
			FrameLoop.Step();
			return input;
		}

		static void Tap(GameObject input, string path)
		{
			UICamera.Tap(input.transform.Find(path).gameObject);
			FrameLoop.Run(0.1f);
		}

		[Fact]
		public void J27_KeysTypedOnTheKeyboardReachTheFieldAndReturnSubmits()
		{
			GameObject input = TextInput();
			SimpleUIInput field = input.GetComponentInChildren<SimpleUIInput>();
			KeyboardController keyboard = input.GetComponentInChildren<KeyboardController>();
			Assert.False(keyboard.StandardKeyboard.gameObject.activeSelf);
			int submitted = 0;
			field.onSubmit += () => submitted++;

			Tap(input, "Panel/Field");
			Assert.True(keyboard.KeyboardVisible);
			foreach (string key in new[] { "H", "I", "Space" }) {
				Tap(input, "Keyboard/Standard/Keys/" + key);
			}
			Tap(input, "Keyboard/Standard/Keys/Specials");
			Assert.True(keyboard.SpecialsKeyboard.gameObject.activeSelf);
			Tap(input, "Keyboard/Specials/Keys/Exclamation");
			Tap(input, "Keyboard/Specials/Keys/Backspace");
			Tap(input, "Keyboard/Specials/Keys/Standard");
			Tap(input, "Keyboard/Standard/Keys/Z");
			Assert.Equal("Hi z", field.Value);
			Assert.Equal("Hi z|", field.Label.text);

			Tap(input, "Keyboard/Standard/Keys/Return");
			Assert.Equal(1, submitted);
			Assert.False(keyboard.KeyboardVisible);
			Assert.Equal("Hi z", field.Label.text);
		}

		[Fact]
		public void J27_TappingTheGivenObjectHidesTheKeyboardAndAnEmptyFieldShowsItsPlaceholder()
		{
			GameObject input = TextInput();
			KeyboardController keyboard = input.GetComponentInChildren<KeyboardController>();
			Tap(input, "Panel/Field");
			Assert.True(keyboard.StandardKeyboard.gameObject.activeSelf);
			Tap(input, "Panel/Background");
			Assert.False(keyboard.KeyboardVisible);
			Assert.False(keyboard.StandardKeyboard.gameObject.activeSelf);
			Assert.Equal("Your name", input.GetComponentInChildren<SimpleUIInput>().Label.text);
		}

		static Touch Finger(int id)
		{
			Touch touch = new Touch();
			touch.fingerId = id;
			touch.phase = TouchPhase.Stationary;
			return touch;
		}

		[Fact]
		public void J32_FourFingersHeldFiveSecondsToggleDebugModeAndNotBefore()
		{
			GameObject target = new GameObject("DebugTarget");
			GameObject activatorObject = new GameObject("DebugActivator");
			activatorObject.SetActive(false);
			activatorObject.AddComponent<DebugActivator>().Target = target;
			activatorObject.SetActive(true);
			bool before = TBConst.DebugModeActive;
			FrameLoop.Step();
			Assert.False(target.activeSelf);

			Input.SetTouches(Finger(0), Finger(1), Finger(2), Finger(3));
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
			TBConst.DebugModeActive = before;
		}

		[Fact]
		public void J33_ParseXMLReadsTheUnzippedBooksDetailsInTheBackground()
		{
			string book = Application.streamingAssetsPath + "/ePub";
			foreach (string file in Directory.GetFiles(book, "*", SearchOption.AllDirectories)) {
				string copy = Application.persistentDataPath + "/unzippedTest" + file.Substring(book.Length);
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			new GameObject("FileStreamHelper").AddComponent<com.next.utils.FileStreamHelper>();
			new GameObject("Sample").AddComponent<ParseXML>();
			Assert.True(RunUntil(() => output.ToString().Contains("BookTitle: "), 20));
			Assert.Contains("BookTitle: Sun, Apple and Moon", output.ToString());
			Assert.Contains("BookCreator: Sample Author", output.ToString());
		}
	}
}
