using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// META-INF/container.xml; only the first rootfile is used.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="urn:oasis:names:tc:opendocument:xmlns:container")]
	[XmlRoot(Namespace="urn:oasis:names:tc:opendocument:xmlns:container", IsNullable=false)]
	public class container {
		
		[XmlArrayItem("rootfile", IsNullable=false)]
		public containerRootfile[] rootfiles { get; set; }
		
		/// <summary>
		/// The OPF path of the first rootfile, joined to the epub folder with '/'.
		/// </summary>
		public string GetOpfFilePathRelativeTo(string epubFolder)
		{
			return epubFolder + "/" + rootfiles[0].fullpath;
		}
		
		public static container ParseContainerXmlFromFilePath(string filePath)
		{
			return xmlModelFile.Parse<container>(filePath, "ParseContainerXmlFromFilePath(string filePath)");
		}
	}
	
	[XmlType(AnonymousType=true, Namespace="urn:oasis:names:tc:opendocument:xmlns:container")]
	public class containerRootfile {
		
		[XmlAttribute("full-path")]
		public string fullpath { get; set; }
	}
}
