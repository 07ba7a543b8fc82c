/*
 * Drives the reader app end to end through its scene. Each test builds Player.Scene and waits for
 * the frontend to reach BookReady or BookDisplaying. It then taps, holds or presses keys on
 * objects found by hierarchy path and checks labels, component values, the Localization state and
 * what was printed to Output. The helpers pair each input with a FrameLoop.Run, so tweens and
 * timers advance before the next assert. Application.systemLanguage is set before Build because
 * the tests expect the app to take its first language from it.
 */
using System;
using System.IO;
using com.next.backendcommunication;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using Finn;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The app on the player's scene, driven by taps, holds and keys as a person would.</summary>
	public class AppTests : Frames, IDisposable
	{
		/// <summary>
		/// Puts the static Application.systemLanguage back to English before the inherited cleanup,
		/// so a test that started in German or Chinese doesn't pass that language on to the next
		/// test.
		/// </summary>
		void IDisposable.Dispose()
		{
			Application.systemLanguage = SystemLanguage.English;
			Dispose();
		}

		static ReaderFrontendTemplate Frontend { get { return ReaderFrontendTemplate.Instance; } }

		/// <summary>
		/// Fails the test at once, with the path in the message, when Player.Program finds nothing,
		/// so later steps never work on a null object.
		/// </summary>
		static GameObject Find(string path)
		{
			GameObject go = Player.Program.Find(path);
			Assert.True(go != null, "no object " + path);
			return go;
		}

		/// <summary>
		/// The 0.2 seconds of frames let handlers and short transitions finish before the caller
		/// asserts; callers that need longer waits run more frames themselves.
		/// </summary>
		static void Tap(string path)
		{
			UICamera.Tap(Find(path));
			FrameLoop.Run(0.2f);
		}

		/// <summary>
		/// Keeps the press down for the given frame time, releases it, then runs 0.5 seconds more;
		/// Hold(path, 3.2f) therefore advances the clock by 3.7 seconds in all.
		/// </summary>
		static void Hold(string path, float seconds)
		{
			GameObject go = Find(path);
			UICamera.Hold(go, true);
			FrameLoop.Run(seconds);
			UICamera.Hold(go, false);
			FrameLoop.Run(0.5f);
		}

		/// <summary>The app started and its bundled book loaded: the frame shows.</summary>
		static void Start(SystemLanguage language = SystemLanguage.English)
		{
			// Must come before Build: the German and Chinese tests expect Localization.language to
			// be de or cn when settings first open.
			Application.systemLanguage = language;
			Player.Scene.Build();
			// Loading may take up to 30 seconds of frame time; the extra 0.5 seconds lets the
			// frame fade in, as the loading test checks alphas of 1 after the same wait.
			Assert.True(RunUntil(() => Frontend.CurrentState == ReaderFrontendTemplate.State.BookReady, 30));
			FrameLoop.Run(0.5f);
		}

		static void OpenSettings()
		{
			// 3.2 seconds is past the three-second hold the hint text asks for; a one-second hold
			// only shows the hint cloud.
			Hold("Frame/SettingsButton", 3.2f);
			Assert.True(Find("Frame/Settings").activeInHierarchy);
		}

		static string Text(string path)
		{
			return Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// Searches all the text written to Output since the test began, or since a test last
		/// cleared its builder.
		/// </summary>
		bool Printed(string text)
		{
			return Output.ToString().Contains(text);
		}

		[Fact]
		public void TheBookLoadsBehindTheLoadingScreenThenTheFrameShows()
		{
			// Builds without Start so that the loading screen can be checked before the book is
			// ready.
			Player.Scene.Build();
			FrameLoop.Run(0.2f);
			ReaderFrontend frontend = (ReaderFrontend)Frontend;
			Assert.NotNull(frontend.LoadingScreenBackground.mainTexture);
			Assert.True(RunUntil(() => frontend.LoadingScreen.activeSelf && frontend.CurrentState == ReaderFrontendTemplate.State.BookLoading, 10));
			Assert.True(RunUntil(() => frontend.CurrentState == ReaderFrontendTemplate.State.BookReady, 30));
			FrameLoop.Run(0.5f);
			Assert.False(frontend.LoadingScreen.activeSelf);
			Assert.Equal(1f, frontend.Frame.Background.alpha);
			Assert.Equal(1f, frontend.Frame.BookEntrySprite.alpha);
			// The same exporter version later appears on the settings version label.
			Assert.True(Printed("Add ExporterVersion to Imprint: 3.1.0"));
		}

		[Fact]
		public void TheBookButtonOpensTheBookInTheChosenLanguageWithTheChoicesApplied()
		{
			Start(SystemLanguage.German);
			OpenSettings();
			Assert.Equal("de", Localization.language);
			// From German, two taps go de then en then cn, in the cycle order checked below; the
			// sound tap turns background sounds off before the book opens.
			Tap("Frame/Settings/SettingsPanel/LanguageButton");
			Tap("Frame/Settings/SettingsPanel/LanguageButton");
			Tap("Frame/Settings/SettingsPanel/SoundButton");
			Tap("Frame/Settings/CloseButton");
			Tap("Frame/BookButton");
			Assert.True(RunUntil(() => Frontend.CurrentState == ReaderFrontendTemplate.State.BookDisplaying, 20));
			// cn is not the book's default, so the frame's language change reloads page 0: its animations still run
			Assert.True(RunUntil(() => Printed("RunSceneOnStartAnimations"), 10));
			FrameLoop.Run(0.5f);
			Assert.Equal("cn", ReaderFrontendTemplate.PreSelectedLanguage);
			Assert.Equal("cn", ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage.ToLower());
			Assert.False(ReaderAPI.Instance.Configuration.BackgroundSoundsEnabled);
			// Stays on because only the sound button was tapped.
			Assert.True(ReaderAPI.Instance.Configuration.SpeakerEnabled);
			Assert.Equal(0, ReaderAPI.Instance.Navigation.DisplayedPage);
			Assert.Equal(1f, ((ReaderFrontend)Frontend).ReaderPanel.alpha);
		}

		[Fact]
		public void WithNoChoiceMadeAnEnglishSystemGetsAnEnglishFrameAndBook()
		{
			// NGUI's language as a fresh start has it: the first column of Localization.txt
			Localization.language = "de";
			// Start sets the system language to English, and that outweighs the leftover de: the
			// hint is English and the book opens as EN.
			Start();
			Assert.Equal("Hold the button for 3 seconds.", Text("Frame/Cloud/Text"));
			Tap("Frame/BookButton");
			Assert.True(RunUntil(() => Frontend.CurrentState == ReaderFrontendTemplate.State.BookDisplaying, 20));
			Assert.Equal("EN", ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage);
		}

		[Fact]
		public void AfterHomeTheBookButtonBringsTheBookBackRunning()
		{
			Start();
			Tap("Frame/BookButton");
			Assert.True(RunUntil(() => Printed("RunSceneOnStartAnimations"), 20));
			Tap("OpenControlPanel");
			FrameLoop.Run(1f);
			Tap("ReaderHome");
			FrameLoop.Run(1f);
			// Clears the log so the next wait matches only the start animations printed after
			// coming back from home, not those from the first opening.
			Output.GetStringBuilder().Clear();
			Tap("Frame/BookButton");
			Assert.True(RunUntil(() => Printed("RunSceneOnStartAnimations"), 20));
			Transform sun = Find("sun").transform;
			Quaternion before = sun.localRotation;
			Tap("sun/_TouchArea");
			// A change in the sun's rotation after tapping its touch area shows that the page
			// reacts to input again, not only that its start animations ran.
			Assert.True(RunUntil(() => sun.localRotation != before, 10));
		}

		[Fact]
		public void ALongPressOpensTheSettingsAShortOneOnlyTheHint()
		{
			Start();
			FinnFrame frame = ((ReaderFrontend)Frontend).Frame;
			// One second is short of the long press, so the settings stay closed and only the hint
			// cloud appears, at full alpha.
			Hold("Frame/SettingsButton", 1f);
			Assert.False(frame.Settings.gameObject.activeSelf);
			Assert.Equal(1f, frame.Cloud.alpha);
			// OK hides the cloud; 0.3 seconds is enough for its alpha to reach 0.
			Tap("Frame/Cloud/OKButton");
			FrameLoop.Run(0.3f);
			Assert.Equal(0f, frame.Cloud.alpha);

			OpenSettings();
			FrameLoop.Run(0.5f);
			Assert.Equal(1f, frame.Settings.Panel.alpha);
			Tap("Frame/Settings/SettingsPanel/TextButton");
			Assert.False(frame.TextButton.value);
			Tap("Frame/Settings/CloseButton");
			FrameLoop.Run(0.5f);
			Assert.Equal(0f, frame.Settings.Panel.alpha);
		}

		[Fact]
		public void TheLanguageButtonCyclesTheKnownLanguagesAndKeepsLocalizationXInStep()
		{
			Start(SystemLanguage.Chinese);
			OpenSettings();
			Assert.Equal("cn", Localization.language);
			string[] seen = new string[3];
			// Starting from cn, three taps give de, en, then cn again, and LocalizationX must
			// match after each tap, not just at the end.
			for (int i = 0; i < 3; i++) {
				Tap("Frame/Settings/SettingsPanel/LanguageButton");
				seen[i] = Localization.language;
				Assert.Equal(Localization.language, LocalizationX.instance.currentLanguage);
			}
			Assert.Equal(new[] { "de", "en", "cn" }, seen);
			// Reading a key while cn is active shows that LocalizationX also switched to its
			// Chinese texts.
			Assert.Equal("调试已开启!", LocalizationX.instance.Get("Debug is on!"));
		}

		[Fact]
		public void LanguageSelectionSetsNGUIsLanguageAndUILocalizeXFollowsLocalizationX()
		{
			Start(SystemLanguage.German);
			// Each added prefab gets the "(Clone)" suffix that the paths below use.
			Player.Program.Execute("add LanguageSelection");
			Player.Program.Execute("add UILocalizeX");
			UIPopupList list = Find("LanguageSelection(Clone)").GetComponent<UIPopupList>();
			Assert.Equal(new[] { "de", "en", "cn" }, list.items);
			Assert.Equal("de", list.value);
			Assert.Equal("Ja", Text("LocalizedLabel(Clone)"));

			// Choosing en in the popup changes NGUI's Localization.language, which relabels the
			// frame's hint at once.
			Tap("LanguageSelection(Clone)");
			Assert.Equal("en", Localization.language);
			Assert.Equal("Hold the button for 3 seconds.", Text("Frame/Cloud/Text"));
			OpenSettings();
			// The label is checked only after this tap has set LocalizationX to en, because
			// UILocalizeX takes its text from LocalizationX.
			Tap("Frame/Settings/SettingsPanel/LanguageButton");
			Assert.Equal("en", LocalizationX.instance.currentLanguage);
			Assert.Equal("Yes", Text("LocalizedLabel(Clone)"));
			// Any "Exception" anywhere in the output fails the test, so switching language must
			// not log one.
			Assert.False(Printed("Exception"));
		}

		[Fact]
		public void TheImprintTabsShowTheBooksTextsAndResetTheScroll()
		{
			Start();
			OpenSettings();
			Tap("Frame/Settings/SettingsPanel/ImprintButton");
			Assert.True(Find("Frame/Settings/ImprintPanel").activeInHierarchy);
			Transform scroll = Find("Frame/Settings/ImprintPanel/ScrollView").transform;
			// Moves the scroll view off the top so the tab tap has an offset to reset.
			scroll.localPosition = new Vector3(0, 120, 0);
			Tap("Frame/Settings/ImprintPanel/ImprintTab");
			Assert.Equal(0f, scroll.localPosition.y);
			Assert.StartsWith("Imprint: Finn and the Dragon", Text("Frame/Settings/ImprintPanel/ScrollView/ImprintContent"));
			Tap("Frame/Settings/ImprintPanel/PrivacyTab");
			// The tabs behave as a group: choosing Privacy unchecks Imprint and hides its content.
			Assert.False(Find("Frame/Settings/ImprintPanel/ImprintTab").GetComponent<UIToggle>().value);
			Assert.False(Find("Frame/Settings/ImprintPanel/ScrollView/ImprintContent").activeSelf);
			Assert.Equal("This app collects no personal data.", Text("Frame/Settings/ImprintPanel/ScrollView/PrivacyContent"));
			Tap("Frame/Settings/ImprintPanel/CloseButton");
			FrameLoop.Run(0.5f);
			Assert.Equal(1f, Find("Frame/Settings/SettingsPanel").GetComponent<UIPanel>().alpha);
		}

		[Fact]
		public void TheShopButtonOpensTheStoreInTheWebView()
		{
			Start(SystemLanguage.Chinese);
			OpenSettings();
			Tap("Frame/Settings/SettingsPanel/CartButton");
			// The store URL carries lang=zh for Chinese, although the app's own code is cn; the
			// second line is the web view's expected load failure.
			Assert.True(Printed("[web view] shows http://store.example/?ingame=0&lang=zh"));
			Assert.True(Printed("NativeWebView: The native component failed to load"));
		}

		[Fact]
		public void SharingGoesOutOnlyWhenOnline()
		{
			Start();
			OpenSettings();
			// Sharing depends on reachability, so the test first waits until the app sees the
			// network.
			Assert.True(RunUntil(() => Reachability.Instance.IsReachable, 20));
			// the first tap signs in, then posts the book's share text
			Tap("Frame/Settings/SettingsPanel/TwitterButton");
			Assert.True(Printed("UniShare: PLATFORM_TWITTER posts: I am reading Finn and the Dragon!"));
			Tap("Frame/Settings/SettingsPanel/FacebookButton");
			// Facebook sets its app key before it posts.
			Assert.True(Printed("set app key: fb-key-dragon"));
			Assert.True(Printed("UniShare: PLATFORM_FACEBOOK posts: I am reading Finn and the Dragon!"));
			Assert.True(Printed("[toast] Shared."));
			Tap("Frame/Settings/SettingsPanel/GooglePlusButton");
			Assert.True(Printed("UniShare: PLATFORM_GOOGLEPLUS posts: I am reading Finn and the Dragon!"));
			Assert.False(Printed("no internet connection"));

			// Remembers the output length so that only text printed after going offline is
			// checked.
			int online = Output.ToString().Length;
			// With Reachability off, the next share must report no connection and post nothing.
			Reachability.Instance.Enabled = false;
			Tap("Frame/Settings/SettingsPanel/GooglePlusButton");
			string offline = Output.ToString().Substring(online);
			Assert.Contains("no internet connection", offline);
			Assert.DoesNotContain("PLATFORM_GOOGLEPLUS", offline);
		}

		[Fact]
		public void ChineseSharingOnlyLogs()
		{
			Start(SystemLanguage.Chinese);
			OpenSettings();
			Assert.True(RunUntil(() => Reachability.Instance.IsReachable, 20));
			Tap("Frame/Settings/SettingsPanel/TwitterButton");
			// In Chinese, the Twitter button logs a Renren share and posts to no platform at all.
			Assert.True(Printed("share via Renren"));
			Assert.False(Printed("PLATFORM_TWITTER"));
		}

		[Fact]
		public void MailLinksAndTheVersionLabel()
		{
			Start();
			OpenSettings();
			Tap("Frame/Settings/SettingsPanel/MailButton");
			Assert.True(Printed("[mail] subject: Finn and the Dragon"));
			Assert.True(Printed("[mail] Have a look at Finn and the Dragon:\n"));
			Assert.True(Printed("[mail] http://store.example/dragon"));
			Tap("Frame/Settings/SettingsPanel/WebsiteButton");
			Assert.True(Printed("OpenURL: http://www.example.com/en/dragon"));
			// Sends the mail composer's failure message by name to the mail button, which must
			// answer with the no-account toast.
			Find("Frame/Settings/SettingsPanel/MailButton").SendMessage("MailCompserMailCannotSendMail", "");
			Assert.True(Printed("[toast] No mail account set up."));
			// The label joins the app, reader, template, preparer and exporter versions, one per
			// line.
			Assert.Equal("Version: 1.0.0\nReader: 2.0.14-rc.3499\nTemplate: 1.0.0\nPreparer: 1.4.2\nExporter: 3.1.0",
				Text("Frame/Settings/SettingsPanel/Version"));
		}

		[Fact]
		public void TheBackKeyTwiceWithinTheTimeQuitsApartItOnlyVibrates()
		{
			Start();
			// Two seconds pass after the first press, so the second comes too late to quit; only
			// the third, 0.2 seconds after the second, requests quit.
			Input.PressKey(KeyCode.Escape);
			FrameLoop.Run(2f);
			Input.PressKey(KeyCode.Escape);
			FrameLoop.Run(0.2f);
			Assert.False(FrameLoop.QuitRequested);
			Input.PressKey(KeyCode.Escape);
			FrameLoop.Run(0.2f);
			Assert.True(FrameLoop.QuitRequested);
		}

		[Fact]
		public void TheMenuKeyTogglesTheControlPanelWhileTheBookShows()
		{
			Start();
			Tap("Frame/BookButton");
			Assert.True(RunUntil(() => Frontend.CurrentState == ReaderFrontendTemplate.State.BookDisplaying, 20));
			FrameLoop.Run(1f);
			// Records whatever state the panel is in after a second, so the test checks only that
			// Menu flips it, not which way.
			bool open = Reader.Instance.ControlPanel.IsControlPanelOpen;
			Input.PressKey(KeyCode.Menu);
			FrameLoop.Run(1f);
			Assert.NotEqual(open, Reader.Instance.ControlPanel.IsControlPanelOpen);
		}
	}
}
