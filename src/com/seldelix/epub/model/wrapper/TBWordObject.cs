namespace com.seldelix.epub.model.wrapper
{
    /// <summary>
    /// Basic word knowledge for TBPicturebook used in textblade
    /// </summary>
    public class TBWordObject
    {
        /// <summary>
        /// Id and text of one word.
        /// </summary>
        public string WordID { get; set; }
        
        public string WordText { get; set; }
        public TBWordObject ()
        {
        }
    }
}
