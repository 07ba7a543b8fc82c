/*
 * Holds one frame's layout and display settings, plus overlays stored in two levels, by language
 * code and then by overlay id. AddOverlay fills that store and creates a language's inner
 * dictionary on its first overlay. The getters read the store back in four ways: one language, the
 * "XX" entry alone, "XX" merged with a language, or only the text overlays of every language.
 * Visibility of the navigation controls is an int bitmask that defaults to both visible and is
 * read through two properties.
 */
using System.Collections.Generic;
using UnityEngine;
using com.next.utils;

namespace com.seldelix.epub.model.wrapper
{
	/// <summary>
	/// One frame of a picture-book scene, with its overlays stored by language code and then by
	/// overlay id.
	/// </summary>
	public class TBPicturebookFrame 
	{
        private Dictionary<string, Dictionary<string, TBPicturebookOverlay>> frameOverlays;
        
        public string FrameId { get; set; }
        
        public Vector2 FrameSize { get; set; }

        public Rect FrameRegion { get; set; }
        
        public bool FrameMask { get; set; }
        
        public string FrameStyle { get; set; }

        public string FrameBackgroundFilePath { get; set; }
        
        public float TextbladeMaxHeight { get; set; }
        
        public float TextbladeSceneCenter { get; set; }
        
        public bool TextbladeIsVisible { get; set; }

        public int NavigationControlsVisibility { get; set; }
        /// <summary>
        /// Evaluates to 3 (0x2 | 0x1). Its operands are constants, so the fact that they are
        /// declared after this field does not change the value.
        /// </summary>
        private static int BOTH_NAVIGATION_CONTROLS_VISIBLE = LEFT_NAVIGATION_CONTROL_VISIBLE | RIGHT_NAVIGATION_CONTROL_VISIBLE;
        private const int RIGHT_NAVIGATION_CONTROL_VISIBLE = 0x1;
        private const int LEFT_NAVIGATION_CONTROL_VISIBLE = 0x2;
        
        public TBPicturebookFrame ()
        {
            frameOverlays = new Dictionary<string, Dictionary<string, TBPicturebookOverlay>>();
            FrameMask = false;
            TextbladeIsVisible = true;
            // The default of 3 shows both controls until a caller assigns another mask.
            NavigationControlsVisibility = BOTH_NAVIGATION_CONTROLS_VISIBLE;
        }
        
		public void AddOverlay (string langCode, string overlayId, TBPicturebookOverlay langFrameOverlay)
		{
			// A null langCode makes the dictionary throw here.
			if (frameOverlays != null && overlayId != null) 
			{
	            if (frameOverlays.ContainsKey(langCode)) {
	                // When the id already exists for this language, the first overlay added is
	                // kept and later ones are dropped.
	                if (!frameOverlays[langCode].ContainsKey(overlayId)) {
	                    frameOverlays[langCode].Add(overlayId, langFrameOverlay);
	                }
	            } else {
	                // For a language not seen before, the inner dictionary is created already
	                // holding this first overlay, so the language never appears with an empty
	                // dictionary from this path.
	                Dictionary<string, TBPicturebookOverlay> newLangOverlayDict = 
	                                    new Dictionary<string, TBPicturebookOverlay>();
	                newLangOverlayDict.Add(overlayId, langFrameOverlay);    
	                frameOverlays.Add(langCode, newLangOverlayDict);
	            }
			}
		}
        
        /// <summary>
        /// Overlays tagged "XX" with those of the given language. Merge decides which one wins on a
        /// duplicate id.
        /// </summary>
        public Dictionary<string, TBPicturebookOverlay> getAllFrameOverlaysByLanguage (string langCode)
        {
            // Both arguments come from getLocalizedFrameOverlaysByLanguageCode, so neither is
            // null. A language with no overlays contributes an empty dictionary.
            Dictionary<string, TBPicturebookOverlay> all = DictionaryHelper.Merge<string, TBPicturebookOverlay>(
                                getLocalizedFrameOverlaysByLanguageCode("XX"), 
                                getLocalizedFrameOverlaysByLanguageCode(langCode));
            return all;
        }
        
        public Dictionary<string, TBPicturebookOverlay> getLocalizedFrameOverlaysByLanguageCode (string langCode)
        {
            // For an unknown language code the caller gets this fresh empty dictionary rather than
            // null.
            Dictionary<string, TBPicturebookOverlay> overlayList = new Dictionary<string, TBPicturebookOverlay>();
            
            if (frameOverlays != null && frameOverlays.ContainsKey(langCode)) {
                // Returns the stored dictionary itself, so changes made by the caller change this
                // frame.
                overlayList = frameOverlays[langCode];
            }   
            return overlayList;
        }
        
        public Dictionary<string, TBPicturebookOverlay> getNonLocalizedFrameOverlays ()
        {
            return this.getLocalizedFrameOverlaysByLanguageCode("XX");
        }
        
        public Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> getAllTextOverlays ()
        {
            Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> byLanguage = new Dictionary<string, Dictionary<string, TBPicturebookTextOverlay>> ();
            // Walks every stored language, "XX" included. A language with no text overlays still
            // gets an entry, mapped to an empty dictionary.
            foreach (KeyValuePair<string, Dictionary<string, TBPicturebookOverlay>> langEntry in frameOverlays) 
            {
                Dictionary<string, TBPicturebookTextOverlay> textOverlayDictionary = new Dictionary<string, TBPicturebookTextOverlay> ();
                foreach (KeyValuePair<string, TBPicturebookOverlay> overlayIdToOverlay in langEntry.Value) {
					// Only text overlays pass this type test, so other overlay types are skipped.
					// A null overlay stored through AddOverlay also fails the test and is left
					// out.
					if (overlayIdToOverlay.Value is TBPicturebookTextOverlay) {
						// Add cannot hit a duplicate key here, because the keys come from a single
						// inner dictionary.
						textOverlayDictionary.Add (overlayIdToOverlay.Key, (TBPicturebookTextOverlay)overlayIdToOverlay.Value);
                    }
                }
                byLanguage.Add (langEntry.Key, textOverlayDictionary);
            }
            return byLanguage;
        }
        
        /// <summary>
        /// Exact comparisons only: a value with unknown extra bits turns both controls off.
        /// </summary>
        public bool IsLeftNavigationControlVisible 
        {
            get 
            {
                // Worked values: a mask of 2 gives left true and right false, 3 makes both true,
                // and 0 makes both false.
                return (NavigationControlsVisibility == BOTH_NAVIGATION_CONTROLS_VISIBLE ||
                        NavigationControlsVisibility == LEFT_NAVIGATION_CONTROL_VISIBLE);
            }
        }
        
        public bool IsRightNavigationControlVisible 
        {
            get 
            {
                // A mask of 1 shows only the right control. This mirrors the left-control test,
                // with the single bit swapped.
                return (NavigationControlsVisibility == BOTH_NAVIGATION_CONTROLS_VISIBLE ||
                        NavigationControlsVisibility == RIGHT_NAVIGATION_CONTROL_VISIBLE);
            }
        }
	}
}
