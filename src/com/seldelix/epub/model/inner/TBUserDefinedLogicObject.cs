/*
 * Converts a logicPredefinedObj element into a TBUserDefinedLogicObject: scalar settings are read
 * in one initializer, hint_position is split into X and Y, and the nested events, obstacles and
 * targets are converted by their own model classes and attached. Events go into the inherited
 * Events list in XML order, while obstacles and targets are stored in dictionaries keyed by their
 * own IDs.
 */
using System;
using System.Globalization;
using UnityEngine;
using System.Collections.Generic;

using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.xml;
using com.next.utils;
using com.seldelix.epub.model.wrapper;

namespace com.seldelix.epub.model.inner {
    public class TBUserDefinedLogicObject : TBLogicObject {
        
        /// <summary>
        /// Both dictionaries are created here because GetModelObjectFromXMLObject adds to them
        /// directly.
        /// </summary>
        public TBUserDefinedLogicObject() {
			ObstacleList = new Dictionary<string, TBPredefinedObstacle> ();
			TargetList = new Dictionary<string, TBPredefinedTarget> ();
        }
        
        // .... P R o P E R T I e S ....................................................................
        
        public bool DebugAnimations 
		{ 
			get;
            set;
        }
        
        public string Dates 
		{ 
			get;
            set;
        }
        
        public bool EnableHint 
		{ 
			get;
            set;
        }
        
        public bool EnableHintWhenTransparent 
		{ 
			get;
            set;
        }
        
        /// <summary>
        /// Copied as a decimal straight from the XML object, with no conversion or fallback.
        /// </summary>
        public decimal Fraction 
		{ 
			get;
            set;
        }
        
        public decimal HintPositionX 
		{ 
			get;
            set;
        }
        
        public decimal HintPositionY 
		{ 
			get;
            set;
        }
        
        public bool TransparentTouch 
		{ 
			get;
            set;
        }
        
        // .... O V E R R I D E .........................................................................
        public override string ToString() {
            return base.ToString() + string.Format("[TBPredefinedActionObject: DebugAnimations={0}, Dates={1}, " +
                "EnableHint={2}, EnableHintWhenTransparent={3}, Fraction={4}, HintPositionX={5}, HintPositionY={6}, TransparentTouch={7}]", 
                    DebugAnimations, Dates, EnableHint, EnableHintWhenTransparent, Fraction, HintPositionX, HintPositionY, TransparentTouch);
        }
        
        
        //New dict items, specific to the 'predefined' kind
        public Dictionary<string, TBPredefinedObstacle> ObstacleList;
        /// <summary>
        /// Public fields rather than properties; TargetList is keyed by TargetID, as ObstacleList
        /// is by ObstacleID.
        /// </summary>
        public Dictionary<string, TBPredefinedTarget> TargetList;

        // .... M e T H o D S ..........................................................................
        
        
        public static TBUserDefinedLogicObject GetModelObjectFromXMLObject(
                logicPredefinedObj xmlAction) 
        {
            
            // Only LogicObjectID is trimmed; Dates is kept raw. Every boolean flag gets false as
            // its conversion fallback.
            TBUserDefinedLogicObject modelObj = new TBUserDefinedLogicObject() {
                LogicObjectID       = (xmlAction.id == null) ? null : xmlAction.id.Trim(),
                DebugAnimations		 = 	XMLUtils.ConvertStrToBool(xmlAction.debug_animations, false),
                Dates 				 = xmlAction.dates,
                EnableHint		 	 = 	XMLUtils.ConvertStrToBool(xmlAction.enable_hint, false),
                EnableHintWhenTransparent 		 = 	XMLUtils.ConvertStrToBool(xmlAction.enable_hint_when_transparent, false),
                Fraction 			 = 	xmlAction.fraction,
                TransparentTouch 	 = XMLUtils.ConvertStrToBool(xmlAction.transparent_touch, false)     
            };

            // hint_position must hold exactly two space-separated numbers, for example "0.5 0.25".
            // Any other count leaves both values at 0. decimal.Parse uses the invariant culture and
            // throws on bad numbers.
            if (xmlAction.hint_position != null && xmlAction.hint_position.Length > 0) {
                string[] hintPos = xmlAction.hint_position.Split(' ');
                if (hintPos.Length == 2) {
                    modelObj.HintPositionX = decimal.Parse(hintPos[0], CultureInfo.InvariantCulture);
                    modelObj.HintPositionY = decimal.Parse(hintPos[1], CultureInfo.InvariantCulture);
                }
            }

            // Each event is converted by TBUserDefinedEvent, which also converts that event's
            // actions.
            if (xmlAction.@event != null) {
                foreach (logicPredefinedObjEvent @event in xmlAction.@event) {
                    TBUserDefinedEvent tmpEvent = TBUserDefinedEvent.GetModelObjectFromXMLObject(@event);
                    modelObj.Events.Add (tmpEvent);
                }
            }

            //Obstacles and targets, they are part of the new 'predefined' kind of logic objects, but not the rest
            if (xmlAction.obstacles != null) {
                foreach (logicPredefinedObjObstacle obs in xmlAction.obstacles) {
                    TBPredefinedObstacle tmpObs = TBPredefinedObstacle.GetModelObjectFromXMLObject(obs);
                    // Dictionary.Add throws ArgumentException when two obstacles share an
                    // ObstacleID and ArgumentNullException for a null ID, so every ID must be
                    // present and unique.
                    modelObj.ObstacleList.Add(tmpObs.ObstacleID, tmpObs);
                }
            }

            if (xmlAction.targets != null) {
                // Targets arrive as logicPredefinedObjObstacle1 items, are converted by
                // TBPredefinedTarget, and follow the same uniqueness rule on TargetID.
                foreach (logicPredefinedObjObstacle1 tr in xmlAction.targets) {
                    TBPredefinedTarget tmpTar = TBPredefinedTarget.GetModelObjectFromXMLObject(tr);
                    modelObj.TargetList.Add(tmpTar.TargetID, tmpTar);
                }
            }

            return modelObj;
        }
    }
}
