/*
 * Converts a deserialized event into the ID of the object it targets, an event type, and the
 * ordered list of actions it triggers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.epub;

namespace com.seldelix.epub.model.inner
{
	public class TBEvent
	{
		public TBEvent ()
		{
			this.Actions = new List<TBAction>();
		}
		
		#region Properties
		public string  OnObjectID { get; set; }
		public TBEventType Type { get; set; }
		public List<TBAction> Actions{ get; set; }
		#endregion
		
		public override string ToString ()
		{
			return string.Format ("[TBEvent(base): OnObjectID={0}, Type={1}, ActionList={2}]", OnObjectID, Type, Actions);
		}
		
		#region Class Methods
		public static TBEvent GetModelObjectFromXMLObject(xml.logicObjEvent xmlEvent)
		{
			TBEvent resultModelObject 	  = new TBEvent ();
			resultModelObject.OnObjectID  = xmlEvent.onObject?.Trim();
			resultModelObject.Type        = eventTypeFromString(xmlEvent.type);
			// An event with no action elements has a null action array and gets no actions.
			foreach(xml.logicObjEventAction xmlAction in xmlEvent.action ?? new xml.logicObjEventAction[0])
			{
				// Actions are converted one by one and keep their document order.
				TBAction action = TBAction.GetModelObjectFromXmlObject(xmlAction);
				resultModelObject.Actions.Add(action);
			}
			return resultModelObject;
		}
		
		/// <summary>
		/// Matching is exact and case-sensitive. "touch" maps to TOUCH and "attach" to ATTACH,
		/// while anything else maps to START, including "Touch" and null.
		/// </summary>
		protected static TBEventType eventTypeFromString(string eventTypeString){
			TBEventType resultType;
			switch(eventTypeString){
				case   "touch":resultType = TBEventType.TOUCH;	break;
				case  "attach":
				resultType = TBEventType.ATTACH; break;
				default:
				resultType = TBEventType.START;	break;
			}
			return resultType;
		}
		#endregion
	}
}
