/*
 * Turns a SMIL par element into a playable sound item: each of the four factory methods takes the
 * par shape found at one seq nesting depth and fills the same fields in the same way. Audio and
 * text sources are joined to fullBookPath, clip times become seconds through
 * ConvertSoundItemClipTimeToFloat, and the item's type is derived from its start time.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

using com.next.utils;
using com.seldelix.epub.model.xml;

namespace com.seldelix.epub.model.inner {
    public class TBSpeakerSoundItem {
        
        /// <summary>
        /// Clip marks an item that starts at zero seconds; any other start makes it a
        /// TextHighlight, as getSoundItemType decides.
        /// </summary>
        public enum SoundItemType {
            Clip,
            TextHighlight
        }
        
        public TBSpeakerSoundItem() {
        }
        
        // .... P R o P E R T I e S ....................................................................

        /// <summary>
        /// Gets or sets the sound item type.
        /// </summary>
        /// <value>The sound item type.</value>
        public SoundItemType Type {
            get;
            set;
        }
        
        public string TextPath {
            get;
            set;
        }

        public string AudioPath {
            get;
            set;
        }

        /// <summary>
        /// Seconds from the start of the audio file, as produced by
        /// ConvertSoundItemClipTimeToFloat.
        /// </summary>
        public float ClipBegin {
            get;
            set;
        }

        public float ClipEnd {
            get;
            set;
        }
        
        // .... O V E R R I D E .........................................................................
        
        
        /// <summary>
        /// Converts the sound item object to string.
        /// </summary>
        /// <returns>The sound item object as string.</returns>
        public override string ToString() {
            return string.Format("[TBSpeakerSoundItem: Type={0}, TextPath={1}, AudioPath={2}, ClipBegin={3}, ClipEnd={4}]", 
                    Type, TextPath, AudioPath, ClipBegin, ClipEnd);
        }
        

        // .... M e T H o D S ..........................................................................
                
        public static TBSpeakerSoundItem GetModelObjectFromParXMLObject(
                string			fullBookPath, 
                smilBodyPar		par) 
        {           
            TBSpeakerSoundItem tmpSoundItem = new TBSpeakerSoundItem();

            // Path.Combine returns the second path unchanged when it is rooted, so an absolute src
            // ignores fullBookPath.
            tmpSoundItem.AudioPath 		= Path.Combine(fullBookPath, par.audio.src);
            tmpSoundItem.TextPath 		= Path.Combine(fullBookPath, par.text.src);
            tmpSoundItem.ClipBegin      = ConvertSoundItemClipTimeToFloat(par.audio.clipBegin);
			// Type must be set after ClipBegin because getSoundItemType reads it; set earlier, it
			// would see the default 0 and always give Clip.
			tmpSoundItem.Type 			= getSoundItemType(tmpSoundItem);
            tmpSoundItem.ClipEnd 		= ConvertSoundItemClipTimeToFloat(par.audio.clipEnd);

			return tmpSoundItem;
        }

		public static TBSpeakerSoundItem GetModelObjectFromSeqParXMLObject(
			string				fullBookPath, 
			smilBodySeqPar		par) 
		{           
			TBSpeakerSoundItem tmpSoundItem = new TBSpeakerSoundItem();

			tmpSoundItem.AudioPath 		= Path.Combine(fullBookPath, par.audio.src);
			tmpSoundItem.TextPath 		= Path.Combine(fullBookPath, par.text.src);
			tmpSoundItem.ClipBegin      = ConvertSoundItemClipTimeToFloat(par.audio.clipBegin);
			tmpSoundItem.Type 			= getSoundItemType(tmpSoundItem);
			tmpSoundItem.ClipEnd 		= ConvertSoundItemClipTimeToFloat(par.audio.clipEnd);

			return tmpSoundItem;
		}

		public static TBSpeakerSoundItem GetModelObjectFromSeqSeqParXMLObject(
			string				fullBookPath, 
			smilBodySeqSeqPar	par) 
		{           
			TBSpeakerSoundItem tmpSoundItem = new TBSpeakerSoundItem();

			tmpSoundItem.AudioPath 		= Path.Combine(fullBookPath, par.audio.src);
			tmpSoundItem.TextPath 		= Path.Combine(fullBookPath, par.text.src);
			tmpSoundItem.ClipBegin      = ConvertSoundItemClipTimeToFloat(par.audio.clipBegin);
			tmpSoundItem.Type 			= getSoundItemType(tmpSoundItem);
			tmpSoundItem.ClipEnd 		= ConvertSoundItemClipTimeToFloat(par.audio.clipEnd);

			return tmpSoundItem;
		}

		public static TBSpeakerSoundItem GetModelObjectFromSeqSeqSeqParXMLObject(
			string					fullBookPath, 
			smilBodySeqSeqSeqPar	par) 
		{           
			TBSpeakerSoundItem tmpSoundItem = new TBSpeakerSoundItem();

			tmpSoundItem.AudioPath 		= Path.Combine(fullBookPath, par.audio.src);
			tmpSoundItem.TextPath 		= Path.Combine(fullBookPath, par.text.src);
			tmpSoundItem.ClipBegin      = ConvertSoundItemClipTimeToFloat(par.audio.clipBegin);
			tmpSoundItem.Type 			= getSoundItemType(tmpSoundItem);
			tmpSoundItem.ClipEnd 		= ConvertSoundItemClipTimeToFloat(par.audio.clipEnd);

			return tmpSoundItem;
		}

		/// <summary>
		/// Accepts a plain or clock value with a trailing "s": "12.5s" becomes "12.5"; "01:30"
		/// becomes "0:01:30" and parses as 90 seconds; "1:02:03" parses directly as 3723 seconds. A
		/// clock value TimeSpan rejects is passed on unchanged, and ConvertStrToFloat gets 0 as its
		/// fallback.
		/// </summary>
		private static float ConvertSoundItemClipTimeToFloat(string time) {

			time = time.TrimEnd(new[] { 's' });
			TimeSpan timeSpan;
			
			if (time.Split (new char[] { ':' }).Length > 1) {

				// A partial clock value holds minutes and seconds only, so give it a zero hour.
				if (time.Split (new char[] { ':' }).Length == 2) {
					time = "0:" + time;
				}

				if (TimeSpan.TryParse (time, out timeSpan)) {
					// ToString uses the invariant culture, as the float conversion below does.
					time = timeSpan.TotalSeconds.ToString (CultureInfo.InvariantCulture);
				}

			}

			return XMLUtils.ConvertStrToFloat(time, 0);
		}

		private static SoundItemType getSoundItemType(TBSpeakerSoundItem soundItemObject) {
			SoundItemType type = SoundItemType.TextHighlight;
			// This is an exact comparison, so a start of 0.01 seconds already gives a
			// TextHighlight.
			if (soundItemObject.ClipBegin == 0) {
				type = SoundItemType.Clip;
			}

			return type;
		}
        
    }
	
}
