/*
 * Checks that an .epub file begins with a zip header and an uncompressed mimetype entry, then
 * parses an unpacked epub folder into ExtendedBookDetails. META-INF/container.xml leads to
 * content.opf, which supplies metadata and the spine; toc.ncx supplies the reader config and
 * chapter titles. For picturebooks, logic.lxml in the anim folder fills two manager-wide
 * dictionaries of logic objects, which later animation-scene parsing reads, so a book's details
 * should be parsed before its animation scenes. Parsing runs on new threads, and results or errors
 * go back as messages through the dispatcher fetched in Init.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;

using UnityEngine;

using com.next;
using com.next.utils;
using com.next.threading;
using com.next.errors;
using com.seldelix.epub.model;
using com.seldelix.epub.model.xml;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.presentation.localization;



namespace com.seldelix.epub.parsing
{
	/// <summary>
	/// Validates and parses epub books into book details.
	/// </summary>
	public class TBEpubManager : MonoSingleton<TBEpubManager>
	{
		
		////==================
		////== VARS
		////==================
		
		//  										- CONTAINER -
		public static string META_INF_FOLDER = "META-INF";

		//											- PICTUREBOOK -
		public static string MEMORY_FOLDER = "memory";

		//												- EPUB -
		public static string CONTAINER_XML = "container.xml";
		/// <summary>
		/// Folder name used both for per-scene animation xml files and for the logic file, each
		/// resolved under the directory that holds content.opf.
		/// </summary>
		public static string ANIMATION_FOLDER = "anim";

		/// <summary>
		/// Combined with ANIMATION_FOLDER, so for a BookFullPath of "/b/OEBPS" the logic file is
		/// "/b/OEBPS/anim/logic.lxml".
		/// </summary>
		public static string LOGIC_FILE_NAME = "logic.lxml";
		
		/// <summary>
		/// Assigned once in Init. The dispatch methods call it without a null check, so Init must
		/// have run before any parse finishes.
		/// </summary>
		private NMDispatcher _dispatcher;

		/// <summary>
		/// Logic objects keyed by LogicObjectID and filled by getLogicObjects. On a duplicate id
		/// the first object stays, and entries persist across books until Clear is called.
		/// </summary>
		private Dictionary<string, TBLogicObject> logicObjects = new Dictionary<string, TBLogicObject>();
		/// <summary>
		/// Maps an animation id to the first logic object that has an action naming it.
		/// updateAnimationSceneWithInformationFromLogicXML reads it to attach events and sounds to
		/// animations.
		/// </summary>
		private Dictionary<string, TBLogicObject> logicObjectsByAnimation = new Dictionary<string, TBLogicObject>();


		
		////==================
		////== INITIALIZATIONS
		////==================
		
		protected override void Init()
		{
			// Background parse threads hand their results to this dispatcher as messages rather
			// than invoking task delegates themselves.
			this._dispatcher = MonoSingleton< NMDispatcher >.Instance;
		}

		/// <summary>
		/// Empties both logic maps. Without this, a later book whose logic ids or animation ids
		/// match an earlier book's would keep the earlier objects, because getLogicObjects never
		/// overwrites an existing key.
		/// </summary>
		public void Clear()
		{
			logicObjects.Clear();
			logicObjectsByAnimation.Clear();
		}
		
		
		////==================
		////== VALIDATE EPUB
		////==================
		/// <summary>
		/// This method checks if the selected .epub file is a valid .zip file by looking for the .zip file header signature in the first bytes
		/// And is a valid .epub file by checking the first 58 bytes of the file. since a valid .epub file must have uncompressed 
		/// 'mimetype' as its first file written in the .zip file.
		/// </summary>
		/// <param name="zipFilePath">Path to the .epub file</param>
		/// <returns>NMError or NULL if the file is valid</returns>
		public NMError CheckEpubValidity(string zipFilePath)
		{
			NMError nmError = null;
			string METHOD = "checkEpubValidity()";
			
			// The extension must equal "epub" exactly with case-sensitive Equals. A null
			// extension, or any other value, yields the wrong-extension error before the file is
			// opened.
			String fileExtension = TBFileUtils.GetExtension(zipFilePath);
			if (fileExtension != null && fileExtension.Equals("epub"))
			{
				using (FileReadStream fileReadStream = new FileReadStream(zipFilePath))
				{
					// 58 bytes covers the 30-byte fixed zip local file header, then the 8-byte
					// name "mimetype", then the 20-byte content "application/epub+zip" (30 + 8 +
					// 20 = 58).
					byte[] checkBuffer = new byte[58];
					// A file shorter than 58 bytes, or a single Read that returns fewer bytes,
					// ends in the can-not-read-header error.
					int nBytesRead = fileReadStream.Read(checkBuffer, 0, checkBuffer.Length);
					if (nBytesRead == checkBuffer.Length)
					{
						// 0x50 0x4B are the two signature bytes that every zip local file header
						// starts with.
						if (checkBuffer[0] != 0x50 || checkBuffer[1] != 0x4B) //'PK' letters to indicate that file is .zip
						{
							nmError =
								new NMError(ERR_TYPE.EPUB_CHECK_FAILED_CORRUPTED_ZIP_HEADER,
								            TBUserMessages.EPUB_CHECK_FAILED_CORRUPTED_ZIP_HEADER, METHOD);
						}
						else
							if (!headerContainsStringAtOffset(checkBuffer, "mimetype", 30))
						{
							// Offset 30 is where the first entry's file name starts, right after
							// the fixed header. Any other first entry fails here.
							nmError =
								new NMError(ERR_TYPE.EPUB_CHECK_FAILED_MIMETYPE_ENTRY_MISSING,
								            TBUserMessages.EPUB_CHECK_FAILED_MIMETYPE_ENTRY_MISSING, METHOD);
						}
						else
							if (!headerContainsStringAtOffset(checkBuffer, "application/epub+zip", 38))
						{
							// Offset 38 (30 + 8) only holds the entry's data when the entry has no
							// extra field and is stored uncompressed. Otherwise this check reports
							// the wrong type.
							nmError =
								new NMError(ERR_TYPE.EPUB_CHECK_FAILED_MIMETYPE_WRONG_TYPE,
								            TBUserMessages.EPUB_CHECK_FAILED_MIMETYPE_WRONG_TYPE, METHOD);
						}
					}
					else
					{
						nmError =
							new NMError(ERR_TYPE.EPUB_CHECK_FAILED_CAN_NOT_READ_HEADER,
							            TBUserMessages.EPUB_CHECK_FAILED_CAN_NOT_READ_HEADER, METHOD);
					}
				}
			}
			else
			{
				nmError =
					new NMError(ERR_TYPE.EPUB_CHECK_FAILED_WRONG_FILE_EXTENSION,
					            TBUserMessages.EPUB_CHECK_FAILED_WRONG_FILE_EXTENSION, METHOD);
			}
			// Null means every check passed. Only the first failing check is reported.
			return nmError;
		}
		/// <summary>
		/// Encodes aString as UTF-8 and compares it byte by byte at offset. If the string would run
		/// past the buffer it returns false; for example, the 20-byte type at offset 38 needs
		/// exactly 58 bytes. Any exception is logged and also gives false.
		/// </summary>
		private bool headerContainsStringAtOffset(byte[] arr, string aString, int offset)
		{
			try
			{
				byte[] aByteArray = System.Text.Encoding.UTF8.GetBytes(aString);
				if ((aByteArray.Length + offset) > arr.Length)
				{
					return false;
				}
				for (int i = 0; i < aByteArray.Length; i++)
				{
					if (arr[offset + i] != aByteArray[i])
					{
						return false;
					}
				}
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
		
		
		//attempts to read cover from the epub file
		//returns an empty string if the book does not define a cover
		//parameter 'epubFolderPath'
		public string GetLocalCoverPath(string epubFolderPath)
		{
			// Stays empty when no cover meta exists or no manifest item id matches it.
			string resultLocalCover = string.Empty;
			
			// Resolves content.opf through container.xml. This can be null when resolution fails,
			// because getContentOpfFilePath swallows exceptions.
			string coverFilePath = getContentOpfFilePath(epubFolderPath);
			
			package opfFile = package.ParseContentOPFFromFilePath(coverFilePath);
			
			// The cover meta's content holds a manifest item id. The href of the first item with
			// that id is returned as written in the manifest.
			packageManifestItem[] items = opfFile.manifest.item;
			packageMetadataMeta metaCover = getMetaField(opfFile, "cover");
			if (metaCover != null && metaCover.content != null)
			{
				foreach (packageManifestItem item in items)
				{
					if (item.id.Equals(metaCover.content))
					{
						resultLocalCover = item.href;
						break;
					}
				}
			}
			else
			{
				TBLog.LogWarning("Book does not define cover!");
			}
			
			return resultLocalCover;
		}
		
		
		/// <summary>
		/// Scans metadata meta elements in order and returns the first whose name or property
		/// equals fieldName. It returns null when the opf, the metadata or the meta list is
		/// missing, when nothing matches, or when an exception occurs (which is logged).
		/// </summary>
		private packageMetadataMeta getMetaField(package opfFile, string fieldName)
		{
			packageMetadataMeta resultMeta = null;
			
			try
			{
				if (opfFile != null && opfFile.metadata != null)
				{
					packageMetadataMeta[] metaFields = opfFile.metadata.meta;
					if (metaFields != null && fieldName != null)
					{
						foreach (packageMetadataMeta meta in metaFields)
						{
							if (meta != null){
								if (meta.name != null && meta.name.Equals(fieldName))
						       	{
									resultMeta = meta;
									break;
								}else if (meta.property != null && meta.property.Equals(fieldName))
								{
									resultMeta = meta;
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
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			
			return resultMeta;
		}
		
		
		///<summary>
		/// looks for the content.opf file and reads the book type from it
		///</summary>
		public BookDetails.BookType getBookType(string bookPath)
		{
			
			// Builds throwaway details only to learn the type. The opf fill and the toc.ncx reader
			// config both run, and only bookType of the result is returned.
			ExtendedBookDetails bookDetails = new ExtendedBookDetails();
			
			//fullBookPath + relativeBookPath
			SetBookdetailFullAndRelativeBookPath(bookDetails, bookPath);
			
			//opfFile
			string pathToOpfFile = getContentOpfFilePath(bookPath);
			
			if (pathToOpfFile != null) {
				package content_opfXMLFile = package.ParseContentOPFFromFilePath(pathToOpfFile);
				//fill ModelObject from XML File
				bookDetails.FillModelObjectFromXMLObject(content_opfXMLFile);
				
				addReaderConfigToBookDetails(bookDetails);
				return bookDetails.bookType;
			}
			// Reached when the container.xml lookup could not produce an opf path.
			return BookDetails.BookType.Unknown;
		}
		
		////==================
		////== ANIMATION PARSING
		////==================
		
		/// <summary>
		/// An entry point for parsing animation for scene in background
		/// </summary>
		public void ParseAnimationForSceneInBackground(TBAnimationSceneParseTask animationParseTask)
		{
			// Each call starts a new thread. parseAnimationForScene catches its own exceptions, so
			// failures come back through the task's error delegate instead of ending the thread
			// unhandled.
			Thread trd = new Thread(parseAnimationForScene);
			trd.Start(animationParseTask);
		}	
		
		private void parseAnimationForScene(object task)
		{
			// The as-cast yields null for a null or wrong-typed argument. In that case neither a
			// finish nor an error message is dispatched.
			TBAnimationSceneParseTask animationParseTask = task as TBAnimationSceneParseTask;
			string METHOD = "parseAnimationForScene()";
			try
			{
				if (animationParseTask != null)
				{
					//construct animationFilePath
					string animationFilePath = createAnimationFilePathFromSceneEntry(animationParseTask.BookFullPath, animationParseTask.SceneFullPath);

					// The scene's anim file is derived from the scene path. For example,
					// "/b/OEBPS" with "/b/OEBPS/page1.xhtml" gives "/b/OEBPS/anim/page1.xml".
					// Logic info is merged from whatever logicObjectsByAnimation holds at this
					// moment.
					animationParseTask.ParsedAnimationScene = getAnimationScene(animationFilePath, animationParseTask.BookDetails.BookEpubFiles);

					dispatchFinished(animationParseTask);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				// If the task itself was null, dispatchError can only log.
				dispatchErrorMessage(animationParseTask, ERR_TYPE.EXCEPTION_MESSAGE, e.Message, METHOD);
			}
		}
		
		
		////================================
		////== BOOK PARSING
		////================================
		
		/// <summary>
		/// This method initializes all values of ExtendedBookDetails in the right order, based on the information given in the content.opf and toc.ncx file. 
		/// Parsing runs in a background thread.
		///</summary>
		public void ParseBookDetailsInBackground(TBBookDetailsParseTask parseTask)
		{
			// Each call starts a new thread. Results and errors return through the dispatcher.
			Thread trd = new Thread(parseBookDetails);
			trd.Start(parseTask);
		}	
		
		
		/// <summary>
		/// Sets the full path, relative path and epub folder path of the book details.
		/// </summary>
		/// <param name="bookDetails">BookDetails</param>
		/// <param name="pathToEpubFolder">Absolute path to epub folder</param>
		public static void SetBookdetailFullAndRelativeBookPath(BookDetails bookDetails, String pathToEpubFolder)
		{
			
			
			// Uses '/' as the separator, giving e.g. "/b/META-INF/container.xml".
			string pathToContainerXml = pathToEpubFolder + Path.AltDirectorySeparatorChar + META_INF_FOLDER
				+ Path.AltDirectorySeparatorChar + CONTAINER_XML;
			
			container containerXMLFile = container.ParseContainerXmlFromFilePath(pathToContainerXml);
			
			string pathToOpfFile = containerXMLFile.GetOpfFilePathRelativeTo(pathToEpubFolder);
			// BookFullPath is set here to the opf file path itself. parseBookDetails later
			// overwrites it with the opf's directory.
			bookDetails.BookFullPath = containerXMLFile.GetOpfFilePathRelativeTo(pathToEpubFolder);
			// Replace removes every occurrence of the folder path, not only a leading one. For
			// "/b" and "/b/OEBPS/content.opf" it gives "/OEBPS/content.opf", keeping the leading
			// separator.
			bookDetails.BookRelativePath = pathToOpfFile.Replace(pathToEpubFolder, string.Empty);
			bookDetails.PathToEpubFolder = pathToEpubFolder;
			
			TBLog.LogInfo("BookFullPath " + bookDetails.BookFullPath + " BookRelativePath " + bookDetails.BookRelativePath);
		}
		
		
		/// <summary>
		/// Steps run in a fixed order. The opf fill comes first because the later steps read
		/// bookType, BookEpubFiles and BookTOCFile, none of which this class sets. The toc step
		/// must precede speaker scenes, which read BookReaderConfig.SupportedLanguages, and scenes
		/// must precede speaker scenes, which iterate BookScenes.
		/// </summary>
		private void parseBookDetails(object task)
		{
			
			
			TBBookDetailsParseTask taskObject = null;
			string METHOD = "parseBookDetails()";
			
			try{
				
				if (task != null && task is TBBookDetailsParseTask)
				{
					taskObject = (TBBookDetailsParseTask)task;
					
					ExtendedBookDetails bookDetails = new ExtendedBookDetails();
					
					//fullBookPath + relativeBookPath
					SetBookdetailFullAndRelativeBookPath(bookDetails, taskObject.PathToEpubFolder);
					
					//opfFile
					string pathToOpfFile = getContentOpfFilePath(taskObject.PathToEpubFolder);
					
					// Overwrites BookFullPath with the directory containing content.opf. Anim,
					// logic and smil paths are all resolved relative to it.
					bookDetails.BookFullPath = Path.GetDirectoryName(pathToOpfFile);
					
					if (pathToOpfFile != null)
					{
						
							package content_opfXMLFile;
							try {
								content_opfXMLFile = package.ParseContentOPFFromFilePath(pathToOpfFile);
								//fill ModelObject from XML File
								fillBookDetailsWithContentOpfMetaData(content_opfXMLFile, bookDetails);
							} catch (Exception e) {
								// Each step rethrows with the step name in the message. The outer
								// catch then dispatches text that names which file failed, with
								// the original exception kept as the inner one.
								throw new Exception(e.GetType().Name + "  at content.opf : fillBookDetailsWithContentOpfMetaData",e);
							}
							
							//toc.ncx
							try {
								addReaderConfigToBookDetails(bookDetails);
							} catch (Exception e) {
								throw new Exception(e.GetType().Name+ "  at toc.ncx : addReaderConfigToBookDetails",e);
							}
							
							//book scenes from content.opf (preserving the order)
							try {
								addBookScenesToBookDetails(content_opfXMLFile, bookDetails);
							} catch (Exception e) {
								throw new Exception(e.GetType().Name+ " at content.opf and toc.ncx : addBookScenesToBookDetails",e);
							}
							
							if (bookDetails.bookType.Equals(BookDetails.BookType.Picturebook)) {
								
								try {
									// The logic file is parsed once and shared by the hint and
									// action-object steps. Action objects also fill the
									// manager-wide logic maps used later by animation parsing.
									logic logicXMLFile = parseLogicXml(bookDetails);
									addHintConfigToBookDetails(logicXMLFile,bookDetails);
									addActionObjectsToBookDetails(logicXMLFile, bookDetails);
									
									addSpeakerScenesToBookDetails(bookDetails);
								} catch (Exception e) {
									throw new Exception("Exception at logic.xml : addHintConfigToBookDetails addActionObjectsToBookDetails addSpeakerScenesToBookDetails",e);
								}
							}
							
							
							//parseResult
							taskObject.BookDetails = bookDetails;
							// Finish is dispatched only after every step succeeded. Any thrown
							// exception goes to the outer catch and becomes an error message
							// instead.
							dispatchFinished(taskObject);
						}
						else
						{
							dispatchErrorMessage(taskObject, ERR_TYPE.CONTENT_OPF_FILE_MISSING, TBUserMessages.CONTENT_OPF_FILE_MISSING, METHOD);
						}
				
				}
				else
				{
					// taskObject is still null on this path, so dispatchError can only log the
					// error.
					dispatchErrorMessage(taskObject, ERR_TYPE.OBJECT_IS_NULL_OR_WRONG_TYPE, TBUserMessages.TB_BOOK_DETAILS_PARSE_TASK_WAS_NULL, METHOD);
				}
			}
			catch (Exception e)
			{
				Debug.LogException (e);
				// For step failures, e.Message is the wrapper text naming the failed step, not the
				// original exception's message.
				dispatchErrorMessage(taskObject, ERR_TYPE.EXCEPTION_MESSAGE, e.Message, METHOD);
			}
		}
		
		
		
		//HELPER METHODS
		/// <summary>
		/// Returns the full path to this epubs opf file, as given in META-INF/container.xml
		/// </summary>
		/// <returns>string path or NULL</returns>
		private string getContentOpfFilePath(string pathToEpubFolder)
		{
			// Stays null when the folder path is null or when reading container.xml throws (the
			// exception is logged).
			string pathToOpfFile = null;
			try
			{
				if (pathToEpubFolder != null)
				{
					string pathToContainerXml = pathToEpubFolder + Path.AltDirectorySeparatorChar + META_INF_FOLDER
						+ Path.AltDirectorySeparatorChar + CONTAINER_XML;
				
					container containerXMLFile = container.ParseContainerXmlFromFilePath(pathToContainerXml);
					pathToOpfFile = containerXMLFile.GetOpfFilePathRelativeTo(pathToEpubFolder);
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			
			TBLog.LogInfo("pathToOpfFile: " + pathToOpfFile);
			return pathToOpfFile;
		}


		/// <summary>
		/// Parses a string path into XmlSerializable Object
		/// </summary>
		private package getParsedContentOpfFile(string opfFilePath)
		{
			// Deserializes the opf with XmlSerializer. A null path throws an NMError instead of
			// returning null.
			string METHOD = "parseContentOpf()";
			if (opfFilePath != null)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(package));
				using (FileReadStream fileReadStream = new FileReadStream(opfFilePath))
				{
					package opfFile = (package) serializer.Deserialize(fileReadStream);
					return opfFile;
				}
			}
			throw new NMError(ERR_TYPE.PARSING_CONTENT_OPF_FAILED, TBUserMessages.PARSING_CONTENT_OPF_FAILED,
			                  METHOD);
		}
		
		
		/// <summary>
		/// Sets the cover file of the book details from the cover meta field.
		/// </summary>
		/// <param name="opfFile">Opf file.</param>
		/// <param name="bookDetails">Book details.</param>
		private void parseBookCoverInfo(package opfFile, ExtendedBookDetails bookDetails)
		{
			// The cover meta's content is used as a key into BookEpubFiles. BookCoverFile is set
			// only when that key exists, and is otherwise left unchanged.
			packageMetadataMeta metaCover = getMetaField(opfFile, "cover");
			
			if (metaCover != null && metaCover.content != null && bookDetails.BookEpubFiles.ContainsKey(metaCover.content))
			{
					bookDetails.BookCoverFile = bookDetails.BookEpubFiles[metaCover.content];
			}
			else
			{
				TBLog.LogWarning("Book does not define cover!");
			}
		}

		
		/// <summary>
		/// Copies the metadata fields straight from the opf. The media fields take the meta
		/// element's Value, not its content attribute. Because getMetaField also matches the
		/// property attribute, both name= and property= forms are found.
		/// </summary>
		private void parseMetadataTag(package opfFile, ExtendedBookDetails bookDetails)
		{
			if (opfFile.metadata != null)
			{
				bookDetails.BookTitle = opfFile.metadata.title;
				bookDetails.BookCreator = opfFile.metadata.creator;
				bookDetails.BookDescription = opfFile.metadata.description;
				bookDetails.BookPublicationDate = opfFile.metadata.date;
				bookDetails.BookLanguage = opfFile.metadata.language;
				bookDetails.BookRights = opfFile.metadata.rights;
				
				packageMetadataMeta potentialMediaDuration = getMetaField(opfFile, "media:duration");
				if (potentialMediaDuration != null)
				{
					bookDetails.BookMediaDuration = potentialMediaDuration.Value;
				}
				
				packageMetadataMeta potentialMediaNarator = getMetaField(opfFile, "media:narrator");
				if (potentialMediaNarator != null)
				{
					bookDetails.BookMediaNarator = potentialMediaNarator.Value;
				}
			}
			else
			{
				// A missing metadata element is an error here, unlike in getMetaField, where it
				// just yields null.
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, "parseMetadataTag()");
			}
		}

		/// <summary>
		/// Delegates the whole opf-to-model mapping to FillModelObjectFromXMLObject. A null opf
		/// throws, and parseBookDetails wraps that as a content.opf failure.
		/// </summary>
		private void fillBookDetailsWithContentOpfMetaData(package opfFileXMLMetaData, ExtendedBookDetails bookDetails)
		{
			if (opfFileXMLMetaData != null)
			{
				bookDetails.FillModelObjectFromXMLObject(opfFileXMLMetaData);
			}
			else
			{
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL,
				                  "fillBookDetailsWithContentOpfMetaData()");
			}
		}

		////================================
		//// ADD INFO TO BOOK DETAILS
		////================================

		/// Parses toc.ncx of the Epub file to set the reader config for the ExtendedBookDetails. The reader config defines the start scene and available scenes of the book.
		private void addReaderConfigToBookDetails(ExtendedBookDetails bookDetails)
		{
			// The toc path comes from BookTOCFile, so this throws if the opf fill left BookTOCFile
			// unset.
			ncx tocXMLFile = ncx.ParseNCXFromFilePath(bookDetails.BookTOCFile.ItemFilePath);
			
			ReaderConfig aReaderConfigModelObject = ReaderConfig.GetModelObjectFromXMLObject(tocXMLFile, bookDetails.BookFullPath, bookDetails.BookEpubFiles);
			bookDetails.BookReaderConfig = aReaderConfigModelObject;
			
			bookDetails.ToC = extractChapterTitleListFromTocNcx(tocXMLFile);
		}

		private Dictionary<string, string> extractChapterTitleListFromTocNcx(ncx toc)
		{
			Dictionary<string, string> chapterTitleList = new Dictionary<string, string>();
			
			// Keys are the file-name part of each navPoint's src, fragment included, and values
			// are the first label's text. Entries without labels are skipped. Two navPoints with
			// an identical src make Dictionary.Add throw, which parseBookDetails reports as a
			// toc.ncx error.
			for (int i = 0; i < toc.navMap.Length; i++)
			{
				if ((toc.navMap[i].navLabel.Length >0)) {
					chapterTitleList.Add(Path.GetFileName(toc.navMap[i].content.src), toc.navMap[i].navLabel[0].text);
				}
			}
			
			return chapterTitleList;
		}


		/// <summary>
		/// Parses the package spine of the content.opf XML File and sets the scenes in correct order for the ExtendedBookDetails.
		/// </summary>
		/// <param name="opfFile">content.opf XML File</param>
		/// <param name="bookDetails">ExtendedBookDetails where the scense should be set</param>
		private void addBookScenesToBookDetails(package opfFile, ExtendedBookDetails bookDetails)
		{

			// A missing spine throws. A spine without itemrefs just leaves the book with no
			// scenes.
			if (opfFile.spine != null) {
				if (opfFile.spine.itemref != null)
				{
					// Incremented only for itemrefs that have an idref, so scene numbers stay
					// contiguous from 0 in spine order.
					int sceneNumber = 0;
					foreach (packageSpineItemref itemRef in opfFile.spine.itemref)
					{
						if (itemRef != null && itemRef.idref != null)
						{
							// The indexer throws KeyNotFoundException when idref names no entry in
							// BookEpubFiles. This sits outside the try, so it skips the scene-file
							// wrapper and reaches parseBookDetails' own wrapper.
							TBEpubFile sceneFile = bookDetails.BookEpubFiles[itemRef.idref];
							
							
							try
							{
								if (bookDetails.bookType.Equals(BookDetails.BookType.Picturebook)) {
									parseHTMLSceneAndAddToBookDetails(sceneFile, sceneNumber, bookDetails);
								} else {
									// Non-picturebooks record only file name to path in
									// BookChapters, without parsing the XHTML.
									bookDetails.BookChapters.Add(Path.GetFileName(sceneFile.ItemFilePath), sceneFile.ItemFilePath);
								}
								 
							}
							catch (Exception e)
							{
								throw new Exception("Error parsing scene file: " + sceneFile.ToString(), e);
							}
							sceneNumber++;
						}
					}
				}
			}else{
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, "parseSpineTag()");
			}
		}

		private void parseHTMLSceneAndAddToBookDetails(TBEpubFile sceneFile, int sceneNumber, ExtendedBookDetails bookDetails)
		{
			string METHOD = "parseScene()";
			// Rejects null inputs and negative scene numbers with an NMError instead of parsing.
			if (sceneFile != null && sceneNumber >= 0 && bookDetails != null && bookDetails.BookFullPath != null)
			{
				html xHTMLSceneFile = html.ParseHTMLFromFilePath(sceneFile.ItemFilePath);

				TBPicturebookScene bookScene = TBPicturebookScene.GetModelObjectFromXMLObject(sceneFile, sceneNumber,
				                                                                            bookDetails, xHTMLSceneFile);
				bookDetails.BookScenes.Add(bookScene);
			}
			else
			{
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, METHOD);
			}
		}


		/// <summary>
		/// Parses anim files for scenes in bookDetails and adds animationScene for each xhtml scene
		/// </summary>
		/// <param name="bookDetails">Book details.</param>
		private void addAnimationsToBookDetails(ExtendedBookDetails bookDetails)
		{
			// For each picturebook scene, parses its anim xml and stores the result under the
			// animation scene's SceneID.
			string METHOD = "parseAnimations()";
			if (bookDetails != null)
			{
				List<TBPicturebookScene> scenes = bookDetails.BookScenes;
				foreach (TBPicturebookScene scene in scenes)
				{
					string animationFilePath = createAnimationFilePathFromSceneEntry(bookDetails.BookFullPath, scene.SceneFilePath);

					TBAnimationScene animationScene = getAnimationScene(animationFilePath, bookDetails.BookEpubFiles);

					bookDetails.AnimationScenes.Add(animationScene.SceneID, animationScene);
				}
			}
			else
			{
				throw new NMError(ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, METHOD);
			}
		}

		/// <summary>
		/// Parses the anim xml, then merges timing, sound and event data taken from the logic maps.
		/// </summary>
		private TBAnimationScene getAnimationScene(string animationFilePath, Dictionary<string, TBEpubFile> bookFiles)
		{
			TBAnimationScene animationScene = null;

			animationScene = TBAnimationScene.GetModelObjectFromXMLObject(animationFilePath, bookFiles);
			updateAnimationSceneWithInformationFromLogicXML(animationScene, bookFiles);

			return animationScene;
		}

		private void updateAnimationSceneWithInformationFromLogicXML(TBAnimationScene animationScene, Dictionary<string, TBEpubFile> bookFiles)
		{
			foreach (TBAnimation animation in animationScene.Animations.Values)
			{
				// A non-positive TimePerFrame falls back to the scene FrameRate when that is
				// positive, else to the default. For example, 0 with a FrameRate of 0.04 becomes
				// 0.04, while 0 with a FrameRate of 0 becomes DefaultTimePerFrame.
				if (animation.TimePerFrame <= 0f)
				{
					if (animationScene.FrameRate <= 0f)
					{
						animation.TimePerFrame = TBAnimation.DefaultTimePerFrame;
					}
					else
					{
						animation.TimePerFrame = animationScene.FrameRate;
					}
				}

				TBLogicObject logicObject;
				// TryGetValue leaves logicObject null when no logic object claims this animation,
				// and then the animation keeps its parsed values.
				logicObjectsByAnimation.TryGetValue(animation.AnimationID, out logicObject);

				if (logicObject != null)
				{
					// Every event and action of the owning object is checked. Each action naming
					// this animation overwrites the fields, so the last matching action wins.
					foreach (TBEvent anEvent in logicObject.Events)
					{
						foreach (TBAction action in anEvent.Actions)
						{
							if (animation.AnimationID.Equals(action.Animation))
							{
								animation.OnObjectID = logicObject.LogicObjectID;

								animation.LoopSound = action.LoopSound;

								if (!string.IsNullOrEmpty(action.Sound))
								{
									// The sound is replaced only when the action names one.
									// Otherwise any earlier AnimationSound stays.
									animation.AnimationSound = TBAnimation.GetAnimationSoundInfo(action.Sound, bookFiles);
								}

								animation.EventType = anEvent.Type;
							}
						}
					}
				}
			}
		}

		//for each 'book scene'
		//--load '*.xml' from the anim folder dependent to current 'book scene'
		private string createAnimationFilePathFromSceneEntry(string fullBookPath, string tocEntryFilePath)
		{
			// Returns an empty string when either path is null. Otherwise it takes the scene file
			// name with an .xml extension inside the anim folder.
			if (fullBookPath != null && tocEntryFilePath != null)
			{
				return Path.Combine(Path.Combine(fullBookPath, ANIMATION_FOLDER), Path.ChangeExtension(Path.GetFileName(tocEntryFilePath), "xml"));
			}
			return string.Empty;
		}

		private logic parseLogicXml(ExtendedBookDetails bookDetails)
		{
			// Resolved under BookFullPath, which by this point is the opf directory.
			string logicXMLFilePath = createLogicFilePath(bookDetails.BookFullPath, LOGIC_FILE_NAME);
			return logic.ParseLogicFromFilePath(logicXMLFilePath);
		}
		
		private string createLogicFilePath(string fullBookPath, string logicFileName)
		{
			if (fullBookPath != null && logicFileName != null)
			{
				return Path.Combine(Path.Combine(fullBookPath, ANIMATION_FOLDER), logicFileName);
			}
			return string.Empty;
		}
		
		private void addHintConfigToBookDetails(logic logicFile, ExtendedBookDetails bookDetails)
		{
			TBHintConfig hintConfig = TBHintConfig.GetModelObjectFromXMLObject(logicFile, bookDetails.BookFullPath);
			bookDetails.hintConfig = hintConfig;
		}


		/// <summary>
		/// Sets the user defined action objects of the book details and collects the logic objects.
		/// </summary>
		/// <param name="logicFile">Logic file.</param>
		/// <param name="bookDetails">Book details.</param>
		private void addActionObjectsToBookDetails(logic logicFile, ExtendedBookDetails bookDetails)
		{
			// Starts empty so userDefinedActionObjects is never null, even without a predefined
			// section.
			Dictionary<string, TBUserDefinedLogicObject> epubObjectActions = new Dictionary<string, TBUserDefinedLogicObject>();
	        
			if (logicFile.predefined != null && logicFile.predefined.objects != null)
			{
				epubObjectActions = getUserDefinedLogicObjects(logicFile.predefined.objects);
			}

			bookDetails.userDefinedActionObjects = epubObjectActions;

			// Logic objects go into the manager's own maps, not into bookDetails.
			getLogicObjects(logicFile.obj);
	    }
		
		
		/// <summary>
		/// Gets and parses the user defined logic objects
		/// </summary>
		/// <returns>The user defined logic objects.</returns>
		/// <param name="obj">Object.</param>
		private Dictionary<string, TBUserDefinedLogicObject> getUserDefinedLogicObjects(logicPredefinedObj[] obj)
		{
	        // On a duplicate LogicObjectID the first object stays and later ones are only logged.
	        Dictionary<string, TBUserDefinedLogicObject> objectsDictionary = new Dictionary<string, TBUserDefinedLogicObject>();
	        foreach (logicPredefinedObj xmlObject in obj)
	        {
				TBUserDefinedLogicObject modelObject = TBUserDefinedLogicObject.GetModelObjectFromXMLObject(xmlObject);
				if (!objectsDictionary.ContainsKey(modelObject.LogicObjectID))
				{
					objectsDictionary.Add(modelObject.LogicObjectID, modelObject);
				}
				else
				{
					TBLog.LogWarning("Double key detected when parsing: " + modelObject.LogicObjectID);
				}
	        }
	        return objectsDictionary;
	    }
	    

		private void getLogicObjects(logicObj[] xmlObjects)
		{
			// A logic file without obj elements leaves both maps as they were.
			if (xmlObjects == null)
				return;

			foreach (logicObj xmlObject in xmlObjects)
			{
				TBLogicObject modelObject = TBLogicObject.GetModelObjectFromXMLObject(xmlObject);
				// On a duplicate id only the map entry is skipped. The duplicate's events are
				// still walked below, so its actions can still claim animations.
				if (!logicObjects.ContainsKey(modelObject.LogicObjectID))
				{
					logicObjects.Add(modelObject.LogicObjectID, modelObject);
				}
				else
				{
					TBLog.LogError("Duplicate logic object id: " + modelObject.LogicObjectID);
				}
				
				foreach (TBEvent anEvent in modelObject.Events)
				{
					foreach (TBAction action in anEvent.Actions)
					{
						if (action.Animation != null)
						{
							// An animation is linked to the first object whose action names it.
							// Later claims are only logged.
							if (!logicObjectsByAnimation.ContainsKey(action.Animation))
							{
								logicObjectsByAnimation.Add(action.Animation, modelObject);
							}
							else
							{
								TBLog.LogError("Animation: " + action.Animation + " already linked to another object/event/action");
							}
						}
						else
						{
							TBLog.LogWarning("Action: " + action + " did not specify an animation");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Parses the smil files for available language tracks and adds every lansguage token to the corresponding scene in bookdetails. Speakerscenes contain information about audio files and highlightable text.
		/// </summary>
		/// <param name="bookDetails">Book <see cref="com.seldelix.epub.model.inner.ExtendedBookDetails"/> object</param>
		private void addSpeakerScenesToBookDetails(ExtendedBookDetails bookDetails)
		{
			List<TBPicturebookScene> scenes = bookDetails.BookScenes;
			// i is the scene's index in BookScenes and becomes the speaker-scene key, so scenes
			// without a smil file leave gaps in the keys.
			int i = 0;
			Dictionary<int, TBSpeakerScene> speakerScenes = new Dictionary<int, TBSpeakerScene>();
			foreach (TBPicturebookScene scene in scenes)
			{
				// For example, scene "page1.xhtml" under "/b/OEBPS" gives "/b/OEBPS/page1.smil".
				string smilFilePath = createSmilFilePathFromSceneEntry(bookDetails.BookFullPath, scene.SceneFilePath);
				smil smilXMLFile = smil.ParseSmilFromFilePath(smilFilePath);
				// A null parse result means the scene has no smil. It is logged and skipped.
				if (smilXMLFile != null)
				{
					// BookScenes[i] is the same scene as the loop variable, because i advances
					// once per iteration.
					Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> textOverlays = bookDetails.BookScenes[i].SceneFrame.getAllTextOverlays();
					
					// Depends on BookReaderConfig, which addReaderConfigToBookDetails set earlier.
					TBSpeakerScene speakerScene = TBSpeakerScene.GetModelObjectFromXMLObject(bookDetails.BookFullPath, smilXMLFile, bookDetails.BookReaderConfig.SupportedLanguages, textOverlays);
					
				   	speakerScenes.Add(i, speakerScene);
				}
				else
				{
					TBLog.LogInfo("No smil file found for scene: "+scene.SceneID);
				}
				i++;
			}
			bookDetails.SpeakerScenes = speakerScenes;
		}
		
		
		private string createSmilFilePathFromSceneEntry(string fullBookPath, string tocEntryFilePath)
		{
			if (fullBookPath != null && tocEntryFilePath != null)
			{
				return Path.Combine(fullBookPath, Path.ChangeExtension(Path.GetFileName(tocEntryFilePath), "smil"));
			}
			return string.Empty;
		}

		
		
		////==================
		////== DISPATCHING METHODS
		////==================
		
		/// <summary>
		/// Dispatches NMTask object.
		/// Passes entire Task object to the OnFinishDelegateMethod of that Task.
		/// </summary>
		private void dispatchFinished(NMTask task)
		{
			// The message wraps OnFinishDelegateMethod with the task as its argument, so the
			// dispatcher invokes it later. Without a task or delegate, only a warning is logged.
			if (task != null && task.OnFinishDelegateMethod != null)
			{
				NMMessage taskMessage = new NMMessage(NMMessage.ConvertAction<NMTask>(task.OnFinishDelegateMethod), task, task.ToString());
				_dispatcher.Dispatch(taskMessage);
			}else{
				TBLog.LogWarning("TBEpubManager: Dispatching taskFinished failed!");
			}
		}


		private void dispatchErrorMessage(NMTask task, ERR_TYPE errorType, string errorMessage, string methodName)
		{
			// The error's location string is the fixed prefix followed by the calling method's
			// name.
			dispatchError(task, new NMError(errorType, errorMessage, "NMUnzipManager: " + methodName));
		}


		private void dispatchError(NMTask task, NMError error)
		{
			// The error is logged, then sent to the task's error delegate through the dispatcher.
			// Without a task or delegate it is only logged.
			if (task != null && task.OnErrorDelegateMethod != null && error != null)
			{
				TBLog.LogError("EpubManager dispatching failed: " + error.ToString());
				
				NMMessage errorMessage = new NMMessage(NMMessage.ConvertAction<NMError>(task.OnErrorDelegateMethod), error, task.ToString());
				_dispatcher.Dispatch(errorMessage);
			}
			else if (error != null)
			{
				TBLog.LogError("EpubManager dispatching failed: " + error.ToString());
			}else{
				TBLog.LogError("EpubManager dispatching failed!");
			}
		}
	}
}
