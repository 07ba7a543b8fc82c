/*
 * Image overlay for a picture book scene. It is built either from an id and image path with
 * default geometry, or by copying the geometry, sort order and language of a generic overlay and
 * giving it a chosen image overlay type.
 */
using UnityEngine;

namespace com.seldelix.epub.model.wrapper
{
    public class TBPicturebookImageOverlay: TBPicturebookOverlay
    {
        /// <summary>
        /// Geometry comes from the base constructor defaults: 100x100, origin position, zero
        /// anchor, unit scale, no rotation, full opacity.
        /// </summary>
        public TBPicturebookImageOverlay (string imageOverlayID, string imageFilePath):base(imageOverlayID)
        {
            OverlayImagePath = imageFilePath;
            OverlayType = IMAGE_OVERLAY_TYPE.SIMPLE_IMAGE;
        }
        
        /// <summary>
        /// The image path and highlight color are not copied here, so OverlayImagePath stays null
        /// until it is set.
        /// </summary>
        public TBPicturebookImageOverlay (TBPicturebookOverlay baseOverlay, IMAGE_OVERLAY_TYPE overlayType) :
                                            base(baseOverlay.OverlayID)
        {
            SortCounter = baseOverlay.SortCounter;
            OverlayDimensions = baseOverlay.OverlayDimensions;
            OverlayPosition = baseOverlay.OverlayPosition;
            OverlayAnchorPoint = baseOverlay.OverlayAnchorPoint;
            OverlayScale = baseOverlay.OverlayScale;
            OverlayRotation = baseOverlay.OverlayRotation;
            OverlayOpacity = baseOverlay.OverlayOpacity;
            OverlayLanguage = baseOverlay.OverlayLanguage;
            this.OverlayType = overlayType;
        }
        
        public string OverlayImagePath { get; set; }
        
        public IMAGE_OVERLAY_TYPE OverlayType;
        
        public override string ToString ()
        {
            // The text leaves out the overlay type and the language.
            return string.Format ("[TBPicturebookImageOverlay: OverlayID={0}, OverlayDimensions={1}, OverlayPosition={2}, OverlayAnchorPoint={3}, OverlayScale={4}, OverlayRotation={5}, OverlayOpacity={6} OverlayImagePath={7}]", OverlayID, OverlayDimensions, OverlayPosition, OverlayAnchorPoint, OverlayScale, OverlayRotation, OverlayOpacity, OverlayImagePath);
        }
    }
}
