/*
 * A hint sprite that pulses using NGUI tweens. The constructor falls back to a bundled texture
 * when the base one has none and sizes the sprite to that texture. Once added to a game object,
 * the hint starts at zero scale. The three Start methods set up a TweenScale and/or TweenAlpha on
 * the texture's object with a curve that pulses repeatCount times over the duration, then call the
 * given callback once after the tweens finish.
 */
using UnityEngine;
using com.seldelix.reader.presentation.layout;
using System;
using com.next.nguiextensions;

namespace com.seldelix.reader.presentation.animation
{
    using System;
    using UnityEngine;

    [Serializable]
    public class TBHint : TBSprite
    {
        public static string HINT_IMAGE_ID = "HintImage";
        public static string FALLBACK_HINT = "Images/Hint/fallback_hint";

        private Vector2 hintTargetScale;

        public TBHint(int sortCounter) : base(sortCounter, HINT_IMAGE_ID)
        {
            if (this._uiTexture.mainTexture == null)
            {
                Texture mainTexture = Resources.Load(FALLBACK_HINT) as Texture;
                this.setTexture(mainTexture);
            }
            this.Position = new Vector2(0f, 0f);
            // The size comes from the texture's pixel dimensions, so it needs a texture to be set
            // by this point.
            this.Size = new Vector2((float) this._uiTexture.mainTexture.width, (float) this._uiTexture.mainTexture.height);
        }

        public override void HandleAddedToGameObject(GameObject gameObject)
        {
            base.HandleAddedToGameObject(gameObject);
            // Starts invisible until a scale tween grows it.
            base.Scale = Vector2.zero;
            this.anchor.transform.localRotation = Quaternion.identity;
        }

        private GameObject ParentGO
        {
            get
            {
                return this.anchor.transform.parent.gameObject;
            }
        }

        public Vector2 StandardScale
        {
            get
            {
                if ((this._uiTexture != null) && (this._uiTexture.mainTexture != null))
                {
                    // Inverts the parent's scale so the hint cancels it. For example, a parent
                    // scale of (2, 0.5) gives (0.5, 2).
                    return new Vector2(1f / this.ParentGO.transform.localScale.x, 1f / this.ParentGO.transform.localScale.y);
                }
                return Vector2.one;
            }
        }

        public void updateHintPositionInParent(TBSprite parent)
        {
            // Moves the hint by the negated anchor point of the parent sprite.
            this.Position = -parent.AnchorPoint;
        }
		
		public void StartScaleAnimation (float duration, float repeatCount, System.Action<TBHint> onFinished)
		{
			// Only one pending callback is kept, so a new call replaces it.
			this.onScaleFinished = onFinished;

			TweenScale scaleTween = getConfiguredScaleTweener (duration, repeatCount);
			// getScaleTweener reuses an existing TweenScale, so this handler is added to the same
			// onFinished list on every call. Clearing the callback after its first use keeps it to
			// one call per start.
			EventDelegate.Add (scaleTween.onFinished, scalingAnimationFinished);
			playTween (scaleTween);
		}

		private void scalingAnimationFinished ()
		{
			if(onScaleFinished != null)
			{
				onScaleFinished (this);
				onScaleFinished = null;
			}
		}

		private TweenScale getConfiguredScaleTweener (float duration, float repeatCount)
		{
			TweenScale tweener = getScaleTweener ();
			tweener.animationCurve = getCurve (repeatCount);
			tweener.duration = duration;
			tweener.from = Vector2.zero;
			tweener.to = Vector2.one;

			return tweener;
		}

		private TweenScale getScaleTweener ()
		{
			TweenScale tween = _uiTexture.gameObject.GetComponent<TweenScale> ();
			if(tween == null) 
			{
				tween = _uiTexture.gameObject.AddComponent<TweenScale> ();
			}

			return tween;
		}

		private void playTween(UITweener tween)
		{
			// Rewinds to the start and plays forward, so a reused tweener restarts from scale or
			// alpha zero.
			tween.ResetToBeginning();
			tween.Play(true);
		}

		public void StartFadeAnimation (float duration, float repeatCount, System.Action<TBHint> onFinished)
		{
			this.onFadeFinished = onFinished;

			TweenAlpha alphaTween = getConfiguredAlphaTweener (duration, repeatCount);
			EventDelegate.Add (alphaTween.onFinished, fadeAnimationFinished);
			playTween (alphaTween);
		}

		private void fadeAnimationFinished ()
		{
			if(onFadeFinished != null)
			{
				onFadeFinished (this);
				onFadeFinished = null;
			}
		}

		private TweenAlpha getConfiguredAlphaTweener (float duration, float repeatCount)
		{
			TweenAlpha tweener = getAlphaTweener ();
			tweener.animationCurve = getCurve (repeatCount);
			tweener.duration = duration;
			tweener.from = 0f;
			tweener.to = 1f;

			return tweener;
		}

		private AnimationCurve getCurve (float repeatCount)
		{
			// Keys are spaced 1/(2·repeatCount) apart across the tween's normalized 0 to 1 time.
			// For repeatCount 2, keys at 0, 0.25, 0.5, 0.75 and 1 take values 0, 1, 0, 1 and 0,
			// giving two pulses.
			float cycleDuration = 1f / repeatCount;
			cycleDuration /= 2f;
			AnimationCurve animationCurve = new AnimationCurve();
			
			for(int i = 0; i <= (repeatCount * 2f); i++)
			{
				// |sin(i·π/2)| is 0 for even i and 1 for odd i, so the keys alternate between the
				// tween's from and to values.
				double alpha = Math.Abs(Math.Sin(i * (Math.PI / 2)));
				animationCurve.AddKey (new Keyframe (cycleDuration * i, (float)alpha, 0f, 0f));
			}

			return animationCurve;
		}

		private TweenAlpha getAlphaTweener ()
		{
			TweenAlpha tween = _uiTexture.gameObject.GetComponent<TweenAlpha> ();
			if(tween == null) 
			{
				tween = _uiTexture.gameObject.AddComponent<TweenAlpha> ();
			}

			return tween;
		}

		/// <summary>
		/// Both tweens share the same duration and curve. The callback waits until both have
		/// reported finishing.
		/// </summary>
		public void StartScaleFadeAnimation (float duration, float repeatCount, System.Action<TBHint> onFinished)
		{
			this.onScaleFadeFinished = onFinished;
			TweenScale scaleTween = getConfiguredScaleTweener (duration, repeatCount);
			EventDelegate.Add (scaleTween.onFinished, animationDone);
			TweenAlpha alphaTween = getConfiguredAlphaTweener (duration, repeatCount);
			EventDelegate.Add (alphaTween.onFinished, animationDone);
			playTween (scaleTween);
			playTween (alphaTween);
		}

		private void animationDone()
		{
			animationCount++;

			// The count reaches 2 only after both tweens finish, then resets so the next run
			// counts from zero.
			if(onScaleFadeFinished != null && animationCount == 2)
			{
				onScaleFadeFinished(this);
				animationCount = 0;
			}
		}

		private Action<TBHint> onScaleFinished;
		private Action<TBHint> onFadeFinished;
		private Action<TBHint> onScaleFadeFinished;
		private int animationCount;
    }

 }
