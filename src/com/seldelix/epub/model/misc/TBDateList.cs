using System.Collections.Generic;

namespace com.seldelix.epub.model.misc {
    /// <summary>
    /// Named group of date ranges. Dates starts empty, never null, unless it is reassigned.
    /// </summary>
    public class TBDateList {

        public TBDateList() {
            Dates = new List<TBDate>();
        }

        // .... P R o P E R T I e S ....................................................................

		public string DateId {
			get;
			set;
		}

		public List<TBDate> Dates
        {
            get;
            set;
        }
        
        // .... O V E R R I D E .........................................................................

        /// <summary>
        /// Converts the date list object to string.
        /// </summary>
        /// <returns>The date list object as string.</returns>
        public override string ToString() {
			return string.Format("[TBDateList: DateId={0}, Dates={1}]", DateId, Dates);
        }

    }
}
