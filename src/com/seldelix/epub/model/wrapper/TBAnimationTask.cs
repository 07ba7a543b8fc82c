/*
 * Drives one keyframe animation of one sprite: elapsed time is counted from the first time query
 * after construction or Reset. That elapsed time is turned into a frame index plus a remainder,
 * and the two neighbouring keyframes are blended by that remainder. Resulting frames can be
 * converted into layout pixels through the scene layout and combined as base plus delta, which
 * subclasses use in ApplyAnimationForTime. Status and TimesExecuted let callers queue, stop and
 * repeat the task up to the animation's Repeat count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Environment = System.Environment;
using com.seldelix.epub.model.xml;
using com.seldelix.epub.model.wrapper;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.layout;

namespace com.seldelix.epub.model.wrapper
{
    public class TBAnimationTask
    {
        /// <summary>
        /// Pairs the whole number of frame steps with the time left over inside the current step.
        /// </summary>
        private class DivRest
        {
            public int result;
            public float rest;
            /// <summary>
            /// Floors the quotient and keeps the float modulo, so 1.2 over 0.5 gives result 2 and
            /// rest about 0.2.
            /// </summary>
            public static DivRest DivideWithRest (float divident, float divisor)
            {
                return new DivRest() {result = Mathf.FloorToInt(divident / divisor), 
                                      rest = divident % divisor};
            }
        }
        /// <summary>
        /// Sentinel meaning no start time has been recorded yet.
        /// </summary>
        private const float INVALID_TIME = - 1f;
        public ANIMATION_TASK_STATUS status;
        public string AnimationTaskID;
        /// <summary>
        /// Start time of the running animation, fixed by the first call that needs a frame index
        /// and cleared again by Reset.
        /// </summary>
        private float LastTime = INVALID_TIME;
        
        private TBAnimation _animation;
        protected TBAnimationObject _animatedObject;
		protected TBSprite _animatedSprite;
		private float _definedTimePerFrame;
        protected TBPicturebookSceneLayout _layout;
		/// <summary>
		/// Written only by GetAnimationFrameForTime; AnimationFinished reads this value, so it
		/// reflects the most recent frame lookup.
		/// </summary>
		private int currentFrameNumber;
        private int _executionCounter;
		/// <summary>
		/// Compared against 2 in UseNewAnimationSystem to choose how relative animations pick their
		/// reference frame.
		/// </summary>
		private float _optimizedForReaderVersion;
        
        public TBAnimationTask (TBAnimation animation, 
                                TBAnimationObject animatedObject, 
                                TBSprite animatedSprite, 
                                float definedTimePerFrame, 
                                TBPicturebookSceneLayout layout,
								float optimizedForReaderVersion)
        {
            // Goes through the property rather than the field, so the STOPPED rule in the setter
            // applies to every assignment.
            this.Status = ANIMATION_TASK_STATUS.QUEUED;
            this._animation = animation;
            this._animatedObject = animatedObject;
            this._animatedSprite = animatedSprite;
            this._definedTimePerFrame = definedTimePerFrame;
            this._layout = layout;
			this._optimizedForReaderVersion = optimizedForReaderVersion;
            this._executionCounter = 0;
        }
        
        public ANIMATION_TASK_STATUS Status 
        {
            get { return status; }
            set 
            {
                // Stopping clears the execution count, so a stopped task can run its full repeat
                // budget again.
                if (value == ANIMATION_TASK_STATUS.STOPPED)
                {
                    _executionCounter = 0;
                }
                this.status = value;
            }
       }
        
        /// <summary>
        /// Does nothing here; subclasses override it to push the frame for a given time onto the
        /// sprite.
        /// </summary>
        public virtual void ApplyAnimationForTime (float curTime)
        {
        }
        
        public String AnimationID
        {
            get { return _animation.AnimationID; }
        }
        
        public SystemLanguage AnimationLanguage
        {
            get { return _animation.Language; }
        }
        
        public TBAnimationType AnimationType
        {
            get { return _animation.AnimationType; }
        }
        
        public TBEventType EventType
        {
            get { return _animation.EventType; }
        }
        
        public int AnimationRepeatCount
        {
            get { return _animation.Repeat; }
        }

        public string AnimatedObjID
        {
            get { return _animatedObject.ObjectId; }
        }

        public string TriggerObjectID
        {
            get { return _animation.OnObjectID; }
        }
        
        public List<TBAnimationFrame> AnimationFrames
        {
            get 
            {
                // With no animated object an empty list is returned, so callers can take Count
                // without a null check.
                List<TBAnimationFrame> frames = new List<TBAnimationFrame>();
                if (_animatedObject != null)
                {
                    frames = _animatedObject.AnimationFrames;
                }
                return frames; 
            }
        }

		public float AnimationTimePerFrame
		{
            get { return _definedTimePerFrame; }
		}

        public TBSprite AnimatedSprite
        {
            get
            {
                return _animatedSprite;
            }
        }

		/// <summary>
		/// Uses a strict comparison, so it reports true only once the index passes the last frame.
		/// AnimationFinished already counts the last index itself as finished. Calling this also
		/// fixes the start time if none is set yet.
		/// </summary>
		public bool FinishedAtTime(float currentTime)
		{
            int currentFrameNumAtCurrentTime = getCurrentFrameNumberForTime(currentTime);
            int lastFrameNumber = this.AnimationFrames.Count - 1;
            bool animationFinished = (currentFrameNumAtCurrentTime > lastFrameNumber);
            return animationFinished;
		}

        /// <summary>
        /// The next time query becomes the new start time, so the animation restarts from its first
        /// frame.
        /// </summary>
        public void Reset ()
        {
            LastTime = INVALID_TIME;
        }
        
        /// <summary>
        /// Returns null and logs a warning when there are no frames, the single frame unchanged
        /// when there is one, and otherwise a frame interpolated between two neighbours.
        /// </summary>
        public TBAnimationFrame GetAnimationFrameForTime (float currentTime)
        {
            TBAnimationFrame frame = null;
            if (this.AnimationFrames.Count > 1)
            {
                DivRest divRest = getCurrentFrameNumberAndTimeRest(currentTime);
                currentFrameNumber = divRest.result;
                float frameRest = divRest.rest; 
                
                // Once the index reaches the last frame there is no next frame to blend toward, so
                // the last frame is held.
                if (AnimationFinished)
                {
                    frame = this.AnimationFrames[this.AnimationFrames.Count - 1];
                }
                else
                {
                    int nextFrameNumber = currentFrameNumber + 1;
                    TBAnimationFrame startFrame = this.AnimationFrames[currentFrameNumber];
                    TBAnimationFrame endFrame = this.AnimationFrames[nextFrameNumber];
                    // The remainder is scaled to 0..1 within the step. With 0.5 per frame and 1.2
                    // elapsed, frames 2 and 3 are blended at t = 0.4.
                    frame = this.getInterpolatedFrame(startFrame, endFrame, frameRest / _definedTimePerFrame);
                }
            }
            else if (this.AnimationFrames.Count == 1)
            {
                // A single frame is static, so no timing is needed and LastTime is left untouched.
                frame = this.AnimationFrames[0];
            }
            else
            {
                TBLog.LogWarning("Animation with 0 AnimationFrames");
            }
            return frame;
        }
        
        private int getCurrentFrameNumberForTime (float currentTime)
        {
            return getCurrentFrameNumberAndTimeRest(currentTime).result;
        }
        
        /// <summary>
        /// Whichever query comes first after construction or Reset sets the start time, so elapsed
        /// time is 0 on that call.
        /// </summary>
        private DivRest getCurrentFrameNumberAndTimeRest (float currentTime)
        {
            if (LastTime == INVALID_TIME)
            {
                LastTime = currentTime;
            }
            float timediff = currentTime - LastTime;
            return DivRest.DivideWithRest(timediff, _definedTimePerFrame);
        }
        
        /// <summary>
        /// Mathf.Lerp clamps t to 0..1. Rotation uses LerpAngle so it turns the short way around
        /// 360 degrees. The decimal fields pass through float for the blend.
        /// </summary>
        protected TBAnimationFrame getInterpolatedFrame (TBAnimationFrame startFrame, TBAnimationFrame endFrame, float t)
        {
            return new TBAnimationFrame() 
            {
                PositionX = (Decimal)Mathf.Lerp((float)startFrame.PositionX, (float)endFrame.PositionX, t),
                PositionY = (Decimal)Mathf.Lerp((float)startFrame.PositionY, (float)endFrame.PositionY, t),
                Rotation = (Decimal)Mathf.LerpAngle((float)startFrame.Rotation, (float)endFrame.Rotation, t),
                ScaleX = (Decimal)Mathf.Lerp((float)startFrame.ScaleX, (float)endFrame.ScaleX, t),
                ScaleY = (Decimal)Mathf.Lerp((float)startFrame.ScaleY, (float)endFrame.ScaleY, t),
                Alpha = (Decimal)Mathf.Lerp((float)startFrame.Alpha, (float)endFrame.Alpha, t),
            };
        }
        
        /// <summary>
        /// Indexes the list directly, so it requires at least one frame.
        /// </summary>
        public TBAnimationFrame FirstAnimationFrame
        {
            get 
            {
                return this.AnimationFrames [0];
            }
        }
        
        public int TimesExecuted {
            get { return _executionCounter; }
            set { _executionCounter = value; }
        }

        public TBEpubFile AnimationSoundFile {
            get {
                TBEpubFile file = null;
                if (this._animation != null)
                {
                    file = this._animation.AnimationSound;
                }
                return file; }
        }

        public string AnimationSoundId {
            get {
                string animationSoundId = null;
                if (this._animation != null && this._animation.AnimationSound != null)
                {
                    animationSoundId = this._animation.AnimationSound.ItemID;
                }
                return animationSoundId;
            }
        }
		
		public bool LoopAnimationSound {
			get {
				bool loopSound = false;
				if (this._animation != null) {
					loopSound = this._animation.LoopSound;
				}
				return loopSound;
			}
		}
        
        public bool IsValid {
            get { return _animation != null && _layout != null; }
        }
        
        public bool IsSoundAnimation {
            get { return _animation.IsSoundAnimation; }
        }
        
        public bool IsBackgroundSound {
            get { return _animation.IsBackgroundSound; }
        }

        /// <summary>
        /// With Repeat 2, the task repeats while TimesExecuted is 0 or 1.
        /// </summary>
        public bool ShouldRepeatAnimation {
            get { return _executionCounter < AnimationRepeatCount; }
        }

        public TBAnimation TaskAnimation {
            get { return _animation; }
        }
        
        /// <summary>
        /// Returns null when the frame or the sprite is missing. The anchor is a fraction of sprite
        /// size, so 0.5 on a 200 pixel wide sprite gives 100. The layout then converts the keyframe
        /// position into layout pixels using that size and anchor.
        /// </summary>
        public TransformedAnimationFrame 
            transformFrameToNGUISpace (TBAnimationFrame frame)
        {
            TransformedAnimationFrame tFrame = null;
			if (frame != null && _animatedSprite != null)
			{
				tFrame = new TransformedAnimationFrame();
                tFrame.Anchor = new Vector2((float)_animatedObject.AnchorX * _animatedSprite.Size.x,
                    (float)_animatedObject.AnchorY * _animatedSprite.Size.y);
                tFrame.Position = _layout.ConvertAnimationPixelsToLayoutPixels(new Vector2((float)frame.PositionX, (float)frame.PositionY),
                                                                               new Vector2(_animatedSprite.Size.x, _animatedSprite.Size.y),
																			   tFrame.Anchor);
                tFrame.Dimension = new Vector2(_animatedSprite.Size.x, _animatedSprite.Size.y);
                tFrame.Scale = new Vector2((float)frame.ScaleX, (float)frame.ScaleY);
                tFrame.Rotation = (float)frame.Rotation;
                tFrame.Opacity = (float)frame.Alpha;
			}
			return tFrame;
        }
        
        /// <summary>
        /// Adds position, dimension and rotation, and multiplies scale and opacity. If either input
        /// is null, the base is returned unchanged, which may be null. The anchor of the result
        /// keeps its default value.
        /// </summary>
        protected TransformedAnimationFrame 
            addDeltaAnimationFrame (TransformedAnimationFrame baseAnimationFrame, 
                                    TransformedAnimationFrame deltaAnimationFrame)
        {
            TransformedAnimationFrame frame = baseAnimationFrame;
            if (baseAnimationFrame != null && deltaAnimationFrame != null)
            {
                frame = new TransformedAnimationFrame();
                frame.Position = baseAnimationFrame.Position + deltaAnimationFrame.Position;
                frame.Dimension = baseAnimationFrame.Dimension + deltaAnimationFrame.Dimension;
                frame.Rotation = baseAnimationFrame.Rotation + deltaAnimationFrame.Rotation;
                // The delta value is passed as the fallback, so a non-positive product falls back
                // to the delta's own scale.
                float x = getMultiplicativeValue(baseAnimationFrame.Scale.x, deltaAnimationFrame.Scale.x, deltaAnimationFrame.Scale.x); 
                float y = getMultiplicativeValue(baseAnimationFrame.Scale.y, deltaAnimationFrame.Scale.y, deltaAnimationFrame.Scale.y);
                frame.Scale = new Vector2(x, y);
                frame.Opacity = getMultiplicativeValue(baseAnimationFrame.Opacity, deltaAnimationFrame.Opacity, deltaAnimationFrame.Opacity);
            }
            return frame;
        }
        
        /// <summary>
        /// Returns the product when it is positive, otherwise the default. For example, 2 times 0.5
        /// gives 1, while 0 times 3 gives the default.
        /// </summary>
        protected float getMultiplicativeValue (float aValue, float bValue, float defaultValue)
        {
            float result = defaultValue;
            result = aValue * bValue;
            result = (result > 0)? result : defaultValue;
            return result;
        }
        
        /// <summary>
        /// True when the last computed index is at or past the final frame.
        /// </summary>
        protected bool AnimationFinished {
            get { return currentFrameNumber >= AnimationFrames.Count - 1; }
        }
		
		/// <summary>
		/// Reader version 2 or higher switches relative tasks to measure deltas from their absolute
		/// task's first frame.
		/// </summary>
		protected bool UseNewAnimationSystem {
			get {  return this._optimizedForReaderVersion >= 2f; }
		}
    }
}
