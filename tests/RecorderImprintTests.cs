/*
 * Tests cover the imprint page, the audio recorder and the screenshot navigation panel of the
 * reader on the player's scene, using a sample book loaded with a chosen imprint text. They act
 * mainly by tapping scene objects found by name, and they wait for page loads through the reader's
 * PageLoaded event, which Open records in the loaded list. Several recorder tests use the
 * TBAudioRecorder singleton on its own, configured by Recorder. Others go through the recorder
 * window over the first page, whose recording file is shared across tests and is deleted first to
 * keep them independent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.audiorecorder;
using com.seldelix.reader.presentation.imprint;
using com.seldelix.reader.utils;
using com.seldelix.reader.webview;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The audio recorder, the imprint page and the screenshot navigation on the player's scene.</summary>
	public class RecorderImprintTests : Frames
	{
		Reader reader;
		readonly List<string> loaded = new List<string>();

		/// <summary>
		/// The default imprint text holds an escaped ampersand. The imprint test expects the same
		/// escaped form back from the web view's HTML.
		/// </summary>
		Reader Open(string imprint = "<p>Printed by Sample &amp; Sons</p>")
		{
			reader = LoadBook(Book, imprint);
			// Each load is recorded as "page n" until Show clears the list.
			reader.PageLoaded += n => loaded.Add("page " + n);
			return reader;
		}

		void Show(int page)
		{
			loaded.Clear();
			reader.DisplayPage(page, false);
			Assert.True(RunUntil(() => loaded.Contains("page " + page), 20));
		}

		/// <summary>The first active object of that name, or the newest (a popup's button over the recorder window's).</summary>
		static GameObject Find(string name, bool newest = false)
		{
			IEnumerable<GameObject> found = UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy);
			// The filter keeps only objects active in the hierarchy, so hidden or closed windows
			// never match.
			return newest ? found.LastOrDefault() : found.FirstOrDefault();
		}

		/// <summary>Turns to the imprint page and, once its controller is ready, answers the HTML of each of its web view pages.</summary>
		List<string> ShowImprintPages()
		{
			// The imprint follows the last page, so its index equals NumberOfPages.
			Show(reader.NumberOfPages);
			Assert.True(reader.IsImprintPage);
			var controller = (TBImprintViewControllerPowerUI)UnityEngine.Object.FindObjectOfType(typeof(TBImprintViewControllerPowerUI));
			Assert.True(RunUntil(() => controller.IsControllerReady));
			var webView = (PowerUIWebView)UnityEngine.Object.FindObjectOfType(typeof(PowerUIWebView));
			// The web view keeps its pages in a private field, which is read by reflection. The
			// field's name must match the web view's code, or GetValue fails.
			var pages = (List<PowerUI.WorldUI>)typeof(PowerUIWebView).GetField("nativeWebViews", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(webView);
			return pages.Select(p => p.document.body.innerHTML).ToList();
		}

		[Fact]
		public void ImprintPageShowsTheTextAndItsButtonsOpenTheirPages()
		{
			Open();
			// Sharing options are switched on before the imprint is shown, since the store and
			// share buttons are looked up on that page.
			ReaderAPI.Instance.Configuration.ImprintSharingOptionsEnabled = true;
			Assert.Contains("Printed by Sample &amp; Sons", string.Concat(ShowImprintPages()));

			UICamera.Tap(Find("StoreButton"));
			UICamera.Tap(Find("FacebookButton"));
			FrameLoop.Step();
			// The opened addresses are checked in the captured output, which logs each OpenURL
			// call.
			Assert.Contains("OpenURL: http://www.bookstore.example/", Output.ToString());
			Assert.Contains("OpenURL: http://www.facebook.com/", Output.ToString());
		}

		[Fact]
		public void AnImprintOverAWebPagesLengthIsSplitBeforeItsLastWord()
		{
			// The text is 49990 'a's, a space and 20 'b's. The split lands at the space, so the
			// second page holds the whole 'b' word and no run of 'a's.
			Open(new string('a', 49990) + " " + new string('b', 20));
			List<string> pages = ShowImprintPages();
			Assert.Equal(2, pages.Count);
			Assert.DoesNotContain("aaaa", pages[1]);
			Assert.Contains(new string('b', 20), pages[1]);
		}

		/// <summary>A recorder on its own, recording into a folder of the test.</summary>
		TBAudioRecorder Recorder(float maxSeconds)
		{
			string dir = Path.Combine(Temp, "recordedAudioFiles", "book");
			Directory.CreateDirectory(dir);
			// Instance is a single recorder shared by all tests, so each test configures it anew.
			TBAudioRecorder recorder = TBAudioRecorder.Instance;
			recorder.ConfigureRecordedAudioDirectory(dir);
			recorder.ConfigureCurrentSceneNumber(0);
			recorder.ConfigureMaxRecordTimeInSeconds(maxSeconds);
			return recorder;
		}

		/// <summary>Where the recorder keeps the sample book's first page's recording.</summary>
		static string FirstPagesRecording { get { return Path.Combine(TBConst.RECORDED_AUDIO_PATH, "ePub", "0.m4a"); } }

		/// <summary>The recorder window over the first page; answers where that page's recording goes.</summary>
		string OpenRecorderOnFirstPage()
		{
			// The recordings' folder is fixed at its first use in the process, so an earlier test's recording may be there.
			if (File.Exists(FirstPagesRecording)) {
				File.Delete(FirstPagesRecording);
			}
			Open();
			Show(0);
			reader.OpenAudioRecorder();
			// One extra frame after the record button appears gives the window time to be ready
			// for taps.
			Assert.True(RunUntil(() => Find("RecordStopButton") != null));
			FrameLoop.Step();
			return FirstPagesRecording;
		}

		[Fact]
		public void RecorderWindowRecordsPlaysDeletesAndClosesThroughItsButtons()
		{
			string file = OpenRecorderOnFirstPage();

			UICamera.Tap(Find("RecordStopButton"));
			FrameLoop.Run(1f);
			Assert.True(TBAudioRecorder.Instance.IsAudioRecorderRecording());
			// The speaker is switched off while a recording runs.
			Assert.False(com.seldelix.reader.presentation.speaker.TBSpeaker.Instance.SpeakerEnabled);
			UICamera.Tap(Find("RecordStopButton"));
			Assert.True(RunUntil(() => TBAudioRecorder.Instance.IsAudioRecorderStopped() && File.Exists(file)));

			UICamera.Tap(Find("PlayStopButton"));
			Assert.True(TBAudioRecorder.Instance.IsAudioRecorderPlaying());
			Assert.True(RunUntil(() => TBAudioRecorder.Instance.IsAudioRecorderStopped()));

			UICamera.Tap(Find("DeleteButton"));
			FrameLoop.Step();
			// Delete only opens a confirmation popup, so the file stays until Confirm is tapped.
			Assert.True(File.Exists(file));
			// The popup's confirm button is found with newest set, so it is taken over any confirm
			// button of the recorder window.
			UICamera.Tap(Find("ConfirmContainer", true));
			FrameLoop.Step();
			Assert.False(File.Exists(file));

			// With the popup gone, the remaining reject button belongs to the recorder window and
			// closes it.
			UICamera.Tap(Find("RejectContainer"));
			Assert.True(RunUntil(() => Find("RecordStopButton") == null));
		}

		[Fact]
		public void AfterARestartTheFirstPageOffersItsKeptRecording()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FirstPagesRecording));
			// An audio file copied into the recording's path stands in for a recording kept from
			// an earlier run.
			File.Copy(Path.Combine(Book, "OEBPS", "audio", "sun.mp3"), FirstPagesRecording, true);
			// A fresh scene build plays the path of an app restart. The book must reach BookReady
			// before its button is tapped.
			Player.Scene.Build();
			Assert.True(RunUntil(() => ReaderFrontendTemplate.Instance.CurrentState == ReaderFrontendTemplate.State.BookReady, 30));
			UICamera.Tap(Player.Program.Find("Frame/BookButton"));
			Assert.True(RunUntil(() => ReaderFrontendTemplate.Instance.CurrentState == ReaderFrontendTemplate.State.BookDisplaying, 20));
			FrameLoop.Run(0.5f);
			UICamera.Tap(Find("AudioRecorderPlay"));
			Assert.True(TBAudioRecorder.Instance.IsAudioRecorderPlaying());
			// The file is removed so later tests start without a kept recording.
			File.Delete(FirstPagesRecording);
		}

		[Fact]
		public void RecordingOverAnExistingRecordingAsksFirst()
		{
			string file = OpenRecorderOnFirstPage();
			UICamera.Tap(Find("RecordStopButton"));
			FrameLoop.Run(0.5f);
			UICamera.Tap(Find("RecordStopButton"));
			Assert.True(RunUntil(() => File.Exists(file)));
			DateTime first = File.GetLastWriteTimeUtc(file);

			// With a recording already on this page, the record button asks first and does not
			// start recording.
			UICamera.Tap(Find("RecordStopButton"));
			FrameLoop.Step();
			Assert.False(TBAudioRecorder.Instance.IsAudioRecorderRecording());
			UICamera.Tap(Find("RejectContainer", true));
			FrameLoop.Run(0.5f);
			Assert.False(TBAudioRecorder.Instance.IsAudioRecorderRecording());
			// Rejecting keeps the old file: its write time is unchanged and the window stays open.
			Assert.Equal(first, File.GetLastWriteTimeUtc(file));
			Assert.NotNull(Find("RecordStopButton"));

			UICamera.Tap(Find("RecordStopButton"));
			FrameLoop.Step();
			UICamera.Tap(Find("ConfirmContainer", true));
			FrameLoop.Step();
			// Only after the confirm does recording start over the old file.
			Assert.True(TBAudioRecorder.Instance.IsAudioRecorderRecording());
		}

		[Fact]
		public void ARecordingIsCutAtTheBooksBudgetLeftWhereAPagesOwnClipCountsAsFree()
		{
			TBAudioRecorder recorder = Recorder(2f);
			float start = Time.time;
			Assert.True(recorder.RecordAudio());
			// With a 2 second budget the recorder stops itself at about 2 seconds, which uses
			// about 100% of the budget.
			Assert.True(RunUntil(() => recorder.IsAudioRecorderStopped()));
			Assert.InRange(Time.time - start, 1.9f, 2.2f);
			Assert.InRange(recorder.UsedRecordingTimeInPercent(), 0.95f, 1.05f);
			// On scene 0 the available time is still about 2 seconds, because that page's own clip
			// counts as free and may be recorded over.
			Assert.InRange(recorder.AvailableRecordingTimeInSeconds(), 1.9f, 2.1f);

			recorder.ConfigureCurrentSceneNumber(1);
			// On scene 1 scene 0's clip is not free, so nothing is left. A new recording stops at
			// once and the used share stays about 100%.
			Assert.InRange(recorder.AvailableRecordingTimeInSeconds(), -0.1f, 0.1f);
			start = Time.time;
			recorder.RecordAudio();
			Assert.True(RunUntil(() => !recorder.IsAudioRecorderRecording()));
			Assert.InRange(Time.time - start, 0f, 0.1f);
			Assert.InRange(recorder.UsedRecordingTimeInPercent(), 0.95f, 1.05f);
		}

		[Fact]
		public void NoRecordingWhilePlaying()
		{
			TBAudioRecorder recorder = Recorder(60f);
			recorder.RecordAudio();
			FrameLoop.Run(0.5f);
			recorder.StopRecordingAudio();
			Assert.True(RunUntil(() => recorder.HasRecordedAudio()));
			Assert.True(recorder.PlayRecordedAudio());
			// RecordAudio refuses to start during playback and returns false, and playback goes
			// on.
			Assert.False(recorder.RecordAudio());
			Assert.True(recorder.IsAudioRecorderPlaying());
		}

		[Fact]
		public void NavigationPanelListsThePagesAndOpensTheOneTapped()
		{
			Open();
			Show(0);
			// The panel object is activated here and given a frame, so its buttons can be tapped.
			reader.ControlPanel.gameObject.SetActive(true);
			FrameLoop.Step();
			UICamera.Tap(reader.ControlPanel.ButtonOpenControlPanel.gameObject);
			FrameLoop.Run(1f);
			UICamera.Tap(reader.ControlPanel.ButtonScreenshotNav.gameObject);
			FrameLoop.Run(1f);
			Assert.NotNull(Find("NavigationItem2"));
			Assert.NotNull(Find("NavigationItem3"));
			// Each navigation item carries a screenshot texture of its page.
			Assert.NotNull(Find("NavigationItem1").GetComponent<com.seldelix.reader.presentation.navigation.NavigationItem>().Screenshot.mainTexture);
			loaded.Clear();
			UICamera.Tap(Find("NavigationItem2"));
			Assert.True(RunUntil(() => loaded.Contains("page 2"), 20));
			// The length of the output is taken before LogToc so that only the lines LogToc adds
			// are compared.
			int printed = Output.ToString().Length;
			reader.LogToc();
			// the ToC's entries, by their pages' files
			Assert.Equal(new[] { "Warning: page1.xhtml", "Warning: page2.xhtml", "Warning: page3.xhtml" },
				Output.ToString().Substring(printed).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
