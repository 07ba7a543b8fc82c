/*
 * Models one animation from a book's XML: its trigger event, relative or absolute type, language,
 * repeat count, sound, and the animated objects keyed by id. It is built either from a
 * deserialized animation element, which also fills objects, frame rate and repeat, or by walking
 * the attributes of an XmlTextReader, which sets attributes only. The string setters map attribute
 * text onto enums, and an animation without objects counts as a sound animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using com.next.utils;
using com.next.errors;
using com.seldelix.reader.presentation.localization;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner {
	public class TBAnimation {				
        /// <summary>
        /// With no initializer, these hold each enum's zero value.
        /// </summary>
        public static readonly TBEventType DefaultEventType;
        public static readonly TBAnimationType DefaultAnimationType;
        public static readonly SystemLanguage DefaultLanguage = SystemLanguage.German;
        /// <summary>
        /// Int32.MaxValue; the Repeat setter maps 0 to the same value.
        /// </summary>
        public static readonly int DefaultRepeat = Int32.MaxValue;
        public static readonly bool DefaultLoopSound = false;
        public static readonly float DefaultTimePerFrame = 0.05f;

        public String AnimationID { get; set;}
        public TBEventType EventType { get; set; }
        public TBAnimationType AnimationType { get; set; }
        public float TimePerFrame { get; set; }
        public SystemLanguage Language { get; set; }
        private int repeat { get; set; }
        public String OnObjectID { get; set; }
        public TBEpubFile AnimationSound;
        public bool LoopSound;
        public Dictionary<String, TBAnimationObject> AnimationObjects { get; set; }        
        
        public TBAnimation()
        {
        	AnimationObjects = new Dictionary<string, TBAnimationObject>();
        	EventType = DefaultEventType;
        	AnimationType = DefaultAnimationType;
        	Language = DefaultLanguage;
        	// TimePerFrame and the sound fields are not set here, so TimePerFrame stays 0 until
        	// assigned.
        	repeat = DefaultRepeat;
        }
        
        public override string ToString ()
		{
			return string.Format ("[TBAnimation: AnimationID={0}, EventType={1}, AnimationType={2}, TimePerFrame={3}, Language={4}, OnObjectID={5}, AnimationObjects={6}, Repeat={7}, IsSoundAnimation={8}, IsBackgroundSound={9}, TriggeringSpriteId={10}]", AnimationID, EventType, AnimationType, TimePerFrame, Language, OnObjectID, AnimationObjects, Repeat, IsSoundAnimation, IsBackgroundSound, TriggeringSpriteId);
		}

		/// <summary>
		/// Case-sensitive: "touch" and "attach" map to their types; any other text, even "" or
		/// "Touch", gives START; and null restores the default.
		/// </summary>
		public void setEventType (string type)
		{
			if(type != null) 
			{
				if(type.Equals("touch"))
				{
					EventType = TBEventType.TOUCH;
				}
				else if(type.Equals("attach"))
				{
					EventType = TBEventType.ATTACH;
				} 
				else
				{
					EventType = TBEventType.START;
				}
			} 
			else
			{
				EventType = DefaultEventType;
			}
		}
		
		/// <summary>
		/// "1" gives RELATIVE and any other text, such as "0" or "true", gives ABSOLUTE; null
		/// restores the default.
		/// </summary>
		public void setAnimationType (string type)
		{
			if(type != null) 
			{
				if(type.Equals("1"))
				{
					AnimationType = TBAnimationType.RELATIVE;
				} 
				else 
				{
					AnimationType = TBAnimationType.ABSOLUTE;
				}
			} 
			else
			{
				AnimationType = DefaultAnimationType;
			}
		}
		
		/// <summary>
		/// Only "EN" selects English, and other text falls back to German; unlike the other
		/// setters, null leaves Language unchanged.
		/// </summary>
		public void setAnimationLanguage (string language)
		{
			if(language != null) 
			{
				if(language.Equals("EN"))
				{
					Language = SystemLanguage.English;
				} 
				else 
				{
					Language = DefaultLanguage;
				}
			}
		}
		
		public int Repeat {
			get {
				return repeat;
			}
			// 0 becomes Int32.MaxValue; 3 stays 3, and negative values are stored as given.
			set {
				if(value == 0)
				{
					repeat = Int32.MaxValue;
				} 
				else
				{
					repeat = value;
				}
			}
		}

        /// <summary>
        /// True when there are no animation objects, as with any reader-built animation unless
        /// objects are assigned later.
        /// </summary>
        public bool IsSoundAnimation {
            get {
                return AnimationObjects.Count == 0;
            }
        }

        public bool IsBackgroundSound {
            get {
                return IsSoundAnimation && EventType == TBEventType.START;
            }
        }

        public string TriggeringSpriteId {
            get {
                return OnObjectID;
            }
        }
		
		public static TBAnimation GetModelObjectFromXMLObject(Dictionary<string, TBEpubFile> bookFiles, animation xmlAnimation) {
            TBAnimation animation = new TBAnimation();
            // Ids are trimmed here, but the sound id is looked up untrimmed.
            animation.AnimationID = xmlAnimation.id != null ? xmlAnimation.id.Trim() : null;
            animation.setEventType(xmlAnimation.type);
            animation.AnimationSound = GetAnimationSoundInfo(xmlAnimation.sound, bookFiles);
            animation.LoopSound = XMLUtils.GetBoolFromString(xmlAnimation.loop_sound, TBAnimation.DefaultLoopSound);
            animation.OnObjectID = xmlAnimation.onObject != null ? xmlAnimation.onObject.Trim () : null;
            animation.setAnimationLanguage(xmlAnimation.lang);
            animation.setAnimationType (xmlAnimation.relative);
            animation.AnimationObjects = getAnimationObjects(xmlAnimation);
            animation.TimePerFrame = getRate(xmlAnimation);
            // Only the first object enumerated is inspected, and the break runs even when that
            // object has no steps. Its first step's repeat goes through the setter, so 0 becomes
            // Int32.MaxValue.
            foreach(TBAnimationObject animationObject in animation.AnimationObjects.Values) {
            	if(animationObject.Steps.Count > 0) {
                    animation.Repeat = animationObject.Steps[0].Repeat;
                }
                break;
            }
            return animation;
        }

        /// <summary>
        /// Returns the rate of the first frames entry found, walking objects, then their steps,
        /// then frames; returns -1 when there are no objects or no frames at all.
        /// </summary>
        private static float getRate(animation xmlAnimation) {

            if (xmlAnimation.@object == null) {
                return -1;
            }

            foreach(object xmlObject in xmlAnimation.@object) {
                foreach (steps xmlSteps in ((@object)xmlObject).steps) {
                    foreach (frames frames in xmlSteps.frames) {
                        return (float)frames.rate;
                    }
                }
            }
            return -1;
        }

        public static TBAnimation GetModelObjectFromXMLObject(XmlTextReader reader, Dictionary<string, TBEpubFile> bookFiles) {
            TBAnimation animation = new TBAnimation();
            extractAnimationAtributes(reader, animation, bookFiles);
            return animation;
        }
        
        private static void extractAnimationAtributes(XmlTextReader reader, TBAnimation animation, Dictionary<string, TBEpubFile> bookFiles) {

            // Each recognised attribute name is matched case-sensitively and other names are
            // ignored; the reader ends on the last attribute.
            while(reader.MoveToNextAttribute()) {
	            if(reader.Name.Equals("id")) 
				{
					animation.AnimationID = reader.Value.Trim();
				}
				else if(reader.Name.Equals("type"))
				{
					animation.setEventType(reader.Value);
				}				
				else if(reader.Name.Equals("sound")) 
				{
                    animation.AnimationSound = GetAnimationSoundInfo(reader.Value, bookFiles);
				}
                else if (reader.Name.Equals("loop_sound"))
                {
                    animation.LoopSound = XMLUtils.GetBoolFromString(reader.Value, TBAnimation.DefaultLoopSound);
                }
				else if (reader.Name.Equals("repeat")) 
				{
					animation.Repeat = getAnimtionRepeatCount (reader.Value);
				}
				else if (reader.Name.Equals("onObject")) 
				{
					animation.OnObjectID = reader.Value.Trim();
				}
				else if (reader.Name.Equals("lang")) 
				{
					animation.setAnimationLanguage(reader.Value);
				}
				else if (reader.Name.Equals("relative")) 
				{
					animation.setAnimationType(reader.Value);
				}
            }           
        }   
		
		/// <summary>
		/// Parses the repeat text; null, empty or unparsable text keeps DefaultRepeat. Example: "5"
		/// gives 5, "abc" gives Int32.MaxValue, and "0" becomes Int32.MaxValue once assigned
		/// through Repeat.
		/// </summary>
		private static int getAnimtionRepeatCount(string repeatString) 
		{
			int result = TBAnimation.DefaultRepeat;
			
			if(repeatString != null && repeatString.Length != 0) {	
				try {
                    result = Int32.Parse(repeatString);
                } catch (Exception e) {
                    TBLog.LogWarning("Couldn't parse animation repeat counter. Setting it to 1. ERR: " + e.Message);
                }
			}
			return result;     	    	
		}
		
		/// <summary>
		/// Exact key lookup; returns null when the id is null or not among the book files.
		/// </summary>
		public static TBEpubFile GetAnimationSoundInfo(String soundId, Dictionary<string, TBEpubFile> bookFiles) 
		{
            TBEpubFile soundItem = null;
            if (soundId != null && bookFiles.ContainsKey(soundId))
			{
				soundItem = bookFiles[soundId];											
			}
			return soundItem;
		}        
        
        /// <summary>
        /// Objects are keyed by their XML id; for repeated ids the first object is kept and later
        /// ones are only logged.
        /// </summary>
        private static Dictionary<string, TBAnimationObject> getAnimationObjects(animation xmlAnimation) {
            Dictionary<String, TBAnimationObject> animationObjects = new Dictionary<String, TBAnimationObject>();

            if (xmlAnimation.@object != null) {

                foreach (object xmlObject in xmlAnimation.@object) {
					@object animObj = (@object) xmlObject;
                    if (!animationObjects.ContainsKey(animObj.id)) {
                        TBAnimationObject animationObject = TBAnimationObject.GetModelObjectFromXMLObject(animObj);
                        animationObjects.Add(animObj.id, animationObject);
                    } else {
                        TBLog.LogWarning("Animation double Key detected: " + animObj.id);
                    }
                }
            }
            return animationObjects;
        }		
	}
}
