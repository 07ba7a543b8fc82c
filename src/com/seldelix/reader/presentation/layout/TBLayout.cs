/*
 * Base class for a reader screen. The constructor creates a named child GameObject under the given
 * parent and keeps a screen-sized rectangle converted through TBUIUtils. Nodes added to the layout
 * have their anchors reparented onto that GameObject. Destroy removes the GameObject and then asks
 * Unity to unload assets that are no longer used.
 */
using System.Collections;
using UnityEngine;
using System;
using com.next.utils;

namespace com.seldelix.reader.presentation.layout
{
    public abstract class TBLayout
	{
        private const bool showRegion = false;
		protected GameObject gameObject;
		protected float fixedHeight = 768f;
		protected Rect gn;


        /// <summary>
        /// Raised by the default Load; subclasses that override Load decide when, or whether, it is
        /// raised.
        /// </summary>
        public Action OnLayoutLoaded;

		public TBLayout(string name, GameObject parent)
		{	
			this.gameObject = NGUITools.AddChild(parent);
			this.gameObject.name = name;
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);
            this.gn = TBUIUtils.convertRectToNGUIPoints(rect, this.gameObject);
		}

		public virtual IEnumerator Co_ResetLayout()
		{
			yield return null;
		}

        public virtual void LayoutFullyVisible(bool visible)
        {
        }

        /// <summary>
        /// The default implementation reports that loading is done at once and then yields one
        /// frame.
        /// </summary>
        public virtual IEnumerator Load()
        {
            if (OnLayoutLoaded != null) {
                OnLayoutLoaded();
            }
            yield return null;
        }


        public void AddSprite(TBSprite sprite)
        {
            // Makes the node's anchor a child of this layout, so destroying the layout also
            // destroys the node's objects.
            sprite.HandleAddedToGameObject(gameObject);
        }

		public void AddScratchableSprite(TBScratchableSprite scratchableSprite)
		{
                    scratchableSprite.HandleAddedToGameObject(gameObject);
			
		}

        public void AddLabel(TBLabel label)
        {
			label.HandleAddedToGameObject(gameObject);

        }

        public GameObject LayoutParent
        {
			get { return this.gameObject; }
        }

        public Rect LayoutScreen
        {
            get { return this.gn; }
        }

        public virtual void Destroy()
        {
            DestroyLayout();
        }

        public void DestroyLayout()
        {
            NGUITools.Destroy(this.gameObject);
            // Runs after the destroy call, so assets used only by this layout can be freed.
            Resources.UnloadUnusedAssets();
        }

    }
}
