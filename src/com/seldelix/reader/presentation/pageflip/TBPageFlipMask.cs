/*
 * Animates a page turn by moving and rotating this mask and a third page from one progress value
 * that eases each frame toward a target value. Init must run before the first Update, which reads
 * the page transform. The flip methods only set the two values; Update then starts the motion,
 * speeds it up and raises DidFinishAnimation when the two values meet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.seldelix.reader.presentation.pageflip
{
	public class TBPageFlipMask : MonoBehaviour
	{
		private float maxX;
		private float animationPosition;
		private float mousePosition;
		private Transform page3Tranform;
		private bool isSinglePageLayout;
		private bool isAnimating;
		private float delayFlipTime;
		private float speedUpMultiplier;
		private List<GameObject> objectsToFade;

		public float turnPageSpeed = 1.5f;
		public float acceleration = 10f;
		private float fadeOutPosition = 0.2f;

		public event System.Action DidFinishAnimation;

		public void Init(float maxX, GameObject page3, List<GameObject> objectsToFade, bool isSinglePageLayout)
		{
			this.isSinglePageLayout = isSinglePageLayout;
			this.objectsToFade = objectsToFade;
			calculateMaxX(maxX);
			page3Tranform = page3.transform;
		}

		/// <summary>
		/// Setting both values equal means no flip starts; the pose and fade are applied right away
		/// instead of waiting for Update.
		/// </summary>
		public void ResetAnimation(bool FlipForward)
		{
			if (FlipForward)
			{
				animationPosition = 1;
				mousePosition = 1;
			}
			else
			{
				animationPosition = 0;
				mousePosition = 0;
			}
			
			setObjectsToFadeAlpha(animationPosition);

			makeTransformations();
		}

		/// <summary>
		/// A forward flip runs progress from 1 down to 0; FlipToPrevPage does the reverse.
		/// </summary>
		public void FlipToNextPage()
		{
			animationPosition = 1;
			mousePosition = 0;
		}

		public void FlipToPrevPage()
		{
			animationPosition = 0;
			mousePosition = 1;
		}

		// private methods

		private void calculateMaxX(float maxX)
		{
			// In single-page layout the mask travels from -maxX/2 to +maxX/2, so its whole path
			// still equals the given width; for example, 10 gives -5 to 5.
			if (isSinglePageLayout)
			{
				this.maxX = maxX / 2f;
				return;
			}
			else
			{
				this.maxX = maxX;
			}
		}

		private void Update()
		{
			updateAnimationPosition();

			checkIfAnimationDidStart();
			checkIfAnimationDidStop();

			makeTransformations();
		}

		private void updateAnimationPosition()
		{
			if(isAnimating)
			{
				delayFlipTime += Time.deltaTime;
			}
			
			if(delayFlipTime > 0)
			{
				// speedUpMultiplier grows while a flip runs and is reset to 0 when the flip stops,
				// so each flip starts from the same speed.
				speedUpMultiplier += Time.deltaTime * acceleration;
				// The step grows with speedUpMultiplier. At 50 frames per second the first moving
				// frame uses t = 0.02 × 0.2 × 1.5 = 0.006.
				animationPosition = Mathf.Lerp(animationPosition, mousePosition, Time.deltaTime * speedUpMultiplier * turnPageSpeed);
				setObjectsToFadeAlpha(animationPosition);
			}
		}

		private void setObjectsToFadeAlpha(float alpha)
		{
			foreach(var go in objectsToFade)
			{
				// Objects stay opaque above 0.2 and fade linearly below it; for example, 0.1 gives
				// alpha 0.5.
				go.renderer.material.color = new Color(1, 1, 1, (alpha > fadeOutPosition ? 1 : alpha * (1f / fadeOutPosition)));
			}
		}

		private void checkIfAnimationDidStart()
		{
			if(Mathf.Abs(animationPosition - mousePosition) > 0.001f && !isAnimating) // animation position and mouse position are not the same
			{
				isAnimating = true;
			}
		}

		private void checkIfAnimationDidStop()
		{
			if (Mathf.Abs(animationPosition - mousePosition) < 0.001f) // animation position and mouse position are roughly the same
			{
				if(isAnimating)
				{
					isAnimating = false;
					delayFlipTime = 0;
					speedUpMultiplier = 0;
					if(DidFinishAnimation != null) { DidFinishAnimation(); }
				}
				// Snapping ends the Lerp, which only approaches the target and would not reach it
				// exactly.
				animationPosition = mousePosition;
			}
		}

		private void makeTransformations()
		{
			// shader mask
			if(isSinglePageLayout)
			{
				this.transform.position = new Vector3(Mathf.Lerp(-maxX, maxX, animationPosition), this.transform.position.y, this.transform.position.z);
			}
			else
			{
				this.transform.position = new Vector3(Mathf.Lerp(0, maxX, animationPosition), this.transform.position.y, this.transform.position.z);
			}

			// shader mask
			this.transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, -45, animationPosition));

			// page 3
			page3Tranform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(0, -90, animationPosition));
			if (isSinglePageLayout)
			{
				page3Tranform.position = transform.position - page3Tranform.right * (1 - animationPosition) * maxX * 2 + Vector3.forward;
			}
			else
			{
				page3Tranform.position = transform.position - page3Tranform.right * (1 - animationPosition) * maxX + Vector3.forward;
			}
		}
	}
}
