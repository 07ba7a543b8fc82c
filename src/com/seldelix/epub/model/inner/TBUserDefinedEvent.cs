/*
 * Converts one event of a user-defined logic object into a TBUserDefinedEvent and attaches its
 * actions, each converted by TBUserDefinedAction, in XML order.
 */
using System;
using UnityEngine;

using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.xml;
using com.next.utils;

namespace com.seldelix.epub.model.inner {
    public class TBUserDefinedEvent : TBEvent {
        
        public TBUserDefinedEvent() {
        }
        
        // .... P R o P E R T I e S ....................................................................
        
        public string EventID 
		{ 
			get;
            set;
        }
        
        public string Flags 
		{ 
			get;
            set;
        }
        
        // .... O V E R R I D E .........................................................................
        
        
        public override string ToString() {
            return base.ToString() + string.Format("[TBPredefinedEvent: EventID={0}, Flags={1}]", 
                    EventID, Flags);
        }
        
        public static TBUserDefinedEvent GetModelObjectFromXMLObject(
                logicPredefinedObjEvent xmlEvent) 
        {
            // IDs are trimmed of surrounding whitespace, so " tap1 " becomes "tap1", and a null ID
            // stays null instead of throwing. Flags is kept as the raw string, and Type comes from
            // TBEvent.eventTypeFromString.
            TBUserDefinedEvent modelEvent = new TBUserDefinedEvent() {
                OnObjectID		= (xmlEvent.onObject == null) ? null : xmlEvent.onObject.Trim(),
                Type			= TBEvent.eventTypeFromString(xmlEvent.type),
                EventID 		= (xmlEvent.id == null) ? null : xmlEvent.id.Trim(),		
                Flags			= xmlEvent.flags
            };
                        
            // An event with no action elements has a null action array and gets no actions.
            if (xmlEvent.action != null) {
                foreach (logicPredefinedObjEventAction action in xmlEvent.action) {
                    TBAction tmpAction = TBUserDefinedAction.GetModelObjectFromXMLObject(action);
                    // Actions is the inherited list; appending keeps the XML order of the action
                    // elements.
                    modelEvent.Actions.Add (tmpAction);
                }
            }
            return modelEvent;
        }
    }

}
