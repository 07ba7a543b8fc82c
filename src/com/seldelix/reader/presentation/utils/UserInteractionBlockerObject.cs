/*
 * Adds dimming to the blocker: Darken enables the panel, texture and tween only while the panel is
 * off, and disabling the object turns these and the collider off.
 */
using UnityEngine;

namespace com.seldelix.reader.presentation.utils
{
	public class UserInteractionBlockerObject : InteractionBlocker
	{
		public UITexture blockerTexture;
		public UITweener blockerTween;
        
		[ContextMenu ("Darken")]
		public void Darken()
		{
			if (blockerPanel.enabled == false)
			{
				blockerPanel.enabled = true;
				blockerTexture.enabled = true;
				blockerTween.enabled = true;
			}
		}

		public void OnDisable()
		{
			blockerCollider.enabled = false;
			blockerPanel.enabled = false;
			blockerTexture.enabled   = false;
			blockerTween.enabled = false;
		}
	}
}
