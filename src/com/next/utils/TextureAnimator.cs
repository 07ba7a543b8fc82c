using System;
using UnityEngine;
using com.next.utils;

/// <summary>
/// A utility class for animating textures on screen. It starts an animation and let the client code of this class
/// know when the animation is finished. The animating texture can get deleted after finished animation. This
/// will prevent the texture from staying at the same position for a long time (since it should be stationary or moving
/// with a ScreenableObject, but will not be updated by the framework after the animation is finished).
/// </summary>
namespace com.next.utils
{
	public class TextureAnimator : MonoSingleton<TextureAnimator>
	{
		/// <summary>
		/// Both durations are in seconds and are handed straight to the tween helpers.
		/// </summary>
		private const float ZOOM_IN_DURATION = 1f;
		private const float ROTATION_DURATION = 1f;

		// If we want to rotate around z-axis 90 degrees to the left
		private Vector3 LEFT_ROATION_VECTOR = new Vector3(0, 0, 90);
		// If we want to rotate around z-axis 90 degrees to the right
		private Vector3 RIGHT_ROATION_VECTOR = new Vector3(0, 0, -90);

		/// <summary>
		/// Starts the animation for the given screenshot. It will get centered in the screen.
		/// </summary>
		/// <param name="screenshot">Screenshot.</param>
		/// <param name="parent">Parent.</param>
		/// <param name="ScrenshotDepth">Scrensot depth.</param>
		/// <param name="animationType">Animation type. E.g. zoom in.</param>
		/// <param name="onFinished">On finished.</param>
		public void StartScreenshotAnimation(Screenshot screenshot, GameObject parent, int ScrenshotDepth, SCREEN_ANIMATION animationType, Action onFinished)
		{
			// The screenshot's own Model is passed on as the ScreenableObject, and the texture is
			// always destroyed afterwards. The model is therefore moved back to its original x
			// position when the animation ends.
			UITexture screenshotTexture = screenshot.GetScreenshotTexture(parent, ScrenshotDepth);
			StartAnimation(screenshotTexture, true, screenshot.Model, animationType, onFinished);
		}

		/// <summary>
		/// Starts the animation for the given texture. It will not get destroyed.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="animationType">Animation type. E.g. zoom in.</param>
		/// <param name="onFinished">On finished.</param>
		public void StartTextureAnimation(UITexture texture, SCREEN_ANIMATION animationType, Action onFinished)
		{
			// Without a destroy flag the texture is kept after the animation, and no
			// ScreenableObject is moved.
			StartAnimation(texture, false, null, animationType, onFinished);
		}

		/// <summary>
		/// Starts the animation for the given texture. It can get destroyed if the "destroyTextureIfAnimationFinished" is set to
		/// "true".
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="destroyTextureIfAnimationFinished">If set to <c>true</c> destroy texture if animation finished.</param>
		/// <param name="animationType">Animation type. E.g. zoom in.</param>
		/// <param name="onFinished">On finished.</param>
		public void StartTextureAnimation(UITexture texture, bool destroyTextureIfAnimationFinished, SCREEN_ANIMATION animationType, Action onFinished)
		{
			StartAnimation(texture, destroyTextureIfAnimationFinished, null, animationType, onFinished);
		}

		/// <summary>
		/// Starts the animation for the given texture. It can get destroyed if the "destroyTextureIfAnimationFinished" is set to
		/// "true". The texture position will be set according to the screenableObject's position.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="destroyTextureIfAnimationFinished">If set to <c>true</c> destroy texture if animation finished.</param>
		/// <param name="screenableObject">Screenable object.</param>
		/// <param name="animationType">Animation type. E.g zoom in.</param>
		/// <param name="onFinished">On finished.</param>
		private void StartAnimation(UITexture texture, bool destroyTextureIfAnimationFinished, ScreenableObject screenableObject, SCREEN_ANIMATION animationType, Action onFinished)
		{
			// The ScreenableObject is only read here for logging. A null value is allowed all the
			// way through, and the position reset is then skipped.
			if (screenableObject == null)
			{
				TBLog.LogInfo("StartAnimation for null screenableObject");
			}
			else
			{
				MonoBehaviour mBehaviour = screenableObject as MonoBehaviour;
				if (mBehaviour != null)
				{
					TBLog.LogInfo("StartAnimation for " + mBehaviour.name);
				}
				else
				{
					TBLog.LogInfo("StartAnimation for unknown screenableObject");
				}
			}

			// Any SCREEN_ANIMATION value without a case here starts no tween. The finished
			// callback then never fires, so onFinished is never called for it.
			switch (animationType)
			{
				case SCREEN_ANIMATION.ZOOM_IN:
					// ZOOM_IN grows from scale 0 to 1 and ZOOM_OUT shrinks from 1 to 0. A
					// zoomed-out texture that is not destroyed stays on screen at scale 0 and is
					// invisible.
					StartScaleAnimation(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished, Vector3.zero, Vector3.one);
					break;
				case SCREEN_ANIMATION.ZOOM_OUT:
					StartScaleAnimation(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished, Vector3.one, Vector3.zero);
					break;
				case SCREEN_ANIMATION.ROTATE_LEFT:
					// Both rotations start from zero and turn 90 degrees around the z axis.
					// Positive z turns the texture to the left and negative z turns it to the
					// right, so the end angle does not build on any earlier rotation.
					StartRotateAnimation(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished, Vector3.zero, LEFT_ROATION_VECTOR);
					break;
				case SCREEN_ANIMATION.ROTATE_RIGHT:
					StartRotateAnimation(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished, Vector3.zero, RIGHT_ROATION_VECTOR);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Starts the scale animation with a "start scale vector" and an "end scale vector".
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="destroyTextureIfAnimationFinished">If set to <c>true</c> destroy texture if animation finished.</param>
		/// <param name="screenableObject">Screenable object.</param>
		/// <param name="onFinished">On finished.</param>
		/// <param name="startScale">Start scale.</param>
		/// <param name="endScale">End scale.</param>
		private void StartScaleAnimation(UITexture texture, bool destroyTextureIfAnimationFinished, ScreenableObject screenableObject, Action onFinished, Vector3 startScale, Vector3 endScale)
		{
			AnimationCurve animationCurve = TBUtils.GetSimpleAnimationCurve();
			// Every scale animation, zoom out included, uses ZOOM_IN_DURATION, which is one
			// second.
			TweenScale tween = TBUIUtils.GetScaleTweener(texture.gameObject, ZOOM_IN_DURATION, animationCurve, startScale, endScale, () =>
				{
					AnimationFinished(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished);
				});
			TBUIUtils.PlayTween(tween);
		}

		/// <summary>
		/// Starts the rotation animation.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="destroyTextureIfAnimationFinished">If set to <c>true</c> destroy texture if animation finished.</param>
		/// <param name="screenableObject">Screenable object.</param>
		/// <param name="onFinished">On finished.</param>
		/// <param name="startRotation">Start rotation.</param>
		/// <param name="endRotation">End rotation.</param>
		private void StartRotateAnimation(UITexture texture, bool destroyTextureIfAnimationFinished, ScreenableObject screenableObject, Action onFinished, Vector3 startRotation, Vector3 endRotation)
		{
			AnimationCurve animationCurve = TBUtils.GetSimpleAnimationCurve();
			TweenRotation tween = TBUIUtils.GetRotationTweener(texture.gameObject, ROTATION_DURATION, animationCurve, startRotation, endRotation, () =>
				{
					AnimationFinished(texture, destroyTextureIfAnimationFinished, screenableObject, onFinished);
				});
			TBUIUtils.PlayTween(tween);
		}

		/// <summary>
		/// Callback function for when the animation is finished.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="destroyTextureIfAnimationFinished">If set to <c>true</c> destroy texture if animation finished.</param>
		/// <param name="screenableObject">Screenable object.</param>
		/// <param name="onFinished">On finished.</param>
		private void AnimationFinished(UITexture texture, bool destroyTextureIfAnimationFinished, ScreenableObject screenableObject, Action onFinished)
		{
			// Runs the same way for every animation type: restore the linked object's x position
			// first, then destroy the texture if asked, then notify the caller. The caller is told
			// last, so by the time onFinished runs, the texture is already gone when destruction
			// was requested.
			if (screenableObject != null)
			{
				// Position the ScreenableObject to its initial (x) position
				screenableObject.MoveToXPosition(screenableObject.GetOriginalXPosition());
			}
			if (destroyTextureIfAnimationFinished)
			{
				// GameObject.Destroy is deferred to the end of the current frame, so the texture
				// object still exists while onFinished runs in this same call.
				GameObject.Destroy(texture.gameObject);
			}
			if (onFinished != null)
			{
				onFinished();
			}
		}

		/// <summary>
		/// Callback function for when the rotation animation is finished.
		/// </summary>
		/// <param name="texture">Texture.</param>
		/// <param name="screenableObject">Screenable object.</param>
		/// <param name="onFinished">On finished.</param>
		private void RotationAnimationFinished(UITexture texture, ScreenableObject screenableObject, Action onFinished)
		{
			if (screenableObject != null)
			{
				// Position the ScreenableObject to its initial (x) position
				screenableObject.MoveToXPosition(screenableObject.GetOriginalXPosition());

				// Here the texture is destroyed only when a ScreenableObject was given, and there
				// is no flag to control it. This differs from AnimationFinished, where the destroy
				// flag alone decides.
				GameObject.Destroy(texture.gameObject);
			}
			if (onFinished != null)
			{
				onFinished();
			}
		}
	}
}
