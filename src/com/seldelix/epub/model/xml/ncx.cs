using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// toc.ncx: the head metas (reader configuration and games), title, author and the navMap.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	[XmlRoot(Namespace="http://www.daisy.org/z3986/2005/ncx/", IsNullable=false)]
	public class ncx {
		
		[XmlArrayItem("meta", IsNullable=false)]
		public ncxMeta[] head { get; set; }
		
		public ncxDocTitle docTitle { get; set; }
		
		public ncxDocAuthor docAuthor { get; set; }
		
		[XmlArrayItem("navPoint", IsNullable=false)]
		public ncxNavPoint[] navMap { get; set; }
		
		public static ncx ParseNCXFromFilePath(string filePath)
		{
			return xmlModelFile.Parse<ncx>(filePath, "ParseNCXFromFilePath(string filePath)");
		}
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	public class ncxDocTitle {
		
		public string text { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	public class ncxDocAuthor {
		
		public string text { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	public class ncxNavPointContent {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	public class ncxNavPointNavLabel {
		
		public string text { get; set; }
	}
	
	/// <summary>
	/// A nested navPoint; only top-level entries make the table of contents, so nothing is read here.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.daisy.org/z3986/2005/ncx/")]
	public class ncxNavPointNavPoint {
	}
}
