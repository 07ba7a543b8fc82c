/*
 * Holds the folder path to parse and a settable slot for the resulting book details, passing both
 * callbacks to NMTask.
 */
namespace com.seldelix.epub.parsing {
	using com.seldelix.epub.model.inner;
	using System;
	using com.next.threading;
	
	public class TBBookDetailsParseTask : NMTask {
		public TBBookDetailsParseTask(string pathToEpubFolder, Action<NMTask> onFinish, Action<com.next.errors.NMError> onError) : base(onFinish, onError) {
			this.PathToEpubFolder = pathToEpubFolder;
			
		}
		
		/// <summary>
		/// Null until something assigns the parsed details.
		/// </summary>
		public ExtendedBookDetails BookDetails { get; set; }
		
		public string PathToEpubFolder { get; private set; }
		
	}
}
