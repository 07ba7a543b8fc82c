/*
 * Reads the repeat count of a steps element into a TBSteps, either from a deserialized steps
 * object or by walking the attributes of an XmlTextReader on that element.
 */
using System;
using System.Xml;
using UnityEngine;

using com.seldelix.epub.model.xml;
using com.next.utils;

namespace com.seldelix.epub.model.inner {

    public class TBSteps {
        
        public TBSteps() {
        }
        
        // .... P R o P E R T I e S ....................................................................

        public int Repeat {
            get;
            set;
        }
        
        
        // .... O V E R R I D E .........................................................................
        
        public override string ToString() {
            return string.Format("[TBSteps(base) Repeat={0}]", 
                    Repeat);
        }
        

        // .... M e T H o D S ..........................................................................
                
        
        public static TBSteps GetModelObjectFromXMLObject(
                steps xmlSteps) 
        {           
            TBSteps tmpStepObject = new TBSteps();
                                    
            // 0 is passed as the conversion fallback for repeat.
            tmpStepObject.Repeat	= XMLUtils.ConvertStrToInt(xmlSteps.repeat, 0);
            return tmpStepObject;
        }
        
        
        public static TBSteps GetModelObjectFromXMLObject(XmlTextReader reader) {
			TBSteps stepsObject = new TBSteps();
            try {

                // Walks every attribute of the current node; only "repeat", compared
                // case-sensitively, is read, and an empty value sets 0.
                while(reader.MoveToNextAttribute()) {
	                if (reader.Name.Equals("repeat")) {

		                if (!String.IsNullOrEmpty(reader.Value)) {
			                stepsObject.Repeat = int.Parse(reader.Value);
		                } else {
			                stepsObject.Repeat = 0;
		                }
	                }

                }

			} 	catch(System.Exception e) {
				// A value int.Parse rejects, such as "two", is logged, and the object is returned
				// with Repeat left at 0.
				Debug.LogException(e);
			}
            return stepsObject;
        }
    }
}
