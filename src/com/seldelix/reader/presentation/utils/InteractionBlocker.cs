/*
 * Base blocker: whenever enabled it turns its collider on and puts its panel at the default stack
 * height with an offset of -1.
 */
using UnityEngine;

namespace com.seldelix.reader.presentation.utils
{
   public abstract class InteractionBlocker : MonoBehaviour
   {
      public Collider blockerCollider;
      public UIPanel blockerPanel;
			
      public void SetStackHeight(int stackheight)
      {
         UserInteractionBlocker.ApplyStackHeight(blockerPanel, stackheight, -1);
      }
			
      public virtual void OnEnable()
      {
			
         blockerCollider.enabled = true;
         SetStackHeight(UserInteractionBlocker.DefaultStackHeight);
      }
   }
}
