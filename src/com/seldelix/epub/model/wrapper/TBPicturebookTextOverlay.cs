/*
 * Text overlay that inherits all placement data, including highlight color, from a generic overlay
 * and collects the text entries shown inside it.
 */
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.epub.model.wrapper;

namespace com.seldelix.epub.model.wrapper
{
	public class TBPicturebookTextOverlay : TBPicturebookOverlay
	{
        /// <summary>
        /// Copies every base property, including highlight color, and starts with an empty entry
        /// list ready for appending.
        /// </summary>
        public TBPicturebookTextOverlay (TBPicturebookOverlay baseOverlay): base (baseOverlay.OverlayID)
        {
            SortCounter = baseOverlay.SortCounter;
            OverlayDimensions = baseOverlay.OverlayDimensions;
            OverlayPosition = baseOverlay.OverlayPosition;
            OverlayAnchorPoint = baseOverlay.OverlayAnchorPoint;
            OverlayScale = baseOverlay.OverlayScale;
            OverlayRotation = baseOverlay.OverlayRotation;
            OverlayOpacity = baseOverlay.OverlayOpacity;
            OverlayLanguage = baseOverlay.OverlayLanguage;
            OverlayHighlightColor = baseOverlay.OverlayHighlightColor;
            TextEntries = new List<TBTextEntry>();
        }
        
        public List<TBTextEntry> TextEntries { get; set; }
	}
}
