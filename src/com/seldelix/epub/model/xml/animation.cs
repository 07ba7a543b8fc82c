using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// An animation of an anim/&lt;page&gt;.xml scene: the objects it moves, each with steps of frames.
	/// The live parser streams these files (TBAnimationScene); these types serve the scene overloads.
	/// </summary>
	[XmlRoot(Namespace="", IsNullable=false)]
	public class animation {
		
		[XmlElement("object")]
		public @object[] @object { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string type { get; set; }
		
		[XmlAttribute()]
		public string sound { get; set; }
		
		[XmlAttribute()]
		public string loop_sound { get; set; }
		
		[XmlAttribute()]
		public string repeat { get; set; }
		
		[XmlAttribute()]
		public string onObject { get; set; }
		
		[XmlAttribute()]
		public string lang { get; set; }
		
		[XmlAttribute()]
		public string relative { get; set; }
	}
	
	[XmlRoot(Namespace="", IsNullable=false)]
	public class @object {
		
		[XmlElement("steps")]
		public steps[] steps { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string img { get; set; }
		
		[XmlAttribute()]
		public decimal anchor_x { get; set; }
		
		[XmlAttribute()]
		public decimal anchor_y { get; set; }
	}
	
	[XmlRoot(Namespace="", IsNullable=false)]
	public class steps {
		
		[XmlElement("frames")]
		public frames[] frames { get; set; }
		
		[XmlAttribute()]
		public string repeat { get; set; }
	}
	
	[XmlRoot(Namespace="", IsNullable=false)]
	public class frames {
		
		[XmlElement("frame")]
		public frame[] frame { get; set; }
		
		[XmlAttribute()]
		public decimal rate { get; set; }
		
		[XmlAttribute()]
		public string relative { get; set; }
	}
	
	/// <summary>
	/// p = "x y", r = degrees, s = "sx sy", a = alpha; an absent value is taken from the frame before.
	/// </summary>
	[XmlRoot(Namespace="", IsNullable=false)]
	public class frame {
		
		[XmlAttribute()]
		public string p { get; set; }
		
		[XmlAttribute()]
		public string r { get; set; }
		
		[XmlAttribute()]
		public string s { get; set; }
		
		[XmlAttribute()]
		public string a { get; set; }
	}
}
