using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// A picture-book page: body/div[0] is the page frame, its child divs are the overlays.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	[XmlRoot(Namespace="http://www.w3.org/1999/xhtml", IsNullable=false)]
	public class html {
		
		public htmlHead head { get; set; }
		
		public htmlBody body { get; set; }
		
		public static html ParseHTMLFromFilePath(string filePath)
		{
			return xmlModelFile.Parse<html>(filePath, "ParseHTMLFromFilePath(string filePath)");
		}
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlHead {
		
		public string title { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBody {
		
		[XmlElement("div")]
		public htmlBodyDiv[] div { get; set; }
	}
	
	/// <summary>
	/// The page frame; all attributes are kept as text and parsed by TBPicturebookScene.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDiv {
		
		public htmlBodyDivImg img { get; set; }
		
		[XmlElement("div")]
		public htmlBodyDivDiv[] div { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string position { get; set; }
		
		[XmlAttribute()]
		public string region { get; set; }
		
		[XmlAttribute()]
		public string flags { get; set; }
		
		[XmlAttribute()]
		public string mask { get; set; }
		
		[XmlAttribute()]
		public string style { get; set; }
		
		[XmlAttribute()]
		public string textblademaxheight { get; set; }
		
		[XmlAttribute()]
		public string textbladescenecenter { get; set; }
		
		[XmlAttribute()]
		public string textbladeisvisible { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivImg {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	/// <summary>
	/// An overlay div. id1 and class1 are the renamed "id" and "class" (class = the overlay kind);
	/// @class holds the language tag, read from the lang attribute (e.g. lang="langde").
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivDiv {
		
		public htmlBodyDivDivImg img { get; set; }
		
		public htmlBodyDivDivP p { get; set; }
		
		[XmlAttribute("id")]
		public string id1 { get; set; }
		
		[XmlAttribute("class")]
		public string class1 { get; set; }
		
		[XmlAttribute("lang")]
		public string @class { get; set; }
		
		[XmlAttribute()]
		public string size { get; set; }
		
		[XmlAttribute()]
		public string position { get; set; }
		
		[XmlAttribute()]
		public string anchor { get; set; }
		
		[XmlAttribute()]
		public string scale { get; set; }
		
		[XmlAttribute()]
		public decimal rotation { get; set; }
		
		/// <summary>
		/// Fully opaque when the attribute is absent.
		/// </summary>
		[XmlAttribute()]
		public decimal opacity { get; set; } = 1m;
		
		[XmlAttribute()]
		public string highlightcolor { get; set; }
		
		[XmlAttribute()]
		public string scroll { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivDivImg {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	/// <summary>
	/// The text of a text overlay, in document order: strings, span (a word to highlight) and br.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivDivP {
		
		[XmlElement("br", typeof(htmlBodyDivDivPBR))]
		[XmlElement("span", typeof(htmlBodyDivDivPSpan))]
		[XmlText(typeof(string))]
		public object[] Items { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string style { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivDivPSpan {
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlText()]
		public string Value { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/1999/xhtml")]
	public class htmlBodyDivDivPBR {
	}
}
