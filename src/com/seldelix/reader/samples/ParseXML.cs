/*
 * Starts a background parse of the book details in the unzippedTest folder under the persistent
 * data path. When it finishes, it logs every field of the resulting ExtendedBookDetails, including
 * its files, scenes and reader config. Errors are logged with their message only.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.next.errors;
using com.next.threading;
using com.next.utils;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.core;
using com.seldelix.epub.model.xml;
using com.seldelix.epub.parsing;

namespace com.seldelix.reader.samples
{
    public class ParseXML : MonoBehaviour
    {
        public ParseXML()
        {
        }
	
        private void Start()
        {
			TBLog.LogInfo("ParseXML.Start()");
			string bookFullPath = Application.persistentDataPath +"/unzippedTest";
			// onFinished and onError are handed in as callbacks, and TBEpubManager calls one of
			// them when the task ends.
			TBBookDetailsParseTask task = new TBBookDetailsParseTask(bookFullPath, onFinished, onError);

			TBEpubManager.Instance.ParseBookDetailsInBackground(task);
        }
		
		public void onError(NMError error)
		{
			TBLog.LogInfo("Error: " + error.ErrMessage);
		}
		
		/// <summary>
		/// Logs the same way as onError; Start does not pass it to the task.
		/// </summary>
		public void onErrorReaderConfig(NMError error)
		{
			TBLog.LogInfo("Error: " + error.ErrMessage);
		}
		
		public void onFinished(NMTask task)
		{
			// The cast relies on the callback getting back the TBBookDetailsParseTask built in
			// Start; any other NMTask type would throw InvalidCastException.
			TBBookDetailsParseTask parserTask = (TBBookDetailsParseTask)task;
			ExtendedBookDetails bookDetails = parserTask.BookDetails;
			TBLog.LogInfo("Full Path: " + bookDetails.BookFullPath);
			TBLog.LogInfo("Relative Path: " + bookDetails.BookRelativePath);
			TBLog.LogInfo("BookID: " + bookDetails.BookId);
			TBLog.LogInfo("BookTitle: " + bookDetails.BookTitle);
			TBLog.LogInfo("BookCreator: " + bookDetails.BookCreator);
			TBLog.LogInfo("BookDescription: " + bookDetails.BookDescription);
			TBLog.LogInfo("BookDetails: " + bookDetails.BookPublicationDate);
			TBLog.LogInfo("BookLanguage: " + bookDetails.BookLanguage);
			TBLog.LogInfo("BookRights: " + bookDetails.BookRights);
			TBLog.LogInfo("BookMediaDuration: " + bookDetails.BookMediaDuration);
			TBLog.LogInfo("BookMediaNarator: " + bookDetails.BookMediaNarator);
			TBLog.LogInfo("BookCover: " + bookDetails.BookCoverFile);
			// BookEpubFiles is keyed by string, and only each file's ItemFilePath is logged, not
			// its key.
			foreach(KeyValuePair<string,TBEpubFile> entry in bookDetails.BookEpubFiles)
			{
				
				TBLog.LogInfo("Found file: " + entry.Value.ItemFilePath);
			}
			TBLog.LogInfo("TOCFile: " + bookDetails.BookTOCFile);
			
			// Each scene is logged through its string conversion, so the output depends on how
			// TBPicturebookScene formats itself.
			foreach(TBPicturebookScene animSc in bookDetails.BookScenes)
			{
				TBLog.LogInfo("Found scene: " + animSc);
			}
			

			// Logs the null case and returns, so the reads below only run when BookReaderConfig
			// is set.
			if(bookDetails.BookReaderConfig == null)
			{
				TBLog.LogInfo("Book reader config returned null!");
				return;
			}


			// Each value is joined to its label by string concatenation, so a null property prints
			// as an empty string and value types print through ToString.
			TBLog.LogInfo("DocTitle: " + bookDetails.BookReaderConfig.DocTitle);
			TBLog.LogInfo("DocAuthor: " + bookDetails.BookReaderConfig.DocAuthor);
			TBLog.LogInfo("AllowFontChanges: " + bookDetails.BookReaderConfig.AllowFontChanges);
			TBLog.LogInfo("AllowSwipingInPicturebook: " + bookDetails.BookReaderConfig.AllowSwipingInPicturebook);
			TBLog.LogInfo("AudioActiveInitially: " + bookDetails.BookReaderConfig.AudioActiveInitially);
			TBLog.LogInfo("AutoForwardAudio: " + bookDetails.BookReaderConfig.AutoForwardAudio);
			TBLog.LogInfo("ButtonStopsAudio: " + bookDetails.BookReaderConfig.ButtonStopsAudio);
			TBLog.LogInfo("HintsActiveInitially: " + bookDetails.BookReaderConfig.HintsActiveInitially);
			TBLog.LogInfo("PortraitMargins: " + bookDetails.BookReaderConfig.PortraitMargins);
			TBLog.LogInfo("LandscapeMargins: " + bookDetails.BookReaderConfig.LandscapeMargins);
			TBLog.LogInfo("MinFontSize: " + bookDetails.BookReaderConfig.MinFontSize);
			TBLog.LogInfo("MaxFontSize: " + bookDetails.BookReaderConfig.MaxFontSize);
			TBLog.LogInfo("Orientation: " + bookDetails.BookReaderConfig.Orientation);
			TBLog.LogInfo("PanelShownInitially: " + bookDetails.BookReaderConfig.PanelShownInitially);
			TBLog.LogInfo("SoundActiveInitially: " + bookDetails.BookReaderConfig.SoundActiveInitially);
			TBLog.LogInfo("StatusBar: " + bookDetails.BookReaderConfig.StatusBar);
			TBLog.LogInfo("StopHintsOnAudio: " + bookDetails.BookReaderConfig.StopHintsOnAudio);
			TBLog.LogInfo("Reader: " + bookDetails.BookReaderConfig.Reader);
			TBLog.LogInfo("ReaderOption: " + bookDetails.BookReaderConfig.ReaderOption);
			TBLog.LogInfo("PageCurl: " + bookDetails.BookReaderConfig.PageCurl);
			TBLog.LogInfo("PageCurlOption: " + bookDetails.BookReaderConfig.PageCurlOption);
			TBLog.LogInfo("ShowToc: " + bookDetails.BookReaderConfig.ShowToc);
			TBLog.LogInfo("ShowScreenshotPanel: " + bookDetails.BookReaderConfig.ShowScreenshotPanel);
			TBLog.LogInfo("ReadAlongActive: " + bookDetails.BookReaderConfig.ReadAlongActive);

		}

    }
}
