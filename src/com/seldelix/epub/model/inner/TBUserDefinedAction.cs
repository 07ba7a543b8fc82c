/*
 * Converts one action of a user-defined logic object from its deserialized XML form into a
 * TBUserDefinedAction. The inherited TBAction fields and this class's physics and stop settings
 * are all filled in one object initializer, with string values converted through XMLUtils and
 * TBConst defaults passed as the physics fallbacks.
 */
using UnityEngine;

using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;
using com.next.utils;
using com.seldelix.reader.utils;

namespace com.seldelix.epub.model.inner {
    /// <summary>
    /// Action type for logicPredefinedObj events; TBUserDefinedEvent creates one for each action
    /// element of an event.
    /// </summary>
    public class TBUserDefinedAction : TBAction {
        
        public TBUserDefinedAction() {
        }
        
        // .... P R o P E R T I e S ....................................................................
        
        public bool BecomeFree {
            get;
            set;
        }
        
        public float Elasticity {
            get;
            set;
        }
        
        public float Friction {
            get;
            set;
        }
        
        public float Gravity {
            get;
            set;
        }
        
        /// <summary>
        /// Parent and the three Stop properties keep the raw attribute strings, without trimming or
        /// conversion.
        /// </summary>
        public string Parent {
            get;
            set;
        }
        
        public string StopAnimation {
            get;
            set;
        }
        
        public string StopObject {
            get;
            set;
        }
        
        public string StopSound {
            get;
            set;
        }
        
        // .... O V E R R I D E .........................................................................
        
        
        public override string ToString() {
            // Appends this class's fields to the base text; Animation and LoopSound are inherited
            // and printed here as well.
            return base.ToString() + string.Format("[TBPredefinedAction: Animation={0}, Elasticity={1}, Friction={2}, Gravity={3}, " +
                "LoopSound={4}, Parent={5}, StopAnimation={6}, StopObject={7}, StopSound={8}]", 
                    Animation, Elasticity, Friction, Gravity,LoopSound, Parent, 
                    StopAnimation, StopObject, StopSound);
        }
        
        // .... M e T H o D S ..........................................................................

        
        public static TBUserDefinedAction GetModelObjectFromXMLObject(
                    logicPredefinedObjEventAction xmlAction) 
        {
            // Image comes from the new_image attribute. ToChapter gets -1 as its conversion
            // fallback, keeping it apart from a real chapter 0, and LoopSound gets false, while
            // the physics values take their TBConst defaults.
            TBUserDefinedAction modelAction = new TBUserDefinedAction() {
                    Image				= xmlAction.new_image,
                    Sound               = xmlAction.sound,
                    ToAnchor            = xmlAction.to_anchor,
                    ToChapter      		= XMLUtils.ConvertStrToInt(xmlAction.to_chapter, -1),
                    Animation           = xmlAction.animation,
                    BecomeFree          = XMLUtils.ConvertStrToBool(xmlAction.become_free, TBConst.DEFAULT_BECOME_FREE),
                    Elasticity          = XMLUtils.ConvertStrToFloat(xmlAction.elasticity, TBConst.DEFAULT_ELASTICITY),
                    Friction            = XMLUtils.ConvertStrToFloat(xmlAction.friction, TBConst.DEFAULT_FRICTION),
                    Gravity             = XMLUtils.ConvertStrToFloat(xmlAction.gravity, TBConst.DEFAULT_GRAVITY),
                    LoopSound           = XMLUtils.ConvertStrToBool(xmlAction.loop_sound, false),
                    Parent              = xmlAction.parent,
                    StopAnimation       = xmlAction.stop_animation,
                    StopObject          = xmlAction.stop_object,
                    StopSound           = xmlAction.stop_sound
            };
            return modelAction;
        }
    }
}
