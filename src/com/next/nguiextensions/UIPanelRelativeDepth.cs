using UnityEngine;

namespace com.next.nguiextensions
{
    /// <summary>
    /// Basic relative panel depth based upon it's parent panel.
    /// </summary>
    public class UIPanelRelativeDepth : MonoBehaviour
    {
        /// <summary>
        /// Gets or sets the depth.
        /// </summary>
        /// <value>The depth.</value>
        public int Depth;


        // Use this for initialization
        void Start()
        {
            // The search starts at the parent so this object's own UIPanel is not found. Example:
            // a parent depth of 5 with Depth 2 gives 7. This is set only once, in Start.
            var parentPanel = NGUITools.FindInParents<UIPanel>(transform.parent);
            var panel = GetComponent<UIPanel>();
            if(parentPanel != null && panel != null)
            {
                panel.depth = parentPanel.depth + Depth;
            }
        }


    }
}
