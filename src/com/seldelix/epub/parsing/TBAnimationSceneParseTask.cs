/*
 * Carries what is needed to parse one scene: the book details and the picture-book scene. It has a
 * settable slot for the parsed result and hands both callbacks to NMTask.
 */
namespace com.seldelix.epub.parsing {
	using com.seldelix.epub.model.inner;
	using System;
	using com.next.threading;
	
	public class TBAnimationSceneParseTask : NMTask {
		public TBAnimationSceneParseTask(ExtendedBookDetails bookDetails, TBPicturebookScene pictureBookScene, Action<NMTask> onFinish, Action<com.next.errors.NMError> onError) : base(onFinish, onError) {
			this.BookDetails = bookDetails;
			this.PictureBookScene = pictureBookScene;
			
		}
		/// <summary>
		/// The constructor never sets this, so it stays null until something assigns the parsed
		/// scene.
		/// </summary>
		public TBAnimationScene ParsedAnimationScene { get; set; }
		
		public ExtendedBookDetails BookDetails { get; private set; }
		
		public TBPicturebookScene PictureBookScene { get; private set; }
		
		/// <summary>
		/// Both path properties read through the stored objects on every access, so a null argument
		/// fails here rather than in the constructor.
		/// </summary>
		public string BookFullPath {
			get { return BookDetails.BookFullPath; }
		}
		public string SceneFullPath {
			get { return PictureBookScene.SceneFilePath; }
		}
	}
}
