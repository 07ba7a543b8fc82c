using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// The OPF package: metadata (Dublin Core elements and meta), manifest and spine.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	[XmlRoot(Namespace="http://www.idpf.org/2007/opf", IsNullable=false)]
	public class package {
		
		/// <summary>
		/// Each part is null when its element is missing, so callers check before use.
		/// </summary>
		public packageMetadata metadata { get; set; }
		
		public packageManifest manifest { get; set; }
		
		public packageSpine spine { get; set; }
		
		public static package ParseContentOPFFromFilePath(string filePath)
		{
			return xmlModelFile.Parse<package>(filePath, "ParseContentOPFFromFilePath(string filePath)");
		}
	}
	
	/// <summary>
	/// The dc elements bind only in the Dublin Core namespace; meta stays in the OPF namespace.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageMetadata {
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string title { get; set; }
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string creator { get; set; }
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string description { get; set; }
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string date { get; set; }
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string language { get; set; }
		
		[XmlElement(Namespace="http://purl.org/dc/elements/1.1/")]
		public string rights { get; set; }
		
		/// <summary>
		/// The meta elements sit directly in metadata with no wrapper; with none the array stays
		/// null, not empty.
		/// </summary>
		[XmlElement("meta")]
		public packageMetadataMeta[] meta { get; set; }
	}
	
	/// <summary>
	/// An EPUB 2 meta (name, content) or an EPUB 3 meta (property, text).
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageMetadataMeta {
		
		[XmlAttribute()]
		public string name { get; set; }
		
		[XmlAttribute()]
		public string content { get; set; }
		
		[XmlAttribute()]
		public string property { get; set; }
		
		/// <summary>
		/// Holds the element's text, which EPUB 3 metas carry; EPUB 2 metas use content instead.
		/// </summary>
		[XmlText()]
		public string Value { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageManifest {
		
		[XmlElement("item")]
		public packageManifestItem[] item { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageManifestItem {
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string href { get; set; }
		
		/// <summary>
		/// The XML name has a hyphen, so it is mapped onto a C# name explicitly.
		/// </summary>
		[XmlAttribute("media-type")]
		public string mediatype { get; set; }
		
		[XmlAttribute("media-overlay")]
		public string mediaoverlay { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageSpine {
		
		/// <summary>
		/// Names the manifest item id of the NCX file.
		/// </summary>
		[XmlAttribute()]
		public string toc { get; set; }
		
		/// <summary>
		/// Itemrefs keep document order, which is the reading order.
		/// </summary>
		[XmlElement("itemref")]
		public packageSpineItemref[] itemref { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.idpf.org/2007/opf")]
	public class packageSpineItemref {
		
		/// <summary>
		/// Refers to a manifest item id, not to a path.
		/// </summary>
		[XmlAttribute()]
		public string idref { get; set; }
	}
}
