/*
 * Builds the reader's settings from a parsed NCX table of contents: GetModelObjectFromXMLObject
 * indexes the head meta tags by name, then reads each setting through a typed extractor that falls
 * back to a default when the tag is absent. Game settings come from the same index, and each of
 * the memory, puzzle and doodle configs is created only when its meta tag exists. Games take their
 * files from the bookFiles dictionary, keyed by item id. Memory cards are grouped by a grid size
 * read from digits in their item ids.
 */
using System;

using System.Collections.Generic;
using com.next.errors;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;
using com.seldelix.epub.model.games;
using UnityEngine;
using com.seldelix.reader.presentation.localization;
using com.seldelix.epub.model; 
using System.Text.RegularExpressions;
using System.Linq;
using com.next.utils;
using System.IO;
using System.Globalization;

namespace com.seldelix.epub.model.inner
{
	/** This class holds book meta data that has been read from an epub file.
	 * <p>
	 * Class extended on 20130202 to hold values that are needed to run the reader. */
	public class ReaderConfig
	{


		/// <summary>
		/// Set from oskar:version, and stays -1 when that tag is missing or its content is empty.
		/// </summary>
		public float Version;


		public string DocTitle { get; set; }
		public string DocAuthor { get; set; }
		public bool AllowFontChanges { get; set; }
		public bool AllowSwipingInPicturebook { get; set; }
		public bool AudioActiveInitially { get; set; }
		public bool AutoForwardAudio { get; set; }
		public bool ButtonStopsAudio { get; set; }	
		public bool HintsActiveInitially { get; set; }
		/// <summary>
		/// Kept as the raw meta text, with "0 0 0 0" when the tag is missing; it is not split or
		/// checked here.
		/// </summary>
		public string PortraitMargins { get; set; }
		public string LandscapeMargins { get; set; }
		public float MaxFontSize { get; set; }
		public float MinFontSize { get; set; }
		public BookOrientation Orientation { get; set; }
		public bool PanelShownInitially { get; set; }
		public bool SoundActiveInitially { get; set; }
		public bool StatusBar { get; set; }
		public bool StopHintsOnAudio { get; set; }


		public string Reader { get; set; }
		/// <summary>
		/// Read from the option attribute of the same oskar:reader tag that supplies Reader, and
		/// defaults to 1.
		/// </summary>
		public int ReaderOption { get; set; }
		public string PageCurl { get; set; }
		public string PageCurlOption { get; set; }
		public bool ShowToc { get; set; }
		public bool ShowScreenshotPanel { get; set; }
		public bool ReadAlongActive { get; set; }

		public bool IsTextbladeBook { get; set; }

		public int MaxRecordTime { get; set; }

		/// <summary>
		/// Null when the tag is missing or empty; otherwise the content is split on commas without
		/// trimming, so "en, de" gives "en" and " de".
		/// </summary>
		public string[] SupportedLanguages { get; set; }



		/// <summary>
		/// The constructor starts this as an empty list, and GetModelObjectFromXMLObject replaces
		/// it with the extracted game configs.
		/// </summary>
		public List<TBGameMetaData> ReaderGamesMetaData;


		public ReaderConfig ()
		{
			ReaderGamesMetaData = new List<TBGameMetaData>();
		}



		/* WARNING DEPRICATED!
		 * This method relies on a hard coded cast and is therefore not very safe.
		 * */
		public T getGameConfig<T> ()
		{ 
			// Returns default(T) when no entry is a T; since the loop never breaks, the last
			// matching entry wins when there are several.
			T gameMetaData = default(T);
			
			foreach (TBGameMetaData tmpGameMetaData in ReaderGamesMetaData) {
				if (tmpGameMetaData is T) {
					gameMetaData = (T)System.Convert.ChangeType (tmpGameMetaData, typeof(T));	
				}
			}
						
			return gameMetaData;	
		}
		
		
		/// <summary>
		/// Throws NMError when tocFile is null; otherwise every setting gets either its meta value
		/// or the default listed in its call.
		/// </summary>
		public static ReaderConfig GetModelObjectFromXMLObject (ncx tocFile, string bookFullPath, Dictionary<string,TBEpubFile> bookFiles)
		{
			ReaderConfig modelObject = new ReaderConfig ();
			
			
			if (tocFile != null) {
				if (tocFile.docTitle != null) {
					modelObject.DocTitle = tocFile.docTitle.text;
				}
				if (tocFile.docAuthor != null) {
					modelObject.DocAuthor = tocFile.docAuthor.text;
				}
				
				// Every extractor below reads from this index rather than from the raw head list.
				Dictionary<string,ncxMeta> headMetaDictionary = createHeadMetaDictionary (tocFile);
				
				modelObject.Version = extractFloatContentFieldFromMeta ("oskar:version", headMetaDictionary, -1);
				modelObject.PortraitMargins = extractStringContentFieldFromMeta ("oskar:portrait-margins", headMetaDictionary, "0 0 0 0");
				modelObject.LandscapeMargins = extractStringContentFieldFromMeta ("oskar:landscape-margins", headMetaDictionary, "0 0 0 0");
				
				modelObject.Reader = extractStringContentFieldFromMeta ("oskar:reader", headMetaDictionary, "text");
				// Uses the same key as Reader, but this reads the tag's option attribute, e.g.
				// option "2" gives 2.
				modelObject.ReaderOption = extractIntOptionFieldFromMeta ("oskar:reader", headMetaDictionary, 1);

				modelObject.IsTextbladeBook = extractBoolContentFieldFromMeta ("oskar:textblade", headMetaDictionary, false);
				
				modelObject.PageCurl = extractStringContentFieldFromMeta ("oskar:page-curl", headMetaDictionary, "System");
				// Same meta key as PageCurl, but this reads its option attribute, not its content;
				// the empty default applies only when it is absent.
				modelObject.PageCurlOption = extractStringOptionFieldFromMeta ("oskar:page-curl", headMetaDictionary, string.Empty);				
				// Any text other than exactly "landscape" or "portrait" maps to
				// BookOrientation.Any.
				modelObject.Orientation = getBookOriantationFromString (extractStringContentFieldFromMeta ("oskar:orientation", headMetaDictionary, "any"));
				
				// The defaults are 5 for the maximum and 3 for the minimum, and nothing here
				// compares the two values.
				modelObject.MaxFontSize = extractFloatContentFieldFromMeta ("oskar:max-font-size", headMetaDictionary, 5f);
				modelObject.MinFontSize = extractFloatContentFieldFromMeta ("oskar:min-font-size", headMetaDictionary, 3f);
				modelObject.PanelShownInitially = extractBoolContentFieldFromMeta ("oskar:panel-shown-initially", headMetaDictionary, false);
				modelObject.SoundActiveInitially = extractBoolContentFieldFromMeta ("oskar:sound-active-initially", headMetaDictionary, true);
				modelObject.StatusBar = extractBoolContentFieldFromMeta ("oskar:status-bar", headMetaDictionary, false);
				modelObject.StopHintsOnAudio = extractBoolContentFieldFromMeta ("oskar:stop-hints-on-audio", headMetaDictionary, false);
				modelObject.ShowToc = extractBoolContentFieldFromMeta ("oskar:show-toc", headMetaDictionary, false);
				modelObject.ShowScreenshotPanel = extractBoolContentFieldFromMeta ("oskar:show-screenshot-panel", headMetaDictionary, false);
				modelObject.ReadAlongActive = extractBoolContentFieldFromMeta ("oskar:read-along-active", headMetaDictionary, false);
				modelObject.AllowFontChanges = extractBoolContentFieldFromMeta ("oskar:allow-font-changes", headMetaDictionary, false);
				modelObject.AllowSwipingInPicturebook = extractBoolContentFieldFromMeta ("oskar:allow-swiping-in-picturebook", headMetaDictionary, false);
				modelObject.AudioActiveInitially = extractBoolContentFieldFromMeta ("oskar:audio-active-initially", headMetaDictionary, false);
				modelObject.AutoForwardAudio = extractBoolContentFieldFromMeta ("oskar:auto-forward-audio", headMetaDictionary, false);
				modelObject.ButtonStopsAudio = extractBoolContentFieldFromMeta ("oskar:button-stops-audio", headMetaDictionary, false);
				modelObject.HintsActiveInitially = extractBoolContentFieldFromMeta ("oskar:hints-active-initially", headMetaDictionary, true);
				modelObject.MaxRecordTime = extractIntContentFieldFromMeta ("oskar:max-record-time", headMetaDictionary, 0);
				modelObject.SupportedLanguages = parseSupportedLanguagesFromMeta ("oskar:supported-languages", headMetaDictionary);
				
				
				
				// Replaces the empty list made by the constructor, and can itself be empty when no
				// game tag is present.
				modelObject.ReaderGamesMetaData = extractGameConfigs (headMetaDictionary, bookFullPath, bookFiles);
				
			} else {
				throw new NMError (ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, "processTocNcxHeader()");
			}
			
			return modelObject;
		}
		
		
		/// <summary>
		/// The first tag with a given name is kept, and later duplicates are logged and ignored;
		/// key matching uses the default case-sensitive string comparison.
		/// </summary>
		private static Dictionary<string,ncxMeta>
				createHeadMetaDictionary (ncx tocFile)
		{
			Dictionary<string,ncxMeta> metaDictionary = new Dictionary<string, ncxMeta>();
			
			foreach (ncxMeta metaTag in tocFile.head) {
				if (!metaDictionary.ContainsKey (metaTag.name)) {
					metaDictionary.Add (metaTag.name, metaTag);	
				} else {
					TBLog.LogWarning ("Double meta key detected: " + metaTag.name);	
				}
			}
			
			return metaDictionary;
		}
		
		
		
		/// <summary>
		/// When the tag exists, its content is returned even if it is null; the default applies
		/// only to a missing tag.
		/// </summary>
		private static string extractStringContentFieldFromMeta (string metaName, Dictionary<string,ncxMeta> metasDictionary, string defaultValue)
		{
			string metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary (metaName, metasDictionary);
			
			if (metaTag != null) {
				metaValue = metaTag.content;
			}
			
			return metaValue;	
		}
		
		
		/// <summary>
		/// An empty but non-null option is returned as it is, not replaced by the default.
		/// </summary>
		private static string extractStringOptionFieldFromMeta (string metaName, Dictionary<string,ncxMeta> metasDictionary, string defaultValue)
		{
			string metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary (metaName, metasDictionary);
			
			if (metaTag != null && metaTag.option != null) {
				metaValue = metaTag.option;
			}
			
			return metaValue;	
		}
		
		
		/// <summary>
		/// The comparison is case-sensitive, so "Landscape" yields Any.
		/// </summary>
		private static BookOrientation
				getBookOriantationFromString (string str)
		{
			BookOrientation orientation;
			
			if (str != null) {
				if (str.Equals ("landscape")) {
					orientation = BookOrientation.Landscape;
				} else if (str.Equals ("portrait")) {
					orientation = BookOrientation.Portrait;
				} else {
					orientation = BookOrientation.Any;
				}
			} else {
				orientation = BookOrientation.Any;	
			}
			
			return orientation;	
		}
		
		
		
		/// <summary>
		/// TryGetValue leaves the result null for an unknown name, which every caller treats as
		/// "use the default".
		/// </summary>
		private static ncxMeta getMetaFromDictionary (string metaName, Dictionary<string,ncxMeta> metasDictionary)
		{
			ncxMeta metaTag = null;
						
			metasDictionary.TryGetValue (metaName, out metaTag);
									
			return metaTag;
		}
		
		
		
		
		/// <summary>
		/// The default is also passed to GetBoolFromString for the case where the tag's content is
		/// present.
		/// </summary>
		private static bool extractBoolContentFieldFromMeta (string metaName, Dictionary<string,ncxMeta> metasDictionary, bool defaultValue)
		{
			bool metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary (metaName, metasDictionary);
			
			if (metaTag != null) {
				metaValue = XMLUtils.GetBoolFromString (metaTag.content, defaultValue);
			}
			
			return metaValue;	
		}
		
		
		private static float extractFloatContentFieldFromMeta (string metaName, Dictionary<string,ncxMeta> metasDictionary, float defaultValue)
		{
			float metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary (metaName, metasDictionary);
			
			// An empty or missing content keeps the default, but non-empty text that is not a
			// number makes float.Parse throw, which aborts the whole config build. Parsing follows
			// the invariant culture, so a dot is the decimal separator.
			if (metaTag != null && metaTag.content != null && metaTag.content.Length != 0) {
				metaValue = float.Parse (metaTag.content, CultureInfo.InvariantCulture);
			}
			
			return metaValue;	
		}


		/// <summary>
		/// Missing or empty option text keeps the default; int.Parse uses the current culture and
		/// throws on non-numeric text, aborting the config build.
		/// </summary>
		private static int extractIntOptionFieldFromMeta (string metaName, Dictionary<string, ncxMeta> metasDictionary, int defaultValue)
		{
			int metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary(metaName, metasDictionary);
			
			if(metaTag != null && metaTag.option != null && metaTag.option.Length != 0)
			{
				metaValue = int.Parse(metaTag.option);
			}
			
			return metaValue;	
		}

		
		/// <summary>
		/// Same rules as the option variant, but for content; with the default of 0, a missing
		/// oskar:max-record-time gives 0.
		/// </summary>
		private static int extractIntContentFieldFromMeta (string metaName, Dictionary<string,ncxMeta> metasDictionary, int defaultValue)
		{
			int metaValue = defaultValue;
			ncxMeta metaTag = getMetaFromDictionary (metaName, metasDictionary);
			
			if (metaTag != null && metaTag.content != null && metaTag.content.Length != 0) {
				metaValue = int.Parse (metaTag.content);
			}
			
			return metaValue;	
		}

		private static string[] parseSupportedLanguagesFromMeta(string metaName, Dictionary<string, ncxMeta> metasDictionary)
		{
			ncxMeta tmpNcxMeta = getMetaFromDictionary(metaName, metasDictionary);
			string[] returnValue = null;
			if(tmpNcxMeta != null && tmpNcxMeta.content != null && tmpNcxMeta.content.Length != 0)
			{
				returnValue = parseLanguages(tmpNcxMeta.content);
			}
			return returnValue;
		}

		private static string[] parseLanguages(string langStr)
		{
			string[] langArr = null;
			if(langStr != null && langStr.Length > 0)
			{
				langArr = langStr.Split(',');
			}
			return langArr;
		}


		/// <summary>
		/// Configs are added in a fixed order (memory, puzzle, doodle), and a game whose tag is
		/// absent is simply left out.
		/// </summary>
		private static List<TBGameMetaData> extractGameConfigs (Dictionary<string, ncxMeta> headMetaDictionary
															   , string bookFullPath
				, Dictionary<string,TBEpubFile> bookFiles)
		{
			List<TBGameMetaData> gameConfigs = new List<TBGameMetaData>();
			
			
			/* Memory Game */
			TBMemoryGameMetaData memoryGameMetaData = extractMemoryGameMetaData (headMetaDictionary, bookFiles);
			if (memoryGameMetaData != null) {
				gameConfigs.Add (memoryGameMetaData);
			}
			
			
			/* Parental Puzzle Game */
			TBPuzzleGameMetaData puzzleMetaData = extractPuzzleGameMetaData (headMetaDictionary, bookFullPath, bookFiles);
			if (puzzleMetaData != null) {
				gameConfigs.Add (puzzleMetaData);
			}
			
			/* Parental Doodle Game */
			
			TBDoodleGameMetaData doodleMetaData = extractDoodleGameMetaData (headMetaDictionary, bookFullPath, bookFiles);
			if (doodleMetaData != null) {
				gameConfigs.Add (doodleMetaData);
			}

			return gameConfigs;	
		}	

		#region Extractor methods for various metadata to generate TBGameMetaData objects
	
	
		private static TBMemoryGameMetaData extractMemoryGameMetaData (Dictionary<string, ncxMeta> headMetaDictionary
				, Dictionary<string,TBEpubFile> bookFiles)
		{
			TBMemoryGameMetaData memoryGameMetaData = null;
			
			
			// Only the tag's presence and its sound attribute are used; its content is not read.
			ncxMeta tmpMeta = getMetaFromDictionary ("oskar:memory_4_6", headMetaDictionary);
			
			if (tmpMeta != null) {
				memoryGameMetaData = new TBMemoryGameMetaData ();
				
				memoryGameMetaData.OnGameFinishedSoundFilePath = getGameEndSound (tmpMeta, bookFiles);
		
				// Every book file whose ItemID contains "card" (case-sensitive) is a candidate;
				// groupCardsAndWriteToConfig later drops ids of the wrong shape.
				List<TBEpubFile> allGameCards = getGameCards (bookFiles);
				groupCardsAndWriteToConfig (allGameCards, memoryGameMetaData);
								
			}
			
			return memoryGameMetaData;
		}
		
		
		
		
		private static TBPuzzleGameMetaData extractPuzzleGameMetaData (Dictionary<string, ncxMeta> headMetaDictionary, string bookFullPath 
				, Dictionary<string,TBEpubFile> bookFiles)
		{
			TBPuzzleGameMetaData puzzleGameMetaData = null;
			
			
			// As with the memory game, the tag's presence enables the game and its sound attribute
			// names the end sound.
			ncxMeta tmpMeta = getMetaFromDictionary ("oskar:puzzle_12_24", headMetaDictionary);
			
			
			if (tmpMeta != null) {
				puzzleGameMetaData = new TBPuzzleGameMetaData ();
				
				
				puzzleGameMetaData.OnGameFinishedSoundFilePath = getGameEndSound (tmpMeta, bookFiles);
				
				
				// Pieces are every book file whose ItemID contains "Puzzle" with a capital P.
				puzzleGameMetaData.allPuzzlePieces = getAllPuzzlePieces(bookFiles);
				
				// Always uses '/' as the separator, e.g. "/books/b1" gives "/books/b1/puzzle/".
				puzzleGameMetaData.Directory = bookFullPath + Path.AltDirectorySeparatorChar + "puzzle" + Path.AltDirectorySeparatorChar;
				
			}
			
			return puzzleGameMetaData;
		}
		
		
		
		
		private static TBDoodleGameMetaData extractDoodleGameMetaData (Dictionary<string, ncxMeta> headMetaDictionary
				, string bookFullPath, Dictionary<string,TBEpubFile> bookFiles)
		{
			TBDoodleGameMetaData doodleGameMetaData = null;
			
			
			ncxMeta tmpMeta = getMetaFromDictionary ("oskar:doodle_game", headMetaDictionary);
			
			if (tmpMeta != null) {
				doodleGameMetaData = new TBDoodleGameMetaData ();
				
				// The image path is the tag's content appended to the book path after a '/'.
				doodleGameMetaData.pathToDoodleImage = bookFullPath + Path.AltDirectorySeparatorChar + tmpMeta.content;
				
				
				
			}
			
			return doodleGameMetaData;
		}
		
		/*---------------------------------------------------------------------*/
		/*	Games Helpers																							*/
		/*---------------------------------------------------------------------*/
		
		private static TBEpubFile getGameEndSound (ncxMeta meta, Dictionary<string, TBEpubFile> bookFiles)
		{
			TBEpubFile epubFile = null;
			// The sound attribute holds an item id; the result is null when the attribute is
			// missing or no book file has that id.
			string itemId = meta.sound;
			if (itemId != null) {
				bookFiles.TryGetValue (itemId, out epubFile);
				
			}
			
			return epubFile;
		}
		
		
		
		private static List<TBEpubFile> getGameCards (Dictionary<string,TBEpubFile> bookFiles)
		{
			List<TBEpubFile> gameCards = new List<TBEpubFile>();
			foreach (KeyValuePair<string, TBEpubFile> kvp in bookFiles) {
				TBEpubFile tmpEpubFile = kvp.Value;
				
				if (tmpEpubFile.ItemID.Contains ("card")) {
					gameCards.Add (tmpEpubFile);
				}
				
			}
			
			return gameCards;
		}


		private static List<TBEpubFile> getAllPuzzlePieces(Dictionary<string, TBEpubFile> bookFiles)
		{
			List<TBEpubFile> puzzlePieces = new List<TBEpubFile>();
			foreach(KeyValuePair<string, TBEpubFile> kvp in bookFiles)
			{
				TBEpubFile tmpEpubFile = kvp.Value;
				if(tmpEpubFile.ItemID.Contains("Puzzle"))
				{
					puzzlePieces.Add(tmpEpubFile);
				}
			}

			return puzzlePieces;
		}
		
		
		/// <summary>
		/// Card lists and grid sizes are written as parallel lists: entry i of Cards belongs to
		/// entry i of GridSize.
		/// </summary>
		private static void groupCardsAndWriteToConfig (List<TBEpubFile> allGameCards, TBMemoryGameMetaData memoryGameMetaData)
		{
			// An id must hold exactly three underscore-digit pairs to count as a card.
			int CORRECT_ID_COMPONENT_COUNT = 3;
			{
				List<TBEpubFile>	consecutiveCardList = null;
				Vector2 lastGridSize = new Vector2 (-1, -1);
				
				//Sort all cards in their alphabetical order
				allGameCards.Sort ();
				foreach (TBEpubFile tmpEpubFile in allGameCards) {
					//Handle cards
					MatchCollection matchCollection = Regex.Matches (tmpEpubFile.ItemID, @"_\d");
					
					// Each match is an underscore plus a single digit, so "card_4_3_7" yields
					// "_4", "_3", "_7"; ids with any other count are skipped without a log.
					if (matchCollection != null && matchCollection.Count == CORRECT_ID_COMPONENT_COUNT) {
						
						try {
							
							// Only the first two matches are used, and the third one is only
							// counted.
							string tmpAxisXString = matchCollection [0].Groups [0].Value.Replace("_", string.Empty);
							string tmpAxisYString = matchCollection [1].Groups [0].Value.Replace("_", string.Empty);
							
							//Positions
							int axisX = int.Parse (tmpAxisXString);
							int axisY = int.Parse (tmpAxisYString);
							
							
							//has grid size changed?
							if (lastGridSize.x != axisY || lastGridSize.y != axisX) {
								// The list is null only before the first group, so nothing is
								// flushed on the first change.
								if (consecutiveCardList != null) {
									memoryGameMetaData.Cards.Add (consecutiveCardList);
									// Vector2 is a struct, so a copy is stored, and the
									// reassignments below do not alter the size already added.
									memoryGameMetaData.GridSize.Add (lastGridSize);
								} 
								
								// Only consecutive cards are grouped, so if the same grid size
								// appears again after a different one, it becomes a separate
								// group.
								consecutiveCardList = new List<TBEpubFile>();
								lastGridSize.x = axisY;
								lastGridSize.y = axisX;
							}
							
							//Add card
							consecutiveCardList.Add (tmpEpubFile);
						} catch (System.Exception e) {
							// A failing card is logged and skipped, and the current group
							// continues.
							UnityEngine.Debug.LogException (e);
						}
					}
					
				}
				
				// Flushes the last group, which the loop never adds itself.
				if (consecutiveCardList != null && consecutiveCardList.Count > 0) {
					memoryGameMetaData.Cards.Add (consecutiveCardList);
					memoryGameMetaData.GridSize.Add (lastGridSize);
				}
			}
		}
		#endregion
	}
}
