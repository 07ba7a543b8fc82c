namespace com.seldelix.epub.model.misc {
    /// <summary>
    /// One date range as raw strings, with an exclusion list. Nothing here parses or validates
    /// them.
    /// </summary>
    public class TBDate {

        public TBDate() {
        }

        // .... P R o P E R T I e S ....................................................................

        public string Begin
        {
            get;
            set;
        }
        
        public string End
        {
            get;
            set;
        }

        public string Exclude
        {
            get;
            set;
        }

        // .... O V E R R I D E .........................................................................

        /// <summary>
        /// Converts the date object to string.
        /// </summary>
        /// <returns>The date object as string.</returns>
        public override string ToString() {
            return string.Format("[TBDate: Begin={0}, End={1}, Exclude={2}]",
                                 Begin, End, Exclude);
        }

    }
}
