/*
 * Maps an audio element of the SMIL namespace for XmlSerializer, with src, clipBegin and clipEnd
 * bound as attributes of the same names.
 */
using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
    public class smilBodySeqSeqSeqParAudio {
    
        private string srcField;
    
        private string clipBeginField;
    
        private string clipEndField;
    
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string src {
            get {
                return this.srcField;
            }
            set {
                this.srcField = value;
            }
        }
    
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string clipBegin {
            get {
                return this.clipBeginField;
            }
            set {
                this.clipBeginField = value;
            }
        }
    
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string clipEnd {
            get {
                return this.clipEndField;
            }
            set {
                this.clipEndField = value;
            }
        }
    }
}
