/*
 * Describes one file entry of an EPUB package by id, path, media type and media overlay. Entries
 * sort by file path.
 */
using System;

namespace com.seldelix.epub.model.wrapper
{
    public class TBEpubFile : IComparable <TBEpubFile>
    {
        
        public static string NO_ID = "No id defined";
        public static string NO_MEDIA_OVERLAY = "No media overlay defined";
        public string ItemID { get; set; }

        public string ItemFilePath { get; set; }
        
        public string ItemMediaType { get; set; }
        
        public string ItemMediaOverlay { get; set; }

        public TBEpubFile (String id, String filePath, String mediaType, 
                              String mediaOverlay)
        {
            ItemID = id;
            ItemFilePath = filePath;
            ItemMediaType = mediaType;
            ItemMediaOverlay = mediaOverlay;
        }
        
        public TBEpubFile ()
        {

        }
        
        public override string ToString ()
        {
            return string.Format ("[TBEpubFile: ItemID={0}, ItemHref={1}, ItemMediaType={2}, ItemMediaOverlay={3}]", ItemID, ItemFilePath, ItemMediaType, ItemMediaOverlay);
        }
        
        /// <summary>
        /// Orders by ItemFilePath with string.CompareTo, which compares culture-sensitively and
        /// requires both paths to be non-null.
        /// </summary>
        public int CompareTo (TBEpubFile compareToFile)
        {
            return this.ItemFilePath.CompareTo(compareToFile.ItemFilePath);
        }
    }
}
