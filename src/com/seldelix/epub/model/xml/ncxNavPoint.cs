/*
 * Maps a navPoint entry of the NCX namespace for XmlSerializer: one content element, repeated
 * navLabel and child navPoint elements, and the id, playOrder and a attributes. Child entries are
 * typed as ncxNavPointNavPoint, a separate class, not as this one.
 */
namespace com.seldelix.epub.model.xml
{
    using System.Xml.Serialization;
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
    public class ncxNavPoint {
        
        private ncxNavPointContent contentField;
        
        private ncxNavPointNavLabel[] navLabelField;
        
        private ncxNavPointNavPoint[] navPointField;
        
        private string idField;
        
        private int playOrderField;
        
        private bool playOrderFieldSpecified;
        
        private string aField;
        
        /// <summary>
        /// This property has no XML attribute, so it maps to a child element named content.
        /// </summary>
        public ncxNavPointContent content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        /// <summary>
        /// Using XmlElement without a wrapper means each navLabel sits directly inside the entry;
        /// repeated elements fill the array in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("navLabel")]
        public ncxNavPointNavLabel[] navLabel {
            get {
                return this.navLabelField;
            }
            set {
                this.navLabelField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("navPoint")]
        public ncxNavPointNavPoint[] navPoint {
            get {
                return this.navPointField;
            }
            set {
                this.navPointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int playOrder {
            get {
                return this.playOrderField;
            }
            set {
                this.playOrderField = value;
            }
        }
        
        /// <summary>
        /// Follows XmlSerializer's Specified convention: playOrder is written only when this is
        /// true, and reading sets it true when the attribute is present. That lets a real 0 be told
        /// apart from a missing attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool playOrderSpecified {
            get {
                return this.playOrderFieldSpecified;
            }
            set {
                this.playOrderFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string a {
            get {
                return this.aField;
            }
            set {
                this.aField = value;
            }
        }
    }
}
