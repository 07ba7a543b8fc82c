/*
 * Holds the hint settings read from the logic metadata. Numeric timings are cast to float, flags
 * are converted from strings with false passed as the fallback, and the hint image is resolved
 * against the book's folder.
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System;
using System.IO;
using com.next.utils;
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner {
	public class TBHintConfig
	{
		public String Animation;
		
		public float InitialWait;
		
		public float PostponeWait;
		
		public float Delay;
		
		public float Wait;
		
		public float Duration;
		
		public float Repeat;
		
		public bool DuringAnimation;
		
		public String ImagePath;
		
		public bool Fade;
		
		public bool Scale;
		
		public bool Resize;
		
		public TBHintConfig ()
		{
		}
		
		public override string ToString ()
		{
			return string.Format ("[TBHintConfig: Animation={0}, Delay={1}, Duration={2}, DuringAnimation={3}, Fade={4}, ImagePath={5}, InitialWait={6}, PostponeWait={7}, Repeat={8}, Wait={9}, Scale={10}, Resize={11}]", Animation, Delay, Duration, DuringAnimation, Fade, ImagePath, InitialWait, PostponeWait, Repeat, Wait, Scale, Resize);
		}
		
		/// <summary>
		/// True only when Animation is exactly "default". Null, other text, or another casing such
		/// as "Default" disables hints.
		/// </summary>
		public bool HintsEnabled {
			
			get {
				
				return "default".Equals (this.Animation);
			}
		}
		
		public static TBHintConfig GetModelObjectFromXMLObject (logic logicXMLMetaData, string bookFullPath)
		{
			TBHintConfig newHintConfig = new TBHintConfig ();
			
			newHintConfig.Animation = logicXMLMetaData.hint_animation;
			newHintConfig.Delay = (float)logicXMLMetaData.hint_delay;
			newHintConfig.Duration = (float)logicXMLMetaData.hint_duration;
			newHintConfig.DuringAnimation = XMLUtils.ConvertStrToBool (logicXMLMetaData.hint_during_animation, false);
			newHintConfig.Fade = XMLUtils.ConvertStrToBool (logicXMLMetaData.hint_fade, false);
			// The path is combined only when an image is given. Path.Combine returns hint_image
			// unchanged when it is an absolute path. For example, "/books/a" with "img/hint.png"
			// gives "/books/a/img/hint.png" on Unix.
			if (logicXMLMetaData.hint_image != null)
				newHintConfig.ImagePath = Path.Combine (bookFullPath, logicXMLMetaData.hint_image);
			newHintConfig.InitialWait = (float)logicXMLMetaData.hint_initial_wait;
			newHintConfig.PostponeWait = (float)logicXMLMetaData.hint_postpone_wait;
			// Repeat is assigned without a cast, so this metadata field converts to float
			// implicitly.
			newHintConfig.Repeat = logicXMLMetaData.hint_repeat;
			newHintConfig.Resize = XMLUtils.ConvertStrToBool (logicXMLMetaData.hint_resize, false);
			newHintConfig.Scale = XMLUtils.ConvertStrToBool (logicXMLMetaData.hint_scale, false);
			// Wait is separate from InitialWait, PostponeWait and Delay, and each is read from its
			// own metadata field.
			newHintConfig.Wait = (float)logicXMLMetaData.hint_wait;

			return newHintConfig;
		}
	}
}
