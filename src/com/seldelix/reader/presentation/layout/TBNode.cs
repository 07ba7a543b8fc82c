/*
 * Abstract base class for anything placed on a layout. It stores the transform-like values in
 * serialized fields. Each setter stores its value and then calls the abstract hook that brings the
 * subclass's Unity objects in line with it; Rotation is the exception and writes the anchor's
 * rotation directly. The subclass constructor must create the anchor before any of these setters
 * is used.
 */
using UnityEngine;
using System;

namespace com.seldelix.reader.presentation.layout
{

    [Serializable]
    public abstract class TBNode
    {
        private const int DEPTH_ORDER_STEP = 1;
        [SerializeField]
		protected GameObject anchor;
        [SerializeField]
        protected int sortCounter;
        [SerializeField]
        protected string id;
        [SerializeField]
        protected Vector2 position = Vector2.zero;
        [SerializeField]
		protected Vector2 size = Vector2.one;
        [SerializeField]
		protected Vector2 scale = Vector2.one;
        [SerializeField]
		protected Vector2 anchorPoint = Vector2.zero;
        [SerializeField]
        protected float rotation;
        [SerializeField]
        protected float alpha = 1;

        public TBNode()
        {
        }

        public GameObject Anchor
        {
            get
            {
                return anchor;
            }
        }

        public virtual void HandleAddedToGameObject(GameObject gameObject)
        {
            // Reparents without changing the node's stored position, so Unity keeps the anchor's
            // world position under its new parent.
            this.anchor.transform.parent = gameObject.transform;
        }


        public Vector2 Position
        {
            get{ return position;}
            set { 
                position = value; 
                updatePosition();
            }
        }

        public Vector2 Size
        {
            get {return size;}
            set { 
                size = value;
                updateSize();
            }
        }

        public Vector2 Scale
        {
			get { return scale;}
            set { 
                // Calls both hooks: updateSize first, then updatePosition, so a position that
                // depends on the new size is computed last.
                scale = value;
                updateSize();
                updatePosition();
            }
        }

        public Vector2 AnchorPoint
        {
			get {return anchorPoint; }
            set { 
				anchorPoint = (Vector3) value;
                updatePosition();
            }
        }

        public float Rotation
        {
            get { return rotation;}
            set { 
                rotation = value;
                // The angle is negated and applied only around the z axis, on the anchor.
                anchor.transform.localEulerAngles = new Vector3(0, 0, -rotation);
            }
        }

        public float Alpha
        {
            get { return alpha;}
            set { 
                alpha = value;
                updateAlpha();
            }
        }

        protected int ZOrder
        {
            // Maps the sort counter to a widget depth; because the step is 1, this is the same as
            // the counter.
            get { return this.sortCounter * DEPTH_ORDER_STEP; }
        }

        
        protected abstract void updatePosition();
        protected abstract void updateSize();
        protected abstract void updateAlpha();

        public abstract void Destroy();
    }

}
