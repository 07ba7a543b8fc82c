/*
 * Wires up attach animations. For each ATTACH animation that has exactly one animation object, it
 * looks up the sprite named by OnObjectID and adds a hint to it. If that ID is also the key of the
 * animation object, it attaches an AttachedObject driven by a new TBAbsoluteAnimationTask.
 */
using UnityEngine;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.wrapper;
using com.seldelix.reader.presentation.layout;

namespace com.seldelix.reader.presentation.animation
{
	public class AttachAnimationCore : MonoBehaviour
	{
		public AttachAnimationCore ()
		{
		}

		public void SetupAttachedObjectAnimations(TBSceneAnimationConfig config)
		{
			// A config without an animation scene or sprite map is skipped silently.
			if (TBAnimationCore.ConfigIsValid(config))
			{
				setupAttachedObjects(config);
			}
		}

		private void setupAttachedObjects(TBSceneAnimationConfig config)
		{
			foreach (var pair in config.SceneAnimations)
			{
				TBAnimation anim = pair.Value;
				if (anim.EventType == TBEventType.ATTACH
				    && anim.AnimationObjects.Count == 1)
				{
					TBSprite freeObjectView = null;
					// TryGetValue leaves freeObjectView null when the ID is missing, which leads
					// to the warning branch.
					config.SceneSprites.TryGetValue(anim.OnObjectID, out freeObjectView);

					if (freeObjectView != null) 
					{
						TBHintManager.Instance.AddHintToSprite(freeObjectView);

						// The hint is added even when this check fails, so a sprite can get a hint
						// without becoming draggable.
						if (anim.AnimationObjects.ContainsKey(anim.OnObjectID))
						{
							AttachedObject attachedObject = freeObjectView.SpriteTexture.gameObject.AddComponent<AttachedObject>();
							TBAbsoluteAnimationTask animationTask = new TBAbsoluteAnimationTask(anim, anim.AnimationObjects[anim.OnObjectID], freeObjectView, anim.TimePerFrame, config.SceneLayout, config.OptimizedForReaderVersion);
							// Assigning the task builds the frames and collider and enables
							// dragging.
							attachedObject.AnimationTask = animationTask;
						}
					}
					else
					{
						TBLog.LogWarning ("Can not find sprite named " + anim.OnObjectID + " needed by the attach animation " + anim.AnimationID);
					}
				}
			}
		}
	}
}
