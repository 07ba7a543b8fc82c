using UnityEngine;

namespace com.next.nguiextensions
{
    /// <summary>
    /// Clips the UIPanel to the screens frame.
    /// </summary>
    public class UIPanelClipToScreen : MonoBehaviour {

        /// <summary>
        /// Gets or sets the margin in reference to the height (Greater 0 only).
        /// </summary>
        /// <value>The margin.</value>
        public float Margin = -1f;

        #region Unity Hooks

        void Awake()
        {
            // Clipping is set only once, in Awake, so later screen size changes are not applied.
            updateClipping();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the UIPanel clipping to display the screen.
        /// </summary>
        void updateClipping()
        {
            var panel = GetComponent<UIPanel>();
            if(panel != null)
            {
                panel.clipping = UIDrawCall.Clipping.SoftClip;
                panel.clipSoftness = Vector2.zero;

                float height = getManualHeight();
                // The width follows the screen aspect ratio. Example: 1920x1080 with a height of
                // 768 gives about 1365.3.
                float width = ((float)Screen.width / (float)Screen.height) * height;

                // Margin is taken off both sides. Example: a margin of 20 turns 768 into 728,
                // while the default of -1 enlarges each axis by 2.
                float margin_width = width - (Margin*2);
                float margin_height = height - (Margin*2);

                panel.baseClipRegion = new Vector4(0, 0, margin_width, margin_height);
            }
        }

        float getManualHeight()
        {
            UIRoot root = NGUIToolsX.FindUIRootInParents(this.gameObject);
            if(root != null)
            {
                return root.manualHeight;
            }
            // Used when no UIRoot is found among the parents.
            return 768f;
        }

        #endregion
    }
}
