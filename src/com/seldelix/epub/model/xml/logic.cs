using System.Xml.Serialization;

namespace com.seldelix.epub.model.xml
{
	/// <summary>
	/// anim/logic.lxml: the hint settings (attributes), the predefined objects and the logic
	/// objects that link touches to animations and sounds.
	/// </summary>
	[XmlType(AnonymousType=true)]
	[XmlRoot(Namespace="", IsNullable=false)]
	public class logic {
		
		public logicPredefined predefined { get; set; }
		
		/// <summary>
		/// obj elements sit directly under logic, without a wrapper.
		/// </summary>
		[XmlElement("obj")]
		public logicObj[] obj { get; set; }
		
		[XmlAttribute()]
		public string hint_animation { get; set; }
		
		[XmlAttribute()]
		public string hint_image { get; set; }
		
		[XmlAttribute()]
		public string hint_during_animation { get; set; }
		
		[XmlAttribute()]
		public string hint_fade { get; set; }
		
		[XmlAttribute()]
		public string hint_resize { get; set; }
		
		[XmlAttribute()]
		public string hint_scale { get; set; }
		
		/// <summary>
		/// Numeric hint attributes default to 0 when absent; a non-numeric value makes
		/// XmlSerializer reject the whole file.
		/// </summary>
		[XmlAttribute()]
		public decimal hint_delay { get; set; }
		
		[XmlAttribute()]
		public decimal hint_duration { get; set; }
		
		[XmlAttribute()]
		public decimal hint_initial_wait { get; set; }
		
		[XmlAttribute()]
		public decimal hint_postpone_wait { get; set; }
		
		[XmlAttribute()]
		public decimal hint_wait { get; set; }
		
		/// <summary>
		/// hint_repeat must be an integer; a decimal point fails the parse.
		/// </summary>
		[XmlAttribute()]
		public int hint_repeat { get; set; }
		
		/// <summary>
		/// The root logic element must carry no namespace, matching the empty XmlRoot namespace.
		/// </summary>
		public static logic ParseLogicFromFilePath(string filePath)
		{
			return xmlModelFile.Parse<logic>(filePath, "ParseLogicFromFilePath(string filePath)");
		}
	}
	
	[XmlType(AnonymousType=true)]
	public class logicPredefined {
		
		/// <summary>
		/// The obj items sit in a wrapper element named objects inside predefined.
		/// </summary>
		[XmlArrayItem("obj", IsNullable=false)]
		public logicPredefinedObj[] objects { get; set; }
	}
	
	[XmlType(AnonymousType=true)]
	public class logicPredefinedObj {
		
		[XmlElement("event")]
		public logicPredefinedObjEvent[] @event { get; set; }
		
		/// <summary>
		/// Both wrappers, obstacles and targets, hold items named obstacle; only the wrapper
		/// decides which array receives an item.
		/// </summary>
		[XmlArrayItem("obstacle", IsNullable=false)]
		public logicPredefinedObjObstacle[] obstacles { get; set; }
		
		[XmlArrayItem("obstacle", IsNullable=false)]
		public logicPredefinedObjObstacle1[] targets { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string debug_animations { get; set; }
		
		[XmlAttribute()]
		public string dates { get; set; }
		
		[XmlAttribute()]
		public string enable_hint { get; set; }
		
		[XmlAttribute()]
		public string enable_hint_when_transparent { get; set; }
		
		[XmlAttribute()]
		public string hint_position { get; set; }
		
		[XmlAttribute()]
		public string transparent_touch { get; set; }
		
		/// <summary>
		/// Absent leaves 0, like the numeric hint attributes.
		/// </summary>
		[XmlAttribute()]
		public decimal fraction { get; set; }
	}
	
	[XmlType(AnonymousType=true)]
	public class logicPredefinedObjEvent {
		
		[XmlElement("action")]
		public logicPredefinedObjEventAction[] action { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string onObject { get; set; }
		
		[XmlAttribute()]
		public string type { get; set; }
		
		[XmlAttribute()]
		public string flags { get; set; }
	}
	
	[XmlType(AnonymousType=true)]
	public class logicPredefinedObjEventAction {
		
		/// <summary>
		/// All action attributes are kept as text; none is converted here.
		/// </summary>
		[XmlAttribute()]
		public string animation { get; set; }
		
		[XmlAttribute()]
		public string become_free { get; set; }
		
		[XmlAttribute()]
		public string elasticity { get; set; }
		
		[XmlAttribute()]
		public string friction { get; set; }
		
		[XmlAttribute()]
		public string gravity { get; set; }
		
		[XmlAttribute()]
		public string loop_sound { get; set; }
		
		[XmlAttribute()]
		public string new_image { get; set; }
		
		[XmlAttribute()]
		public string parent { get; set; }
		
		[XmlAttribute()]
		public string sound { get; set; }
		
		[XmlAttribute()]
		public string stop_animation { get; set; }
		
		[XmlAttribute()]
		public string stop_object { get; set; }
		
		[XmlAttribute()]
		public string stop_sound { get; set; }
		
		[XmlAttribute()]
		public string to_anchor { get; set; }
		
		[XmlAttribute()]
		public string to_chapter { get; set; }
	}
	
	/// <summary>
	/// An obstacle under obstacles.
	/// </summary>
	[XmlType(AnonymousType=true)]
	public class logicPredefinedObjObstacle {
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string @event { get; set; }
	}
	
	/// <summary>
	/// An obstacle under targets.
	/// </summary>
	[XmlType(AnonymousType=true)]
	public class logicPredefinedObjObstacle1 {
		
		[XmlAttribute()]
		public string id { get; set; }
		
		[XmlAttribute()]
		public string @event { get; set; }
	}
	
	[XmlType(AnonymousType=true)]
	public class logicObj {
		
		/// <summary>
		/// Unlike predefined events, these carry no id or flags attribute.
		/// </summary>
		[XmlElement("event")]
		public logicObjEvent[] @event { get; set; }
		
		[XmlAttribute()]
		public string id { get; set; }
	}
	
	[XmlType(AnonymousType=true)]
	public class logicObjEvent {
		
		[XmlElement("action")]
		public logicObjEventAction[] action { get; set; }
		
		[XmlAttribute()]
		public string onObject { get; set; }
		
		[XmlAttribute()]
		public string type { get; set; }
	}
	
	/// <summary>
	/// Names the image attribute image, where the predefined action uses new_image; the other
	/// shared names match.
	/// </summary>
	[XmlType(AnonymousType=true)]
	public class logicObjEventAction {
		
		[XmlAttribute()]
		public string animation { get; set; }
		
		[XmlAttribute()]
		public string image { get; set; }
		
		[XmlAttribute()]
		public string loop_sound { get; set; }
		
		[XmlAttribute()]
		public string sound { get; set; }
		
		[XmlAttribute()]
		public string to_anchor { get; set; }
		
		[XmlAttribute()]
		public string to_chapter { get; set; }
	}
}
