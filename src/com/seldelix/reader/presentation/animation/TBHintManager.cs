/*
 * Cycles an attention animation over a set of touchable sprites, one hint at a time. Callers
 * register sprites, then SetupHints loads the shared hint texture through TBTextureLoader, and its
 * callback builds one TBHint per sprite and starts the cycle. Each animation's finish callback
 * schedules the next hint. The loop is therefore a chain of coroutines on this object, and
 * StopAllCoroutines in Stop or Destroy breaks it. The flags hintsLoaded, hintsAnimationRunning and
 * hintsStopped decide which calls take effect, and hintsStopped also selects the longer
 * PostponeWait when the cycle restarts after a stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.utils;
using com.next.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.animation{
	public class TBHintManager : MonoSingleton<TBHintManager>
	{
		/// <summary>
		/// Starting from -1 lets the first getNextHint land on index 0, because (-1 + 1) % n = 0.
		/// </summary>
		private static int INVALID_INDEX = -1;

		private bool hintsLoaded;
		private bool hintsAnimationRunning;
		private bool hintsStopped;
		private bool hintsDisabledByUser;
		public TBHintConfig HintConfig;

		public bool UserDisabledHints;

		private List<TBHint> allHints = new List<TBHint>();

		private int currentHintIndex = INVALID_INDEX;

		private TBHint currentAnimatedHint;
		
		/// <summary>
		/// Holds the sprites that get a hint on the next texture load; duplicates are kept, so a
		/// sprite added twice gets two hints.
		/// </summary>
		private List<TBSprite> touchableSprites = new List<TBSprite>();

		public void AddHintsToSprites(List<TBSprite> sprites)
		{
			touchableSprites.AddRange(sprites);
		}

		public void AddHintToSprite(TBSprite sprite)
		{
			touchableSprites.Add(sprite);
		}

		public bool HintsDisabled
		{
			get
			{
				return hintsDisabledByUser;
			}
			// Disabling stops and hides the hints at once. Enabling reloads the texture, but the
			// StartAnimatingHints call here only has an effect if hints are already loaded;
			// otherwise the texture callback starts them.
			set
			{
				hintsDisabledByUser = value;
				if (hintsDisabledByUser)
				{
					StopAnimatingHints();
				}
				else
				{
					this.SetupHints();
					this.StartAnimatingHints();
				}
			}
		}
		
		public void SetupHints()
		{
			if (!hintsDisabledByUser)
			{
				hintsLoaded = false;
				hintsAnimationRunning = false;
				hintsStopped = false;
				
				// The coroutine runs on the loader, not on this object, so StopAllCoroutines here
				// does not cancel a pending load and onTextureLoaded still runs later.
				MonoSingleton<TBTextureLoader>.Instance.StartCoroutine(MonoSingleton<TBTextureLoader>.Instance.Co_LoadTexture(TBHint.HINT_IMAGE_ID, HintConfig.ImagePath, onTextureLoaded));
			}
		}
		
		public void StartAnimatingHints()
		{
			// Only takes effect when the texture is loaded, no cycle is already running and the
			// config allows animation.
			if (hintsLoaded && !hintsAnimationRunning && HintConfig.DuringAnimation)
			{
				hintsAnimationRunning = true;
				
				this.StartCoroutine(StartAnimations());
			}
		}
		
		public void PauseAnimatingHintsForSomeTime(float waitForMilliseconts)
		{
			if (!hintsDisabledByUser)
			{
				// Stopping must come first, because the StopAllCoroutines inside it would
				// otherwise cancel the delay coroutine started below.
				StopAnimatingHints();
				
				// The value goes straight to WaitForSeconds, and a negative value selects
				// HintConfig.PostponeWait instead. After the delay, StartAnimations sees
				// hintsStopped set and waits PostponeWait again, so the total pause is the delay
				// plus PostponeWait.
				if (waitForMilliseconts >= 0)
				{
					this.StartCoroutine(StartAnimatingHintsWithDelay(waitForMilliseconts));
				}
				else
				{
					this.StartCoroutine(StartAnimatingHintsWithDelay(HintConfig.PostponeWait));
				}
			}
		}
		
		private IEnumerator StartAnimatingHintsWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			StartAnimatingHints();
		}
		
		public void StopAnimatingHints()
		{
			// The guard makes repeated stops do nothing until SetupHints or StartAnimations clears
			// hintsStopped. Clearing currentAnimatedHint makes animationFinished ignore the
			// callback from the hint that was playing.
			if (!hintsStopped)
			{
				StopAllCoroutines();
				currentHintIndex = INVALID_INDEX;
				currentAnimatedHint = null;
                hintsAnimationRunning = false;
				hintsStopped = true;
				
				resetHintsUI();
			}
		}
		
		/// <summary>
		/// Leaves hintsStopped untouched and empties touchableSprites, so sprites must be
		/// registered again before the next SetupHints yields any hints.
		/// </summary>
		public void DestroyHints()
		{
			StopAllCoroutines();
		
			foreach (TBSprite hint in allHints)
			{
				hint.Destroy();
			}
			allHints.Clear();
			
			touchableSprites.Clear();
			
			currentHintIndex = INVALID_INDEX;
			
			hintsLoaded = false;
			hintsAnimationRunning = false;
		}
		
		public bool HintsAreEnabledAndRunning
		{
			get
			{
                return !hintsDisabledByUser && hintsAnimationRunning;
			}
		}
		
		public bool HintsAreEnabled
		{
			get
			{
                return !hintsDisabledByUser;
			}
		}
		
		public bool HintsRunning
		{
			get
			{
				return !hintsStopped;
			}
		}
		
		/// <summary>
		/// Rebuilds the hints from scratch so a repeated load does not stack extra hints on the
		/// same sprites.
		/// </summary>
		private void onTextureLoaded(string imageID)
		{
			foreach (TBSprite oldHint in allHints)
			{
				oldHint.Destroy();
			}
			allHints.Clear();
			
			foreach (TBSprite sprite in touchableSprites)
			{
				AddHintForSprite(sprite);
			}
			
			hintsLoaded = true;
			StartAnimatingHints();
		}
		
		private void AddHintForSprite(TBSprite sprite)
		{
			GameObject anchor = sprite.Anchor;
			if (anchor != null)
			{
				// The depth is one above the sprite so the hint draws over it.
				TBHint hint = new TBHint(sprite.depth + 1);
				hint.HandleAddedToGameObject(anchor);
				hint.updateHintPositionInParent(sprite);
				allHints.Add(hint);
			}
			else
			{
				// Sprites without an anchor are skipped, so allHints can be shorter than
				// touchableSprites.
				TBLog.LogWarning("Failed to add hint to button " + sprite.SpriteID + " : anchor missing");
			}
		}
		
		private IEnumerator StartAnimations()
		{
			// hintsStopped is true here only when the cycle restarts after StopAnimatingHints; a
			// fresh SetupHints clears it and leads to the InitialWait path.
			if (hintsStopped)
			{
				hintsStopped = false;
				yield return new WaitForSeconds(HintConfig.PostponeWait);
			}
			else
			{
				yield return new WaitForSeconds(HintConfig.InitialWait);
			}
			
			TBHint nextHint = getNextHint();
			AnimateHint(nextHint);
		}
		
		private IEnumerator AnimateNextHint()
		{
			TBHint nextHint = getNextHint();
			// The first hint after a wrap-around waits Wait, which marks a new round; every other
			// hint waits Delay.
			if (isFirstHint(nextHint))
			{
				yield return new WaitForSeconds(HintConfig.Wait);
			}
			else
			{
				yield return new WaitForSeconds(HintConfig.Delay);
			}
			AnimateHint(nextHint);
		}
		
		private void AnimateHint(TBHint hint)
		{
			currentAnimatedHint = hint;
			// With neither Scale nor Fade set, no animation starts and no finish callback arrives,
			// so the cycle ends after this hint.
			if (HintConfig.Scale && HintConfig.Fade)
			{
				scaleAndFadeHint(hint);
			}
			else if (HintConfig.Scale)
			{
				scaleHint(hint);
			}
			else if (HintConfig.Fade)
			{
				fadeHint(hint);
			}
		}
		
		private void scaleHint(TBHint hint)
		{
			if (hint != null)
			{
				hint.Alpha = 1;
				hint.Scale = hint.StandardScale;
				
				hint.StartScaleAnimation(HintConfig.Duration, HintConfig.Repeat, animationFinished);
			}
		}
		
		private void fadeHint(TBHint hint)
		{
			if (hint != null)
			{
				hint.Scale = hint.StandardScale;
				hint.Alpha = 0;
				
				hint.StartFadeAnimation(HintConfig.Duration, HintConfig.Repeat, animationFinished);
			}
		}
		
		private void scaleAndFadeHint(TBHint hint)
		{
			if (hint != null)
			{
				hint.Scale = hint.StandardScale;
				hint.Alpha = 0;
				
				hint.StartScaleFadeAnimation(HintConfig.Duration, HintConfig.Repeat, animationFinished);
			}
		}
		
		private void animationFinished(TBHint hint)
		{
			// Drops callbacks from a hint other than the current one, or callbacks arriving after
			// a stop, so only one chain runs at a time.
			if (!hintsStopped && hint == currentAnimatedHint)
			{
				StartCoroutine(AnimateNextHint());
			}
		}
		
		private TBHint getNextHint()
		{
			TBHint hint = null;
			if (allHints.Count > 0)
			{
				// Wraps around, so with 3 hints and index 2 the result is (2 + 1) % 3 = 0. An
				// empty list returns null, which the animate methods skip.
				currentHintIndex = (currentHintIndex + 1) % allHints.Count;
				hint = allHints[currentHintIndex];
			}
			return hint;
		}
		
		private bool isFirstHint(TBHint hint)
		{
			return (allHints.IndexOf(hint) == 0);
		}
		
		private void resetHintsUI()
		{
			// Hides the hints by zero scale, zero alpha or both, matching the animation type; with
			// neither option set nothing changes.
			if (HintConfig != null)
			{
				if (HintConfig.Scale && HintConfig.Fade)
				{
					resetHintsScaleAndAlpha();
				}
				else if (HintConfig.Scale)
				{
					resetHintsScale();
				}
				else if (HintConfig.Fade)
				{
					resetHintsAlpha();
				}
			}
		}
		
		private void resetHintsAlpha()
		{
			foreach (TBHint hint in allHints)
			{
				hint.Alpha = 0;
			}
		}
		
		private void resetHintsScale()
		{
			foreach (TBHint hint in allHints)
			{
				hint.Scale = Vector2.zero;
			}
		}
		
		private void resetHintsScaleAndAlpha()
		{
			foreach (TBHint hint in allHints)
			{
				hint.Scale = Vector2.zero;
				hint.Alpha = 0;
			}
		}
	}
}
