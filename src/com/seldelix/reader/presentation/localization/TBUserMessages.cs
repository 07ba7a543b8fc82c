/*
 * Collects the fixed English texts used to report failures, grouped by area: epub checks, web
 * requests, picturebook parsing, tasks, the inner model, common input checks and animations. All
 * texts are static fields, so they are read without an instance. The fields are not readonly or
 * const, so assigning one changes it for every later reader.
 */
using System;

namespace com.seldelix.reader.presentation.localization
{
	public class TBUserMessages
	{
		public TBUserMessages ()
		{
			
		}
        // Epub 
        public static string EPUB_CHECK_FAILED_WRONG_FILE_EXTENSION = "Wrong file extension.";
        public static string EPUB_CHECK_FAILED_CAN_NOT_READ_HEADER = "Can not read header.";
        public static string EPUB_CHECK_FAILED_CORRUPTED_ZIP_HEADER = "Corrupted ZIP header.";
        public static string EPUB_CHECK_FAILED_MIMETYPE_ENTRY_MISSING = "Mimetype entry missing or not the first in archive.";
        public static string EPUB_CHECK_FAILED_MIMETYPE_WRONG_TYPE = "Wrong mimetype.";

        // API
        public static string WEB_REQUEST_WAS_NULL = "WebRequest returned nulL!";
        public static string WEB_RESPONSE_WAS_NULL = "WebResponse returned null!";
        /// <summary>
        /// Ends with a colon and a space so that a status code can be appended, giving for example
        /// WebResponse returned code: 404.
        /// </summary>
        public static string WEB_RESPONSE_RETURNED_CODE = "WebResponse returned code: ";
        public static string POST_REQUEST_WAS_NULL = "PostRequest was null or wrong type!";
        public static string DOWNLOAD_REQUEST_WAS_NULL = "DownloadRequest was null or wrong type!";
        public static string NM_REQUEST_WAS_NULL = "NMRequest was null!";

        // Picturebook
        public static string HTML_OBJ_OR_PICTUREBOOK_SCENE_WAS_NULL = "HTML-Object or Scene was null!";
        public static string HTML_HEAD_WAS_NULL = "HTML-Head was null!";
        public static string HTML_BODY_WAS_NULL = "HTML-Body was null!";
        public static string SCENE_OBJECTS_WERE_NULL = "No Objects found in scene!";
        public static string FRAME_DIV_WAS_NULL = "Frame div was null!";
        public static string FRAME_OR_FRAME_DIV_WAS_NULL = "Frame or frame div was null!";

        // Tasks
        public static string UNZIP_TASK_WAS_NULL = "UnzipTask was null or wrong Type!";
        public static string ZIP_FILE_NOT_FOUND = "Zipfile does not exist!";
        public static string TB_BOOK_DETAILS_PARSE_TASK_WAS_NULL = "TBBookDetailsParseTask was null or wrong Type!";
        public static string TB_PICTUREBOOK_SCENE_PARSE_TASK_WAS_NULL = "TBPicturebookSceneParseTask was null or wrong Type!";

        // Inner model
        public static string CONTENT_OPF_FILE_MISSING = "Path to content.opf returned null!";
        public static string PARSING_CONTENT_OPF_FAILED = "Parsing content.opf failed!";

        // Common
        public static string METHOD_INPUT_WAS_NULL = "One or more input parameter was null!";
        public static string BOOK_DETAILS_WERE_NULL = "BookDetails object was null!";

        // Animations
        public static string INVALID_SCENE_NUMBER = "The scene number you provided is invalid!";
        public static string NO_ANIMATIONS_FOUND = "No animations found!";
    }
}
