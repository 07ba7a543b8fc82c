/*
 * Generic overlay placed on a picture book scene. It holds an id, sort counter, geometry, opacity,
 * language and highlight color, which the image and text overlay subclasses copy when they
 * specialise it. The language is taken from a free-form string by picking the letters that follow
 * "lang".
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace com.seldelix.epub.model.wrapper
{
    public class TBPicturebookOverlay
    {
        public const string OVERLAY = "overlay";
        public const string ATTACH_OVERLAY = "attach_overlay";
        public const string TEXT_OVERLAY = "text-overlay";
        public const string SCRATCH_OVERLAY = "scratch_overlay";
        public const string FREE_OVERLAY = "free_overlay";
        /// <summary>
        /// Group 1 captures the letters directly after "lang".
        /// </summary>
        private readonly string regExLangMatch = "lang([a-zA-Z]*)";

        /// <summary>
        /// Defaults give a visible 100x100 overlay at the origin. Language and highlight color stay
        /// null until set.
        /// </summary>
        public TBPicturebookOverlay (string overlayID)
        {
            SortCounter = 0;
            OverlayID = overlayID;
            OverlayDimensions = new Vector2 (100, 100);
            OverlayPosition = new Vector2 (0, 0);
            OverlayAnchorPoint = new Vector2 (0, 0);
            OverlayScale = new Vector2 (1, 1);
            OverlayRotation = 0;
            OverlayOpacity = 1f;
        }
        
        public int SortCounter { get; set; }

        public string OverlayID { get; set; }
        
        public Vector2 OverlayDimensions { get; set; }
        
        public Vector2 OverlayPosition { get; set; }
        
        public Vector2 OverlayAnchorPoint { get; set; }
        
        public Vector2 OverlayScale { get; set; }
        
        public float OverlayRotation { get; set; }
        
        public float OverlayOpacity { get; set; }
        
        public string OverlayLanguage { get; set; }

        public string OverlayHighlightColor { get; set; }
                
        public override string ToString ()
        {
            return string.Format ("[TBPicturebookOverlay: OverlayID={0}, OverlayDimensions={1}, OverlayPosition={2}, OverlayAnchorPoint={3}, OverlayScale={4}, OverlayRotation={5}, OverlayOpacity={6}, OverlayLangiage={7}, SortCounter={8}]", OverlayID, OverlayDimensions, OverlayPosition, OverlayAnchorPoint, OverlayScale, OverlayRotation, OverlayOpacity, OverlayLanguage, SortCounter);
        }
        
        public void SetOverlayLanguage (string languageInfo)
        {
            OverlayLanguage = parserLanguageCode(languageInfo);
        }
        
        /// <summary>
        /// Falls back to "XX" for null input, no match, or more than one match. For example,
        /// "langEN" yields "EN", while a string with two "lang" parts yields "XX". A bare "lang"
        /// yields an empty string, because the letter group may match nothing.
        /// </summary>
        private string parserLanguageCode(string languageInfo)
        {
            string lang = "XX";
            if (languageInfo != null && regExLangMatch != null)
            {
                MatchCollection matches = Regex.Matches(languageInfo, regExLangMatch);
                if (matches != null && matches.Count == 1 )
                {
                    try{
                        lang = matches[0].Groups[1].Value.ToString();
                    }catch(Exception e) {
                        Debug.LogException(e);
                    }
                }
            }
            return lang;
        }
    }
}
