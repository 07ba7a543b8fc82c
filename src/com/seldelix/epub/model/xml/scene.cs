using System;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.localization;
using com.next.utils;
using com.next.errors;

namespace com.seldelix.epub.model.xml
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class scene {
        private decimal frameRateField;
        
        private string heightField;
        
        private string idField;
        
        private string imgField;
        
        private bool maskField;
        
        private string paging_backField;
        
        private string paging_forwardField;
        
        private string regionField;
        
        private bool wallsField;
        
        private string widthField;
        
        private animation[] animationsField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public decimal frameRate {
            get {
                return this.frameRateField;
            }
            set {
                this.frameRateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string height {
            get {
                return this.heightField;
            }
            set {
                this.heightField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="NCName")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="NCName")]
        public string img {
            get {
                return this.imgField;
            }
            set {
                this.imgField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool mask {
            get {
                return this.maskField;
            }
            set {
                this.maskField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="NCName")]
        public string paging_back {
            get {
                return this.paging_backField;
            }
            set {
                this.paging_backField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="NCName")]
        public string paging_forward {
            get {
                return this.paging_forwardField;
            }
            set {
                this.paging_forwardField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string region {
            get {
                return this.regionField;
            }
            set {
                this.regionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool walls {
            get {
                return this.wallsField;
            }
            set {
                this.wallsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string width {
            get {
                return this.widthField;
            }
            set {
                this.widthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public animation[] animations {
            get {
                return this.animationsField;
            }
            set {
                this.animationsField = value;
            }
        }
        
        public scene ()
        {
        }
        
        public static scene ParseAnimationSceneFromFilePath (string filePath)
        {
            if (filePath != null) {
                using(FileReadStream fileReadStream = new FileReadStream(filePath))
                {
                    XmlReaderSettings xmlReaderSettings = new XmlReaderSettings () { DtdProcessing = DtdProcessing.Ignore, 
                                                                                     XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(fileReadStream, xmlReaderSettings))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(scene));           
                        return (scene)serializer.Deserialize(reader);
                    }
                }
            }
            throw new NMError (ERR_TYPE.OBJECT_IS_NULL, TBUserMessages.METHOD_INPUT_WAS_NULL, 
                               "ParseAnimationFromFile(string filePath)");
        }
    }
}
