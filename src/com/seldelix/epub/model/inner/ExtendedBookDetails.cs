/*
 * Fills a BookDetails subclass from a deserialized OPF package. FillModelObjectFromXMLObject
 * copies metadata, then indexes manifest items into BookEpubFiles, then resolves the spine's TOC
 * file and the cover from that index. The order matters, because the TOC and cover steps only look
 * up ids the manifest step stored, and BookFullPath must already be set because every manifest
 * href is combined with it. Setting BookReaderConfig also derives bookType, and the page count is
 * the number of scenes.
 */
using System;
using System.Collections.Generic;
using com.seldelix.epub.model;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;
using com.next.utils;
using com.next.errors;
using System.IO;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.localization;

namespace com.seldelix.epub.model.inner {
	public class ExtendedBookDetails : BookDetails
	{								
		private ReaderConfig bookReaderConfig;

		public ExtendedBookDetails() : base()
		{
			// Four collections start empty; ToC, SpeakerScenes and userDefinedActionObjects stay
			// null until assigned.
			BookEpubFiles = new Dictionary<string, TBEpubFile>();
			BookScenes = new List<TBPicturebookScene>();
			AnimationScenes = new Dictionary<string, TBAnimationScene>();
			BookChapters = new Dictionary<string, string>();
		}
		
        public TBEpubFile BookCoverFile	{ get; set;}	
		public Dictionary<string, TBEpubFile> BookEpubFiles	{ get; set;}
		public TBEpubFile BookTOCFile { get; set;}
		public List<TBPicturebookScene> BookScenes { get; set; }
		public Dictionary<String, string> BookChapters { get; set; }
		public Dictionary<string, string> ToC { get; set; }
		public Dictionary<int, TBSpeakerScene> SpeakerScenes { get; set; }
		public Dictionary<string, TBAnimationScene> AnimationScenes { get; set; }
		public TBHintConfig hintConfig { get; set; }
		public Dictionary<string, TBUserDefinedLogicObject> userDefinedActionObjects { get; set; }
		
		public ReaderConfig BookReaderConfig { 
			get	{
				return bookReaderConfig;
			} 
			// Requires a non-null config, since its Reader string is classified into bookType at
			// once.
			set {
                bookReaderConfig = value; 
                bookType = getBookTypeFromString(bookReaderConfig.Reader);
			}
		}
		
		/// <summary>
		/// Case-sensitive and ordered: "text" is tested before "picturebook", so "text-picturebook"
		/// gives Textbook, while "Picturebook" or null gives Externalbook. Unknown is never
		/// returned.
		/// </summary>
		private static BookType getBookTypeFromString(string readerConfigString)
		{
			if(readerConfigString == null) 
			{
				return BookType.Externalbook;
			}
			else if (readerConfigString.Contains("text")) 
			{
				return BookType.Textbook;
			}
			else if (readerConfigString.Contains("picturebook")) 
			{
				return BookType.Picturebook;
			}
			else
			{
				return BookType.Externalbook;
			}        
		}
		
		/// <summary>
		/// Zero when BookScenes is null, otherwise its scene count.
		/// </summary>
		protected override int getPageCount()
		{
			int pageCount = 0;
			if(BookScenes != null)
			{
				pageCount = BookScenes.Count;
			}
			return pageCount;						
		}
		
		public string GetBaseURL() 
		{			
			// AltDirectorySeparatorChar is '/', so "books/a" becomes "books/a/".
			return BookFullPath + Path.AltDirectorySeparatorChar;						
		}
		
		public int GetReaderOption () 
		{
			// Needs BookReaderConfig to have been set first.
			return bookReaderConfig.ReaderOption;
		}

        public void FillModelObjectFromXMLObject(package opfXMLMetaData) 
		{					
			// The metadata and manifest steps throw NMError when their section is missing, which
			// stops the remaining steps.
			fillBookDetailsWithMetadataTagInfos(opfXMLMetaData);				
			fillBookDetailsWithManifestTagInfos(opfXMLMetaData);	
			fillBookDetailsWithTocSpineTagInfos(opfXMLMetaData);
			fillBookDetailsWithBookCoverInfo(opfXMLMetaData);
		}
		
		private void fillBookDetailsWithMetadataTagInfos(package opfFile)
		{			
			if(opfFile.metadata != null)
			{									
				BookTitle = opfFile.metadata.title;
				BookCreator = opfFile.metadata.creator;
				BookDescription = opfFile.metadata.description;
				BookPublicationDate = opfFile.metadata.date;
				BookLanguage = opfFile.metadata.language;
				BookRights = opfFile.metadata.rights;
				// Duration and narrator are optional; when their meta entry is missing, the
				// previous values stay.
				packageMetadataMeta durationMetaField = getMetaField(opfFile, "media:duration");
				if(durationMetaField != null)
				{
					BookMediaDuration = durationMetaField.Value;
				}
				packageMetadataMeta narratorMetaField = getMetaField(opfFile, "media:narrator");
				if (narratorMetaField != null)
				{
					BookMediaNarator = narratorMetaField.Value;
				}
			}
			else 
			{ 
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, "parseMetadataTag()");
			}	
        }
        
        private void fillBookDetailsWithManifestTagInfos(package opfFile)
		{
			if(opfFile.manifest != null)
			{									
				// A fresh dictionary replaces BookEpubFiles, so files from an earlier fill are
				// dropped. Items without an id are skipped, and for repeated ids the first item
				// wins.
				Dictionary<string, TBEpubFile> bookFiles = new Dictionary<string, TBEpubFile>();

                packageManifestItem[] items = opfFile.manifest.item;
                foreach (packageManifestItem item in items)
				{
                    if (item.id != null)
                    {
                        // Path.Combine("/data/book", "img/a.png") gives "/data/book/img/a.png"; a
                        // rooted href is returned as is.
                        TBEpubFile bookFile = new TBEpubFile(item.id, Path.Combine(BookFullPath, item.href), item.mediatype, item.mediaoverlay);
                        if (!bookFiles.ContainsKey(bookFile.ItemID))
                        {
                            bookFiles.Add(bookFile.ItemID, bookFile);
                        }
                        else
                        {
                            TBLog.LogWarning("EpubFile double key detected: " + bookFile.ItemID);
                        }
                    }

				}				
				BookEpubFiles = bookFiles;						
			}
			else 
			{              
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, "parseManifestTag()");
			}	
		}

		private void fillBookDetailsWithTocSpineTagInfos (package opfFile)
		{
            if (opfFile.spine != null && opfFile.spine.toc != null) 
			{				 
                // spine.toc is a manifest id; an id that the manifest step did not store makes the
                // indexer throw KeyNotFoundException.
                BookTOCFile = BookEpubFiles[opfFile.spine.toc];
			}
		}                
        
        private void fillBookDetailsWithBookCoverInfo(package opfFile) {
            packageMetadataMeta coverMetaField = getMetaField(opfFile, "cover");
            // The cover meta's content holds a manifest id; when it is missing or unknown, only a
            // warning is logged and BookCoverFile keeps its value.
            if (coverMetaField != null && coverMetaField.content != null && BookEpubFiles.ContainsKey(coverMetaField.content)) {      
                BookCoverFile = BookEpubFiles[coverMetaField.content];
            } else {
                TBLog.LogWarning("Book does not define cover!");
            }
        }
		
		/// <summary>
		/// Returns the first meta entry whose name, or else property, equals fieldName exactly;
		/// returns null when none matches, when metadata is absent, or when an exception was
		/// logged.
		/// </summary>
		private packageMetadataMeta getMetaField(package opfFile, string fieldName)
		{
            packageMetadataMeta result = null;
            try {
                if (opfFile != null && opfFile.metadata != null)
                {
                    packageMetadataMeta[] metaFields = opfFile.metadata.meta;
                    if (metaFields != null && fieldName != null)
                    {
                        foreach (packageMetadataMeta metaField in metaFields)
                        {
                            if (metaField != null)
                            {
                                
                                if (metaField.name != null && metaField.name.Equals(fieldName))
                                {
                                    result = metaField;
                                    break;
                                }
                                else if (metaField.property != null && metaField.property.Equals(fieldName))
                                {
                                    result = metaField;
                                    break;
                                }
                            }
                        }
                    }
                    else 
                    { 
                        TBLog.LogWarning("metaFields or fieldName was null (its ok, maybe they are missing in the content.opf)");
                    }
                }
            } catch (Exception ex) {
                UnityEngine.Debug.LogException(ex);
            }
			return result;
		}
	}

}
