/*
 * Maps the root settings element, in no namespace, for XmlSerializer: server elements sit directly
 * under the root, while interval items are wrapped in an updating element.
 */
using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true), 
     System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class settings {
    
        private settingsServer[] serverField;
    
        private settingsInterval[] updatingField;
    
        [System.Xml.Serialization.XmlElementAttribute("server")]
        public settingsServer[] server {
            get {
                return this.serverField;
            }
            set {
                this.serverField = value;
            }
        }
    
        /// <summary>
        /// IsNullable=false means null entries are not written with an xsi:nil marker.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("interval", IsNullable=false)]
        public settingsInterval[] updating {
            get {
                return this.updatingField;
            }
            set {
                this.updatingField = value;
            }
        }
    }

}
