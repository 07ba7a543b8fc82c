using System.IO;
using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// A page's narration: par items (text fragment + audio clip), optionally grouped in seq.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	[XmlRoot(Namespace="http://www.w3.org/ns/SMIL", IsNullable=false)]
	public class smil {
		
		/// <summary>
		/// Typed as object, so head's content is not mapped onto the model.
		/// </summary>
		public object head { get; set; }
		
		public smilBody body { get; set; }
		
		[XmlArrayItem("oskar_clip", IsNullable=false)]
		public smilOskar_clip[] oskar_clips { get; set; }
		
		/// <summary>
		/// Read as decimal, so a non-numeric version makes deserialization throw.
		/// </summary>
		[XmlAttribute()]
		public decimal version { get; set; }
		
		[XmlAttribute()]
		public string profile { get; set; }
		
		/// <summary>
		/// Null when the file does not exist: a page without narration has no smil.
		/// </summary>
		public static smil ParseSmilFromFilePath(string filePath)
		{
			// A null path skips this check and reaches Parse, which throws; only a missing file
			// returns null.
			if (filePath != null && !File.Exists(filePath))
			{
				return null;
			}
			return xmlModelFile.Parse<smil>(filePath, "ParseSmilFromFilePath(string filePath)");
		}
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBody {
		
		[XmlElement("par")]
		public smilBodyPar[] par { get; set; }
		
		/// <summary>
		/// par and seq land in separate arrays, so their order relative to each other is not kept.
		/// </summary>
		[XmlElement("seq")]
		public smilBodySeq[] seq { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodyPar {
		
		public smilBodyParText text { get; set; }
		
		public smilBodyParAudio audio { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodyParText {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodyParAudio {
		
		[XmlAttribute()]
		public string src { get; set; }
		
		/// <summary>
		/// Clip times stay strings exactly as written; nothing here parses them.
		/// </summary>
		[XmlAttribute()]
		public string clipBegin { get; set; }
		
		[XmlAttribute()]
		public string clipEnd { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeq {
		
		/// <summary>
		/// par and seq children share one array in document order; each entry is a smilBodySeqPar
		/// or a smilBodySeqSeq, so readers test its type.
		/// </summary>
		[XmlElement("par", typeof(smilBodySeqPar))]
		[XmlElement("seq", typeof(smilBodySeqSeq))]
		public object[] Items { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqPar {
		
		public smilBodySeqParText text { get; set; }
		
		public smilBodySeqParAudio audio { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqParText {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqParAudio {
		
		[XmlAttribute()]
		public string src { get; set; }
		
		[XmlAttribute()]
		public string clipBegin { get; set; }
		
		[XmlAttribute()]
		public string clipEnd { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeq {
		
		/// <summary>
		/// Same mixed list one level deeper, with its own pair of classes.
		/// </summary>
		[XmlElement("par", typeof(smilBodySeqSeqPar))]
		[XmlElement("seq", typeof(smilBodySeqSeqSeq))]
		public object[] Items { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeqPar {
		
		public smilBodySeqSeqParText text { get; set; }
		
		public smilBodySeqSeqParAudio audio { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeqParText {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeqSeq {
		
		/// <summary>
		/// The third level binds only par; a seq at this depth is skipped by the serializer.
		/// </summary>
		[XmlElement("par")]
		public smilBodySeqSeqSeqPar[] par { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeqSeqPar {
		
		public smilBodySeqSeqSeqParText text { get; set; }
		
		public smilBodySeqSeqSeqParAudio audio { get; set; }
	}
	
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilBodySeqSeqSeqParText {
		
		[XmlAttribute()]
		public string src { get; set; }
	}
	
	/// <summary>
	/// A clip of the oskar extension; content_id ends with the language code it belongs to.
	/// </summary>
	[XmlType(AnonymousType=true, Namespace="http://www.w3.org/ns/SMIL")]
	public class smilOskar_clip {
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string content_id { get; set; }
		
		[XmlAttribute()]
		public string html { get; set; }
		
		[XmlAttribute()]
		public string audioFile { get; set; }
		
		[XmlAttribute()]
		public string clipBegin { get; set; }
		
		[XmlAttribute()]
		public string clipEnd { get; set; }
	}
}
