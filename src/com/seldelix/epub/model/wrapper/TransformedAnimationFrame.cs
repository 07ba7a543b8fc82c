/*
 * Holds an animation frame already converted to layout pixels, so frames can be compared, combined
 * and applied to a sprite; ToString prints only the position.
 */
using UnityEngine;

namespace com.seldelix.epub.model.wrapper {
    public class TransformedAnimationFrame
    {
        public Vector2 Position;
        public Vector2 Dimension;
        public Vector2 Scale;
        public Vector2 Anchor;
        public float Rotation;
        public float Opacity;
        
        public override string ToString ()
        {
            return "Frame: " + Position;
        }
    }
}
