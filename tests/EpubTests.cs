/*
 * Runs the book parser on the sample book folder and on temporary copies that are edited to break
 * or vary one part, then checks the parsed details or the reported error. Parse and
 * ParseFirstPagesAnimation hand tasks to TBEpubManager's background methods and step frames until
 * a success or error callback sets done. The outcome is stored in the details and error fields,
 * and the animation parse needs details from an earlier Parse. The constructor prepares
 * FileStreamHelper and NMDispatcher first, since the parser's file reads are served on the main
 * thread. Zip, Write and Check build small archives and run CheckEpubValidity on a worker while
 * frames run.
 */
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using com.next.errors;
using com.next.threading;
using com.next.utils;
using com.seldelix.epub.model;
using com.seldelix.epub.model.games;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.parsing;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Parsing a book folder through TBEpubManager (errors on broken copies) and CheckEpubValidity.</summary>
	public class EpubTests : Frames
	{
		/// <summary>
		/// Set by Parse's success callback; it stays null when parsing fails.
		/// </summary>
		ExtendedBookDetails details;
		/// <summary>
		/// Set by Parse's error callback; it stays null when parsing succeeds.
		/// </summary>
		NMError error;

		public EpubTests()
		{
			// As the app's frontend does: the file reads of the parser go through it on the main thread.
			FileStreamHelper.Instance.Check();
			NMDispatcher.Instance.Initialize();
		}

		void Parse(string folder)
		{
			bool done = false;
			// Both callbacks set done, so the wait ends on either outcome, and the asserts then
			// look at whichever field was set.
			TBEpubManager.Instance.ParseBookDetailsInBackground(new TBBookDetailsParseTask(folder,
				t => { details = ((TBBookDetailsParseTask)t).BookDetails; done = true; },
				e => { error = e; done = true; }));
			Assert.True(RunUntil(() => done, 10));
		}

		/// <summary>The parsed book's first page's animation file, as the reader has it parsed.</summary>
		TBAnimationScene ParseFirstPagesAnimation()
		{
			bool done = false;
			TBAnimationScene scene = null;
			// Parses the animation of BookScenes[0], so Parse must have run first. An error only
			// ends the wait and leaves scene null.
			TBEpubManager.Instance.ParseAnimationForSceneInBackground(new TBAnimationSceneParseTask(details, details.BookScenes[0],
				t => { scene = ((TBAnimationSceneParseTask)t).ParsedAnimationScene; done = true; }, e => done = true));
			Assert.True(RunUntil(() => done, 10));
			return scene;
		}

		[Fact]
		public void TheSampleBookParsesIntoPagesTextsNarrationHintsLogicAndGames()
		{
			Parse(Book);
			Assert.Null(error);
			Assert.Equal(BookDetails.BookType.Picturebook, details.bookType);
			Assert.Equal(3, details.BookScenes.Count);
			TBPicturebookScene page1 = details.BookScenes[0];
			Assert.Equal("The Sun", page1.SceneTitle);
			Assert.Equal(new Vector2(1024, 768), page1.SceneFrame.FrameSize);
			// The image overlays are looked up under "XX" and the text overlays under "EN".
			var overlays = page1.SceneFrame.getAllFrameOverlaysByLanguage("XX");
			Assert.Equal(IMAGE_OVERLAY_TYPE.SIMPLE_IMAGE, ((TBPicturebookImageOverlay)overlays["sun"]).OverlayType);
			var text = page1.SceneFrame.getAllTextOverlays()["EN"].Values.Single();
			Assert.Contains("time", string.Join("", text.TextEntries.Select(e => e.Text)));
			var narration = details.SpeakerScenes[0].GetAllSpeakerSoundItems();
			Assert.Equal(TBSpeakerSoundItem.SoundItemType.Clip, narration[0].Type);
			// narration[0] is the page's clip, ending at 4.5; narration[1] is a text highlight
			// starting at 1.2.
			Assert.Equal(4.5f, narration[0].ClipEnd);
			Assert.Equal(TBSpeakerSoundItem.SoundItemType.TextHighlight, narration[1].Type);
			Assert.Equal(1.2f, narration[1].ClipBegin, 3);
			Assert.True(details.hintConfig.HintsEnabled);
			Assert.True(details.userDefinedActionObjects.ContainsKey("ball"));
			Assert.NotNull(details.BookReaderConfig.getGameConfig<TBMemoryGameMetaData>());
			Assert.NotNull(details.BookReaderConfig.getGameConfig<TBPuzzleGameMetaData>());
			Assert.EndsWith("images/outline.png", details.BookReaderConfig.getGameConfig<TBDoodleGameMetaData>().pathToDoodleImage);
		}

		[Fact]
		public void ABookWithoutItsOpfFailsWithTheContentOpfStage()
		{
			string book = CopyOfBook("book");
			// Without content.opf the parse fails with an exception-message error that names the
			// file.
			File.Delete(Path.Combine(book, "OEBPS", "content.opf"));
			Parse(book);
			Assert.Null(details);
			Assert.Equal(ERR_TYPE.EXCEPTION_MESSAGE, error.ErrorType);
			Assert.Contains("content.opf", error.ErrMessage);
		}

		[Fact]
		public void APicturebookWithoutItsLogicFileFails()
		{
			string book = CopyOfBook("book");
			File.Delete(Path.Combine(book, "OEBPS", "anim", "logic.lxml"));
			Parse(book);
			Assert.Null(details);
			Assert.Contains("logic.xml", error.ErrMessage);
		}

		[Fact]
		public void ABadNcxFailsWithTheTocStage()
		{
			string book = CopyOfBook("book");
			// The NCX is well-formed but holds only a head; the error must name toc.ncx.
			File.WriteAllText(Path.Combine(book, "OEBPS", "toc.ncx"), "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\"><head><meta content=\"no name\"/></head></ncx>");
			Parse(book);
			Assert.Null(details);
			Assert.Contains("toc.ncx", error.ErrMessage);
		}

		[Fact]
		public void APagesAnimationParsesWithFrameValuesCarriedOver()
		{
			Parse(Book);
			TBAnimationScene scene = ParseFirstPagesAnimation();
			TBAnimation spin = scene.Animations["sun_spin"];
			Assert.Equal(TBEventType.TOUCH, spin.EventType);
			Assert.Equal("sun", spin.OnObjectID);
			Assert.Equal(0.1f, spin.TimePerFrame, 3);
			var frames = spin.AnimationObjects["sun"].AnimationFrames;
			Assert.Equal(4, frames.Count);
			// Frame values are decimals, so the expected values use m literals.
			Assert.Equal(819m, frames[1].PositionX);
			Assert.Equal(180m, frames[1].Rotation);
			Assert.Equal(2m, frames[2].ScaleX);
			Assert.Equal(360m, frames[3].Rotation);
			Assert.Equal(1m, frames[3].ScaleY);
		}

		[Fact]
		public void TheSampleBookReadsItsDottedNumbersAlikeUnderACommaDecimalCulture()
		{
			CultureInfo culture = CultureInfo.CurrentCulture, threadsCulture = CultureInfo.DefaultThreadCurrentCulture;
			// Both the current and the default thread culture are set, because the parse runs on
			// other threads. de-DE writes decimals with a comma, yet the book's dotted numbers
			// must still read the same.
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
			try {
				Parse(Book);
				Assert.Equal(new Vector2(10, 75), details.BookScenes[0].SceneFrame.getAllTextOverlays()["EN"].Values.Single().OverlayPosition);
				Assert.Equal(4.5f, details.SpeakerScenes[0].GetAllSpeakerSoundItems()[0].ClipEnd);
				TBAnimationScene scene = ParseFirstPagesAnimation();
				Assert.Equal(0.05f, scene.FrameRate, 3);
				Assert.Equal(0.1f, scene.Animations["sun_spin"].TimePerFrame, 3);
				Assert.Equal(0.5m, scene.Animations["sun_spin"].AnimationObjects["sun"].AnchorX);
			} finally {
				// Both are restored in finally so no other test runs under de-DE.
				CultureInfo.CurrentCulture = culture;
				CultureInfo.DefaultThreadCurrentCulture = threadsCulture;
			}
		}

		[Fact]
		public void AFramesFlagsShowTheNavigationControlsTheyNameAndNoFlagsShowsBoth()
		{
			string book = CopyOfBook("book");
			foreach (var page in new[] { ("page1", "3"), ("page2", "1") }) {
				string xhtml = Path.Combine(book, "OEBPS", page.Item1 + ".xhtml");
				// A flags attribute is inserted into the page's div: page1 gets 3, page2 gets 1,
				// and page3 keeps none.
				File.WriteAllText(xhtml, File.ReadAllText(xhtml).Replace("<div id=\"" + page.Item1 + "\" ", "<div id=\"" + page.Item1 + "\" flags=\"" + page.Item2 + "\" "));
			}
			Parse(book);
			var frames = details.BookScenes.Select(s => s.SceneFrame).ToList();
			// Flags 3 show both controls, flags 1 hide the left one and keep the right, and no
			// flags show both.
			Assert.True(frames[0].IsLeftNavigationControlVisible && frames[0].IsRightNavigationControlVisible);
			Assert.True(!frames[1].IsLeftNavigationControlVisible && frames[1].IsRightNavigationControlVisible);
			Assert.True(frames[2].IsLeftNavigationControlVisible && frames[2].IsRightNavigationControlVisible);
		}

		[Fact]
		public void NarrationInNestedSeqElementsWithPartialClockTimesIsRead()
		{
			string book = CopyOfBook("book");
			string smil = Path.Combine(book, "OEBPS", "page1.smil");
			// body > seq > (the English pars, seq > (the other pars)); the first word starts at "00:01.200"
			File.WriteAllText(smil, File.ReadAllText(smil).Replace("<body>", "<body><seq>").Replace("</body>", "</seq></seq></body>")
				.Replace("<par><text src=\"page1.xhtml#p1_DE\"", "<seq><par><text src=\"page1.xhtml#p1_DE\"")
				.Replace("clipBegin=\"0:00:01.200\"", "clipBegin=\"00:01.200\""));
			Parse(book);
			var narration = details.SpeakerScenes[0].GetAllSpeakerSoundItems();
			// Even in the nested seq form all nine items are read, and the shortened clock value
			// 00:01.200 gives 1.2.
			Assert.Equal(9, narration.Count);
			Assert.Equal(1.2f, narration[1].ClipBegin, 3);
		}

		[Fact]
		public void ABookLeavingOutHintAnimationActionsAndTextMetricsParses()
		{
			string book = CopyOfBook("book");
			string logic = Path.Combine(book, "OEBPS", "anim", "logic.lxml");
			// Removes the hint_animation attribute, the ball's action and the moon_glow action;
			// the font metrics of page1's text are removed below.
			File.WriteAllText(logic, File.ReadAllText(logic).Replace("hint_animation=\"default\" ", "")
				.Replace("<action sound=\"snd_ball\" become_free=\"true\" elasticity=\"1\" friction=\"1\" gravity=\"10\"/>", "")
				.Replace("<action animation=\"moon_glow\"/>", ""));
			string page = Path.Combine(book, "OEBPS", "page1.xhtml");
			File.WriteAllText(page, File.ReadAllText(page).Replace("font-size: 24px; line-height: 30px; ", ""));
			Parse(book);
			Assert.Null(error);
			// The parse still succeeds: hints are off, the ball's first event has no actions, and
			// the text gets size 20 and line height 33.7.
			Assert.False(details.hintConfig.HintsEnabled);
			Assert.Empty(details.userDefinedActionObjects["ball"].Events[0].Actions);
			TBTextEntry entry = details.BookScenes[0].SceneFrame.getAllTextOverlays()["EN"].Values.Single().TextEntries[0];
			Assert.Equal(20, entry.TextSize);
			Assert.Equal(33.7f, entry.LineHeight);
		}

		/// <summary>
		/// Builds a minimal archive: a stored mimetype entry holding the given type and a
		/// content.opf. When mimetypeFirst is false, container.xml is written before mimetype.
		/// </summary>
		string Zip(string name, bool mimetypeFirst, string mimetype = "application/epub+zip")
		{
			string path = Path.Combine(Temp, name);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
				if (!mimetypeFirst) Write(zip, "META-INF/container.xml", "<container/>", CompressionLevel.Optimal);
				Write(zip, "mimetype", mimetype, CompressionLevel.NoCompression);
				Write(zip, "OEBPS/content.opf", "<package/>", CompressionLevel.Optimal);
			}
			return path;
		}

		static void Write(ZipArchive zip, string entry, string text, CompressionLevel level)
		{
			using (Stream s = zip.CreateEntry(entry, level).Open()) {
				byte[] b = Encoding.ASCII.GetBytes(text);
				s.Write(b, 0, b.Length);
			}
		}

		/// <summary>The check reads through FileReadStream, which waits for the main thread: run it on a worker, as the parser does.</summary>
		NMError Check(string path)
		{
			NMError result = null;
			bool done = false;
			new System.Threading.Thread(() => { result = TBEpubManager.Instance.CheckEpubValidity(path); done = true; }).Start();
			Assert.True(RunUntil(() => done, 10));
			return result;
		}

		[Fact]
		public void CheckEpubValidityAcceptsAGoodEpubAndNamesEachFault()
		{
			Assert.Null(Check(Zip("good.epub", true)));
			// The faults are an upper-case .EPUB extension, a mimetype entry that is not first, a
			// wrong media type, a two-byte file too short for a header, and 100 bytes that are no
			// zip.
			Assert.Equal(ERR_TYPE.EPUB_CHECK_FAILED_WRONG_FILE_EXTENSION, Check(Zip("good.EPUB", true)).ErrorType);
			Assert.Equal(ERR_TYPE.EPUB_CHECK_FAILED_MIMETYPE_ENTRY_MISSING, Check(Zip("late.epub", false)).ErrorType);
			Assert.Equal(ERR_TYPE.EPUB_CHECK_FAILED_MIMETYPE_WRONG_TYPE, Check(Zip("type.epub", true, "application/zip+epub")).ErrorType);
			string shortFile = Path.Combine(Temp, "short.epub");
			File.WriteAllText(shortFile, "PK");
			Assert.Equal(ERR_TYPE.EPUB_CHECK_FAILED_CAN_NOT_READ_HEADER, Check(shortFile).ErrorType);
			string notZip = Path.Combine(Temp, "text.epub");
			File.WriteAllText(notZip, new string('x', 100));
			Assert.Equal(ERR_TYPE.EPUB_CHECK_FAILED_CORRUPTED_ZIP_HEADER, Check(notZip).ErrorType);
		}

		[Fact]
		public void AReadThatOutlastsItsWaitLeavesLaterReadsWorking()
		{
			string good = Zip("good.epub", true);
			// The first check runs while no frames are stepped, so its read is never served; Join
			// allows up to 10000 ms for the thread to give up.
			System.Threading.Thread first = new System.Threading.Thread(() => TBEpubManager.Instance.CheckEpubValidity(good));
			first.Start();
			// No frame runs meanwhile, so the first read gives up waiting before it is served.
			Assert.True(first.Join(10000));
			// A later check, with frames running, must still pass.
			Assert.Null(Check(good));
		}
	}
}
