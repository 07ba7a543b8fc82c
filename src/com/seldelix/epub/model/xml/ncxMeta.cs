/*
 * Maps a meta element of the NCX namespace for XmlSerializer. Each of the seven public properties
 * is bound to an XML attribute and stored as a raw string, with no checks or conversion. The type
 * is marked anonymous, so it describes the inline content of an enclosing element rather than a
 * named schema type. When reading, an attribute that is absent from the XML leaves its property
 * null. When writing, a null property produces no attribute.
 */
namespace com.seldelix.epub.model.xml
{
    using System.Xml.Serialization;
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
    public class ncxMeta {
        
        /// <summary>
        /// Backing fields for the properties below; each is read and written only through its
        /// matching property.
        /// </summary>
        private string nameField;
        
        private string contentField;
        
        private string soundField;
        
        private string iconField;
        
        private string optionField;
        
        private string propertyField;
        
        private string aboutField;
        
        /// <summary>
        /// No explicit name is given, so each attribute name comes from its property name; renaming
        /// a property changes the XML it reads and writes.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string content {
            get {
                return this.contentField;
            }
            set {
                this.contentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sound {
            get {
                return this.soundField;
            }
            set {
                this.soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon {
            get {
                return this.iconField;
            }
            set {
                this.iconField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string option {
            get {
                return this.optionField;
            }
            set {
                this.optionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string property {
            get {
                return this.propertyField;
            }
            set {
                this.propertyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string about {
            get {
                return this.aboutField;
            }
            set {
                this.aboutField = value;
            }
        }
    }
}
