/*
 * Tests drive a loaded sample book on the player's scene through ReaderAPI, the Reader object and
 * its control panel, and check the outcome through page events, flags and scene objects. Open
 * loads the book and subscribes to the navigation's loaded and unloaded events, so each test must
 * call Open before Show or any event check. The shared events list records those events as "loaded
 * n" and "unloaded n", and some tests also add transition events to it. Tests clear the list
 * before each step and wait on a single entry, so an earlier page change cannot satisfy the wait.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.next.errors;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.controlpanel;
using com.seldelix.reader.presentation.popup;
using com.seldelix.reader.presentation.textblade;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The reader through ReaderAPI on the player's scene.</summary>
	public class ReaderTests : Frames
	{
		/// <summary>
		/// Set by Open; every test calls Open before it touches this field.
		/// </summary>
		Reader reader;
		TBControlPanel panel;
		readonly List<string> events = new List<string>();

		Reader Open()
		{
			reader = LoadBook(Book, "Imprint text");
			// These handlers go onto ReaderAPI.Instance, so every later page change in the test
			// lands in events until the list is cleared.
			ReaderAPI.Instance.Navigation.PageLoaded += n => events.Add("loaded " + n);
			ReaderAPI.Instance.Navigation.PageUnloaded += n => events.Add("unloaded " + n);
			panel = reader.ControlPanel;
			return reader;
		}

		void Show(int page)
		{
			// Clearing first matters when the page is already shown: a stale "loaded n" from an
			// earlier call would otherwise end the wait at once.
			events.Clear();
			ReaderAPI.Instance.Navigation.DisplayPage(page, true);
			Assert.True(RunUntil(() => events.Contains("loaded " + page), 20));
		}

		void Tap(Component button, float seconds = 1f)
		{
			// A non-zero run lets the tap's effect play out. Callers pass 0 when they assert a
			// state that must change at once.
			UICamera.Tap(button.gameObject);
			FrameLoop.Run(seconds);
		}

		[Fact]
		public void LoadBookFinishesOnTheSampleBookAndFailsOnABadFolder()
		{
			Open();
			Assert.Equal(3, ReaderAPI.Instance.Navigation.NumberOfPages);
			NMError error = null;
			ReaderAPI.Instance.Bookloading.ErrorLoadingBook += e => error = e;
			// A folder that does not exist is reported through ErrorLoadingBook, which may only
			// fire after some frames, hence the wait.
			ReaderAPI.Instance.Bookloading.LoadBook(Path.Combine(Temp, "no-book"), "");
			Assert.True(RunUntil(() => error != null, 20));
		}

		[Fact]
		public void PagesFlipForwardBackAndToTheImprint()
		{
			Open();
			Show(0);
			ReaderAPI.Instance.Navigation.PageTransitionWillStart += () => events.Add("will start");
			ReaderAPI.Instance.Navigation.PageTransitionDidStart += () => events.Add("did start");
			ReaderAPI.Instance.Navigation.PageTransitionDidFinish += () => events.Add("did finish");
			events.Clear();
			Assert.True(reader.DisplayNextPage(true));
			Assert.True(RunUntil(() => events.Contains("did finish"), 20));
			// This is the order a flip from page 0 to 1 must keep. The old page unloads between
			// WillStart and DidStart, and the new page reports loaded only after DidFinish.
			Assert.Equal(new[] { "will start", "unloaded 0", "did start", "did finish", "loaded 1" }, events);
			Assert.Equal(1, ReaderAPI.Instance.Navigation.DisplayedPage);
			// Once the flip has finished, the new page's layout sits back at x 0.
			Assert.Equal(0f, reader.PicturebookReader.currentLayoutParent.transform.localPosition.x);
			events.Clear();
			Assert.True(reader.DisplayPreviousPage(true));
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
			// With three pages (0 to 2), index 3 is the imprint page, which has no next page.
			Show(3);
			Assert.True(ReaderAPI.Instance.Navigation.IsImprintPage);
			Assert.False(ReaderAPI.Instance.Navigation.HasNextPage);
		}

		[Fact]
		public void TextbladePageShowsItsTextInTheBlade()
		{
			Open();
			Show(2);
			TextbladeController blade = UnityEngine.Object.FindObjectOfType<TextbladeController>();
			// Page 2 of the sample book is the one that shows a blade; its labels hold the page
			// text.
			Assert.True(blade != null && blade.gameObject.activeInHierarchy);
			Assert.Contains("moon", string.Concat(blade.GetComponentsInChildren<UILabel>().Select(l => l.text)));
			// The blade starts closed and opens only after its toggle button is tapped.
			Assert.False(reader.PicturebookReader.IsTextbladeOpen());
			UICamera.Tap(blade.ToggleButton.gameObject);
			FrameLoop.Run(1f);
			Assert.True(reader.PicturebookReader.IsTextbladeOpen());
			Show(0);
			// Turning to a page without a blade must leave no blade active in the scene.
			Assert.False(UnityEngine.Object.FindObjectsOfType<TextbladeController>().Any(t => t.gameObject.activeInHierarchy));
		}

		[Fact]
		public void BadPageNumberShowsTheFirstPageAndPagesAreIgnoredDuringAFlip()
		{
			Open();
			Show(0);
			events.Clear();
			// An animated DisplayPage starts a flip, and user interaction stays off until the new
			// page has loaded.
			reader.DisplayPage(1, true);
			Assert.False(reader.IsUserInteractionEnabled);
			// A request made during the flip returns false and is dropped, so page 2 must never
			// load.
			Assert.False(reader.DisplayNextPage(true));
			Assert.True(RunUntil(() => events.Contains("loaded 1"), 20));
			Assert.DoesNotContain("loaded 2", events);
			Assert.True(reader.IsUserInteractionEnabled);
			Show(1);
			events.Clear();
			// An index past the end (42) and a negative one (-1) both fall back to page 0.
			reader.DisplayPage(42, false);
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
			events.Clear();
			reader.DisplayPage(-1, false);
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
		}

		[Fact]
		public void LanguageButtonsAndTheAPIChangeThePageText()
		{
			Open();
			Show(0);
			string first = ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage;
			// The sample book must offer at least two languages, or First throws.
			string other = ReaderAPI.Instance.BookFeatures.LanguagesAvailableInBook.First(l => l != first);
			bool changing = false;
			ReaderAPI.Instance.BookFeatures.ReaderWillChangeLanguage += () => changing = true;
			Tap(panel.ButtonOpenControlPanel);
			Tap(panel.ButtonChangeLanguage);
			// The language buttons are told apart only by their normal sprite, so SpriteOf must
			// give the same name the panel uses.
			UIButton button = reader.GetComponentsInChildren<UIButton>().First(b => b.normalSprite == SpriteOf(other));
			events.Clear();
			// No extra run here, because RunUntil on the next line does the waiting.
			Tap(button, 0);
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
			Assert.True(changing);
			Assert.Equal(other, ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage);
			string text = PageText();
			events.Clear();
			// The code is passed in lower case, so the change must succeed whatever the letter
			// case of the code.
			ReaderAPI.Instance.BookFeatures.ChangeLanguageToLanguageWithCode(first.ToLower());
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
			Assert.Equal(first, ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage);
			// The page text read in the other language must differ from the text after switching
			// back.
			Assert.NotEqual(text, PageText());
		}

		static string SpriteOf(string code)
		{
			// Any code other than "DE" or "EN" maps to the Chinese sprite.
			return code == "DE" ? "Reader_UI_German" : code == "EN" ? "Reader_UI_English" : "Reader_UI_Chinese";
		}

		string PageText()
		{
			return string.Concat(reader.PicturebookReader.currentLayoutParent.GetComponentsInChildren<UILabel>().Select(l => l.text));
		}

		[Fact]
		public void LanguageTheBookLacksIsRefused()
		{
			Open();
			Show(0);
			string before = reader.CurrentlyActiveLanguage;
			events.Clear();
			// The book has no "fi" text, so the call must leave the language as it was and raise
			// no page load.
			reader.ChangeLanguageToLanguageWithCode("fi");
			FrameLoop.Run(1f);
			Assert.Equal(before, reader.CurrentlyActiveLanguage);
			Assert.Empty(events);
		}

		[Fact]
		public void ControlPanelButtonsAndConfigurationSwitchesReachTheReader()
		{
			Open();
			Show(0);
			ConfigurationAPI config = ReaderAPI.Instance.Configuration;
			// These switches take effect the next time the panel opens: games and speaker buttons
			// are hidden while sound stays visible.
			config.GamesEnabled = false;
			config.SpeakerEnabled = false;
			config.DisplayHintsUI = true;
			Tap(panel.ButtonOpenControlPanel);
			Assert.True(ReaderAPI.Instance.Navigation.IsControlPanelOpen);
			Assert.False(panel.ButtonGames.gameObject.activeSelf);
			Assert.False(panel.ButtonToggleSpeaker.gameObject.activeSelf);
			Assert.True(panel.ButtonToggleSound.gameObject.activeSelf);
			bool sounds = reader.AreBackgroundSoundsActive;
			// Each toggle is asserted right after its tap with a zero run, so the flag must flip
			// during the tap itself.
			Tap(panel.ButtonToggleSound, 0);
			Assert.NotEqual(sounds, reader.AreBackgroundSoundsActive);
			bool hints = reader.AreHintsActive;
			Tap(panel.ButtonToggleHints, 0);
			Assert.NotEqual(hints, reader.AreHintsActive);
			bool highlighting = reader.IsTextHighlightingActive;
			Tap(panel.ButtonToggleTextHighlighting, 0);
			Assert.NotEqual(highlighting, reader.IsTextHighlightingActive);
			// A tap on the area outside the buttons closes the panel.
			UICamera.Tap(panel.InactiveArea);
			FrameLoop.Run(1f);
			Assert.False(ReaderAPI.Instance.Navigation.IsControlPanelOpen);
			// A reset brings the games button back, and BackgroundSoundsEnabled false then hides
			// the sound toggle.
			config.ResetConfigurationToBookDefaults();
			config.BackgroundSoundsEnabled = false;
			Tap(panel.ButtonOpenControlPanel);
			Assert.True(panel.ButtonGames.gameObject.activeSelf);
			Assert.False(panel.ButtonToggleSound.gameObject.activeSelf);
			Assert.True(panel.ButtonToggleHints.gameObject.activeSelf);
			events.Clear();
			Tap(panel.ButtonNextPage, 0);
			Assert.True(RunUntil(() => events.Contains("loaded 1"), 20));
			events.Clear();
			Tap(panel.ButtonPrevPage, 0);
			Assert.True(RunUntil(() => events.Contains("loaded 0"), 20));
		}

		[Fact]
		public void PopupsQueueAndReportConfirmAndReject()
		{
			Open();
			List<string> said = new List<string>();
			PopupViewModel first = PopupViewModelFactory.CreatePopupViewModelOKAndCancel(new LocaData(ReaderLoca.POPUP_YES), new LocaData(ReaderLoca.POPUP_NO), () => said.Add("ok1"), () => said.Add("no1"));
			PopupViewModel second = PopupViewModelFactory.CreatePopupViewModelOKAndCancel(null, new LocaData(ReaderLoca.POPUP_NO), () => said.Add("ok2"), () => said.Add("no2"));
			// Both popups are queued at once. Only the first gets a view, and the second waits for
			// it to close.
			PopupHandle h1 = TBPopupManager.Instance.QueuePopup(first, reader.gameObject);
			PopupHandle h2 = TBPopupManager.Instance.QueuePopup(second, reader.gameObject);
			FrameLoop.Run(0.5f);
			Assert.NotNull(h1.View);
			Assert.Null(h2.View);
			// Confirming the first popup closes it and lets the queued second popup show.
			UICamera.Tap(h1.View.ConfirmContainer);
			Assert.True(RunUntil(() => h2.View != null));
			UICamera.Tap(h2.View.RejectContainer);
			FrameLoop.Run(0.5f);
			// Only the confirm callback of the first and the reject callback of the second may
			// run.
			Assert.Equal(new[] { "ok1", "no2" }, said);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<TBMultiPopupViewController>());
		}

		[Fact]
		public void TurnsRelayThePageAndHomeTurnsBackToTheAppOrientation()
		{
			// The app starts held upright; each turn of the device lays the page out again for the screen.
			Screen.Turn(ScreenOrientation.Portrait);
			try {
				Open();
				Show(0);
				// In portrait the page layout is scaled down to 0.5625 of its landscape scale of
				// 1.
				Assert.Equal(0.5625f, reader.PicturebookReader.currentLayoutParent.transform.localScale.x, 3);
				// Black bars fill the screen above and below the page, also on the page that a page turn brings in.
				bool bars = false;
				// The check runs when the transition starts, so it sees the bars on the incoming
				// page as well as the current one.
				reader.PageTransitionWillStart += () => bars = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == "WindowBox").All(t => t.Find("Top").gameObject.activeSelf);
				Show(1);
				Assert.True(bars);
				Screen.Turn(ScreenOrientation.LandscapeLeft);
				Show(0);
				Assert.Equal(1f, reader.PicturebookReader.currentLayoutParent.transform.localScale.x, 3);
				Screen.Turn(ScreenOrientation.Portrait);
				Show(0);
				Assert.True(reader.OrientationChangeHandler.IsOrientationPortrait());
				Assert.Equal(0.5625f, reader.PicturebookReader.currentLayoutParent.transform.localScale.x, 3);
				Screen.Turn(ScreenOrientation.LandscapeLeft);
				// One frame lets the turn to landscape take effect before the panel is opened.
				FrameLoop.Step();
				bool closing = false;
				ReaderAPI.Instance.ReaderWillClose += () => closing = true;
				Tap(panel.ButtonOpenControlPanel);
				UICamera.Tap(panel.ButtonReaderHome.gameObject);
				// ReaderWillClose is not raised during the home tap itself but only on a later
				// frame.
				Assert.False(closing);
				Assert.True(RunUntil(() => closing));
				Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
				Assert.Equal(1024, reader.ReaderRoot.manualHeight);
				reader.DestroyReader();
				FrameLoop.Run(0.5f);
				// After DestroyReader, Unity's overloaded equality reports the destroyed reader
				// and panel as null.
				Assert.True(reader == null);
				Assert.True(panel == null);
			} finally {
				// The finally block puts the screen back into landscape with auto-rotation so
				// later tests start from the same state.
				Screen.Turn(ScreenOrientation.LandscapeLeft);
				Screen.orientation = ScreenOrientation.AutoRotation;
			}
		}
	}
}
