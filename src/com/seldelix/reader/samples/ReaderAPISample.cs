/*
 * Lists the .epub files in the app's persistent data folder and the unpacked books in its MY_EPUBS
 * subfolder. It unzips downloaded files in the background and opens a chosen book through
 * ReaderAPI. All progress lives in ebookList, where a book moves from DownloadFinished to
 * Unzipping to ReadyToOpen, and to IsOpening while it loads. Start does the first scan and unzip,
 * and each resume from pause repeats it. OnGUI draws the list only while no book is shown.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using com.next.fileoperations.zip;
using com.next.threading;
using com.next.errors;
using com.seldelix.reader.core;
using com.seldelix.reader.api;

namespace com.seldelix.reader.samples
{
    public class ReaderAPISample : MonoBehaviour
    {
        /// <summary>
        /// Page passed to Reader.DisplayPage once a book has finished loading.
        /// </summary>
        public int StartPage = 0;
		
		private static string EPUB_EXTENSION_PATTERN = "*.epub";
		
        private bool DisplayDefaultUI = true;
		/// <summary>
		/// Download keys are .epub file names with the extension, and unpacked book keys are folder
		/// names without it. Both open the same folder because the extension is stripped when the
		/// path is built.
		/// </summary>
		private Dictionary<string, TBEpubStatus> ebookList = new Dictionary<string, TBEpubStatus>();
        private float lineWidth = 200.0f;
		
		/// <summary>
		/// Set in Awake, so they hold their paths before Start and OnApplicationPause use them.
		/// </summary>
		private static string APP_FOLDER;
		private static string MY_EPUB_FOLDER;
		
    	private bool paused = false;
		private Vector2 scrollPosition = new Vector2();
		/// <summary>
		/// Name of the book that was chosen or is loading. While it is set, no other book can be
		/// chosen.
		/// </summary>
		private string openEpubName = null;
		
		private bool displayingBook = false;
		/// <summary>
		/// Set at the end of Start, so a resume only rescans once the first scan has run.
		/// </summary>
		private bool checkedEpubsOnResume = false;
		/// <summary>
		/// Set by a list button so that loading starts after the foreach over ebookList has ended.
		/// This keeps ebookList unchanged while its keys are being enumerated.
		/// </summary>
		private bool openBook = false;
        private enum TBEpubStatus
        {
            Downloading,
            DownloadFinished,
            Unzipping,
            UnzipFinished,
            ReadyToOpen,
            IsOpening,
            Unknown
        }
		
		void Awake ()
		{
			APP_FOLDER = Application.persistentDataPath;
			MY_EPUB_FOLDER = Path.Combine (Application.persistentDataPath, "MY_EPUBS");
		}

		public void Start()
        {
			// The folder has to exist first, because Directory.GetDirectories on MY_EPUB_FOLDER
			// throws DirectoryNotFoundException otherwise.
			createEpubFoldersIfNotExists();
			
			
			detectAndUpdateAllLocalEpubFiles(ebookList);
			unzipAllEpubsFromApplicationFolder ();
			checkedEpubsOnResume = true;
        }
		
		private void startReaderWithEbook(string ebookFolder, string fileName)
		{
			ebookList[Path.GetFileName(fileName)] = TBEpubStatus.IsOpening;
			// These handlers are added on every open, and each of the three removes only itself
			// when it is called.
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook += onLoadEbookFinished;
			ReaderAPI.Instance.Bookloading.ErrorLoadingBook += onLoadEbookError;
			ReaderAPI.Instance.ReaderWillClose += ReaderWillClose;
			ReaderAPI.Instance.Bookloading.LoadBook(ebookFolder, "Test imprint");
		}
		
	    void onLoadEbookFinished()
		{
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook -= onLoadEbookFinished;
			// Once the first page is shown, displayingBook hides the list. The entry goes back to
			// ReadyToOpen and the name is cleared, so the same or another book can be opened
			// later.
			Reader.Instance.DisplayPage(StartPage, true);
			
			
			displayingBook = true;
			if(openEpubName != null && ebookList.ContainsKey(openEpubName))
			{
				ebookList[openEpubName] = TBEpubStatus.ReadyToOpen;
				openEpubName = null;
			}
			
		}

		void onLoadEbookError(NMError error)
		{
			ReaderAPI.Instance.Bookloading.ErrorLoadingBook -= onLoadEbookError;
			TBLog.LogError(error.ToString());
			// On failure the entry is reset and the name cleared, so the list accepts a new
			// choice.
			if(openEpubName != null && ebookList.ContainsKey(openEpubName))
			{
				ebookList[openEpubName] = TBEpubStatus.ReadyToOpen;
			}
			openEpubName = null;
		}

		void ReaderWillClose()
		{
			ReaderAPI.Instance.ReaderWillClose -= ReaderWillClose;
			TBLog.LogInfo("Reader will close!");
			// Clearing the flag brings the book list back in OnGUI.
			displayingBook = false;
		}
        
		private void createEpubFoldersIfNotExists()
		{
			if(!Directory.Exists(MY_EPUB_FOLDER))
			{
				Directory.CreateDirectory(MY_EPUB_FOLDER);
			}
		}
		
		/// <summary>
		/// Adds only new entries: .epub files in APP_FOLDER become DownloadFinished, and subfolders
		/// of MY_EPUB_FOLDER become ReadyToOpen. Existing statuses are kept, so a rescan does not
		/// reset a book that is unzipping or opening.
		/// </summary>
		private void detectAndUpdateAllLocalEpubFiles(Dictionary<string, TBEpubStatus> epubDict)
		{
			List<string> epubsInAppFolder = new List<string>(Directory.GetFiles(APP_FOLDER, EPUB_EXTENSION_PATTERN));
			foreach(string key in epubsInAppFolder)
			{
				if(!epubDict.ContainsKey(Path.GetFileName(key)))
				{
					epubDict.Add(Path.GetFileName(key), TBEpubStatus.DownloadFinished);
				}
			}
			

			
			List<string> unzippedEpubsInMyEpubFolder = new List<string>(Directory.GetDirectories (MY_EPUB_FOLDER));
			foreach(string key in unzippedEpubsInMyEpubFolder)
			{
				if(!epubDict.ContainsKey(Path.GetFileName(key)))
				{
					epubDict.Add(Path.GetFileName(key), TBEpubStatus.ReadyToOpen);
				}
			}
			
		}
		

		
		public void onError(NMError error)
		{
			TBLog.LogError(error.ToString());
		}
		
		/// <summary>
		/// UnzipFinished and Unknown have no case and fall through to the error label.
		/// </summary>
		private string getBtnTextForStatus(TBEpubStatus curEpubStatus)
		{
			switch(curEpubStatus)
			{
				case TBEpubStatus.DownloadFinished:
					return "Download fertig";
				case TBEpubStatus.Downloading:
					return "Wird heruntergeladen";
				case TBEpubStatus.Unzipping:
					return "wird entpackt";
				case TBEpubStatus.ReadyToOpen:
					return "Buch öffnen";
				case TBEpubStatus.IsOpening:
					return "Buch wird geladen";
			}
			return "Fehler !!!";
		}

        void OnGUI()
        {
			if(DisplayDefaultUI && !displayingBook)
			{
	            GUI.Box(new Rect(25, 25, Screen.width - 50, Screen.height - 150), string.Empty);
	            GUILayout.BeginArea(new Rect(50, 50, Screen.width - 100, Screen.height - 200));
	
			
				// The label column takes the screen width minus 400, leaving the rest of the row
				// for the status button.
				lineWidth = Screen.width - 400;
				GUIStyle myStyle = new GUIStyle();
				myStyle.normal.textColor = GUI.skin.label.normal.textColor;
				myStyle.fontSize = 40;
				
				GUILayout.Label ("Meine Bücher: (" + Application.systemLanguage.ToString() + ")" ,myStyle);
				scrollPosition = GUILayout.BeginScrollView (scrollPosition);
				foreach(string key in ebookList.Keys)
				{
					GUILayout.BeginHorizontal();
					GUILayout.Label (Path.GetFileName(key) ,myStyle, GUILayout.Width(lineWidth));
					TBEpubStatus curEpubStatus = getStatusForKey(ebookList, key);
					if(GUILayout.Button (getBtnTextForStatus(curEpubStatus) ,myStyle))
					{
						// Buttons only act for ReadyToOpen books and only when no other book is
						// chosen. EndHorizontal is called before break so the layout groups stay
						// balanced.
						if(curEpubStatus.Equals(TBEpubStatus.ReadyToOpen) && (openEpubName == null))
						{
							openEpubName = Path.GetFileName(key);
							openBook = true;
							GUILayout.EndHorizontal();
							break;
						}
					}
					GUILayout.EndHorizontal();
				}
				
				if(openEpubName != null && openBook)
				{
					// The folder path strips any .epub extension, so both kinds of key open
					// MY_EPUBS/<name>.
					startReaderWithEbook(Path.Combine(MY_EPUB_FOLDER, Path.GetFileNameWithoutExtension(openEpubName)), Path.GetFileName(openEpubName));
					openBook = false;
				}
				
				GUILayout.EndScrollView();
				GUILayout.EndArea();
			}
        }

        private TBEpubStatus getStatusForKey(Dictionary<string, TBEpubStatus> ebookList, string fileKey)
        {
            TBEpubStatus dlStatus = TBEpubStatus.Unknown;
            // When the key is missing, TryGetValue sets dlStatus to default(TBEpubStatus), the
            // first member Downloading, overwriting Unknown.
            ebookList.TryGetValue(fileKey, out dlStatus);
            return dlStatus;
        }

		private void unzipAllEpubsFromApplicationFolder ()
		{
			// Rescans first so .epub files that arrived since the last scan are included. Keys to
			// unzip go into a separate list because unzipEpub writes to ebookList, which would
			// disturb an enumeration of its keys.
			detectAndUpdateAllLocalEpubFiles(ebookList);
			
			List<string> epubs2Unzip = new List<string>();
			
			foreach(string key in ebookList.Keys)
			{
				if(ebookList[key].Equals(TBEpubStatus.DownloadFinished))
				{
					epubs2Unzip.Add(key);
				}
			}
			
			foreach(string key in epubs2Unzip)
			{
				unzipEpub(Path.Combine(APP_FOLDER, key));
			}
		}
		
		private void unzipEpub (string epubFilePath)
		{
			TBLog.LogInfo("epubFilePath: " + epubFilePath);

			NMUnzipManager manager = new NMUnzipManager ();
			
			ebookList[Path.GetFileName(epubFilePath)] = TBEpubStatus.Unzipping;
			// Unzips into a MY_EPUB_FOLDER subfolder named after the file without its extension;
			// for example book.epub goes to MY_EPUBS/book. The entry is marked Unzipping before
			// the background task starts.
			NMUnzipTask task = new NMUnzipTask (null, epubFilePath, Path.Combine(MY_EPUB_FOLDER, Path.GetFileNameWithoutExtension(epubFilePath)), null, unzippingEpubFinished, unzippingEpubFailedWithError);
			manager.UnzipFileInBackground (task);
		}

		private static void removeEpubFile (string zipFilePath)
		{
			File.Delete (zipFilePath);
		}

		private void UpdateStatusForKey (Dictionary<string, TBEpubStatus> ebookList, string fileKey, TBEpubStatus newStatus)
		{
			TBEpubStatus dlStatus = TBEpubStatus.Unknown;
			ebookList.TryGetValue (fileKey, out dlStatus);
			dlStatus = newStatus;
		}

		public void unzippingEpubFinished (NMTask path)
		{
			string unzippedFilePath = ((NMUnzipTask)path).ZipFilePath;
			// The .epub is deleted after a successful unzip, so later scans no longer list it as
			// DownloadFinished.
			removeEpubFile (unzippedFilePath);
	
			string fileName = ((NMUnzipTask)path).FileName;
			// The status changes only if the entry named by the task's FileName is still
			// Unzipping.
			if (ebookList.ContainsKey (fileName) && ebookList[fileName].Equals (TBEpubStatus.Unzipping))
			{
				ebookList[fileName] = TBEpubStatus.ReadyToOpen;
			}
			
		}

		public void unzippingEpubFailedWithError (NMError error)
		{
			// The error is only logged, and the entry stays Unzipping. A later rescan picks only
			// DownloadFinished entries, so it does not try this file again.
			TBLog.LogError (error.Message);
		}

		void OnApplicationPause (bool pauseStatus)
		{
			// A false pauseStatus means the app is resuming, so .epub files that arrived in the
			// meantime are found and unzipped.
			if(!pauseStatus && checkedEpubsOnResume)
			{
				createEpubFoldersIfNotExists();
				unzipAllEpubsFromApplicationFolder ();
			}
		}
	}

}
