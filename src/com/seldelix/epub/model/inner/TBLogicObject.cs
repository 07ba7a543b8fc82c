/*
 * Groups a logic object's events, converted in document order from the deserialized element, and
 * offers a lookup for the first action that targets a chapter.
 */
using System;
using System.Collections.Generic;

namespace com.seldelix.epub.model.inner
{
	public class TBLogicObject
	{
		public TBLogicObject ()
		{
			this.Events = new List<TBEvent> ();
		}
		
		#region Properties
		public string LogicObjectID { get; set; }
		public List<TBEvent> Events { get; set; }
		/// <summary>
		/// Scans the events in order, and each event's actions in order, then returns the first
		/// action whose ToChapter is not -1, or null if there is none.
		/// </summary>
		public TBAction FirstChangePageAction
		{
			get{
				TBAction resultAction = null;
				foreach(TBEvent evt in this.Events)
				{
					foreach(TBAction act in evt.Actions)
					{
						if(act.ToChapter != -1){
							resultAction = act;
							// This break leaves only the action loop. The check below stops the
							// event loop once a match is found.
							break;
						}
					}
					if(resultAction != null)
					{
						break;
					}
				}
				return resultAction;
			}
		}
		#endregion
		
		public override string ToString ()
		{
			return string.Format ("[TBActionObject: ActionObjectID={0}, EventList={1}]", LogicObjectID, Events);
		}

		#region Class Methods
		public static TBLogicObject GetModelObjectFromXMLObject(xml.logicObj xmlAction)
		{
			TBLogicObject resultModelObject = new TBLogicObject ();
			resultModelObject.LogicObjectID = xmlAction.id?.Trim ();
			// The event array is iterated directly, so the element must carry an event array.
			foreach(xml.logicObjEvent xmlEvent in xmlAction.@event)
			{
				TBEvent evt = TBEvent.GetModelObjectFromXMLObject(xmlEvent);
				resultModelObject.Events.Add (evt);
			}
			return resultModelObject;
		}
		#endregion
	}
}
