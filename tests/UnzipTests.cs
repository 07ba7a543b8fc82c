/*
 * Tests build small zip archives with an .epub name in the shared Temp folder and hand each one to
 * NMUnzipManager.UnzipFileInBackground as an NMUnzipTask. They then wait through RunUntil until
 * the success callback has stored its task. The success and error callbacks either record what
 * arrived or fail the test, so each test checks which callback fired and what ended up on disk.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using com.next.errors;
using com.next.fileoperations.zip;
using com.next.threading;
using Xunit;

namespace Tests
{
	/// <summary>NMUnzipManager unpacks .epub files on its worker thread.</summary>
	public class UnzipTests : Frames
	{
		string MakeEpub(string name, params string[] entries)
		{
			string path = Path.Combine(Temp, name);
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
				foreach (string entry in entries) {
					// UTF8Encoding(false) writes no byte order mark, so each extracted entry holds
					// exactly "content of " plus its name, which the content assertion compares
					// against.
					using (StreamWriter writer = new StreamWriter(zip.CreateEntry(entry).Open(), new UTF8Encoding(false))) {
						writer.Write("content of " + entry);
					}
				}
			}
			return path;
		}

		[Fact]
		public void UnpacksAnEpubAndSkipsEntriesOutsideTheFolder()
		{
			// If extraction followed the ../escaped.txt entry out of the out folder, it would land
			// at Temp/escaped.txt; the last assertion checks that it did not.
			string epub = MakeEpub("book.epub", "mimetype", "OEBPS/content.opf", "../escaped.txt");
			string outFolder = Path.Combine(Temp, "out");
			NMTask finished = null;
			NMUnzipTask task = new NMUnzipTask("book", epub, outFolder, "", t => finished = t, e => Assert.Fail(e.ToString()));
			new NMUnzipManager().UnzipFileInBackground(task);
			Assert.True(RunUntil(() => finished != null));
			Assert.Same(task, finished);
			Assert.Equal("content of OEBPS/content.opf", File.ReadAllText(Path.Combine(outFolder, "OEBPS", "content.opf")));
			Assert.True(File.Exists(Path.Combine(outFolder, "mimetype")));
			Assert.False(File.Exists(Path.Combine(Temp, "escaped.txt")));
		}

		[Fact]
		public void AMissingZipReportsAnErrorAndTheQueueGoesOn()
		{
			NMUnzipManager manager = new NMUnzipManager();
			NMError error = null;
			NMTask finished = null;
			manager.UnzipFileInBackground(new NMUnzipTask("missing", Path.Combine(Temp, "missing.epub"), Path.Combine(Temp, "a"), null, t => Assert.Fail("finished"), e => error = e));
			// Queued behind the failing task, and dropped once as a duplicate.
			NMUnzipTask second = new NMUnzipTask("book", MakeEpub("b.epub", "mimetype"), Path.Combine(Temp, "b"), null, t => finished = t, e => Assert.Fail(e.ToString()));
			manager.UnzipFileInBackground(second);
			manager.UnzipFileInBackground(second);
			Assert.True(RunUntil(() => finished != null));
			// The error is checked only after the second task finishes, so it must have been
			// reported by then; UnzipedEntity carries the name passed as the task's first
			// argument.
			Assert.IsType<NMUnzipError>(error);
			Assert.Equal(ERR_TYPE.EXCEPTION_MESSAGE, error.ErrorType);
			Assert.Equal("missing", ((NMUnzipError)error).UnzipedEntity);
		}
	}
}
