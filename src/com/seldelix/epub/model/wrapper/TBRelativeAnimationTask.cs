/*
 * Plays an animation relative to a starting state rather than at absolute positions. Each keyframe
 * is compared with a reference first frame to get a delta, and the delta is applied onto the
 * transformed start frame set through SetStartAnimationFrame. The result is written straight onto
 * the sprite. When linked to an absolute task, the final delta is handed to it once the animation
 * reaches its last frame.
 */
using UnityEngine;
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.layout;

namespace com.seldelix.epub.model.wrapper
{
    public class TBRelativeAnimationTask : TBAnimationTask
    {
        /// <summary>
        /// Optional link. When set, it receives the last delta and, under the new animation system,
        /// supplies the reference first frame.
        /// </summary>
        public TBAbsoluteAnimationTask BelongingAbsoluteAnimationTask = null;
        /// <summary>
        /// Stays null until SetStartAnimationFrame is called. Until then the combined frame is null
        /// and nothing is applied to the sprite.
        /// </summary>
        public TransformedAnimationFrame _startTransformedAnimationFrame { get; set; }
        
        public TBRelativeAnimationTask (TBAnimation animation, 
                                       TBAnimationObject animatedObject, 
                                       TBSprite animatedSprite, 
                                       float definedFramerate, 
                                        TBPicturebookSceneLayout layout, float readerVersion): 
                    base(animation, animatedObject, animatedSprite, definedFramerate, layout, readerVersion)
        {
        }
        
        /// <summary>
        /// Order is: interpolate the keyframe, turn it into a delta against the reference frame,
        /// combine it with the start frame, then write it to the sprite. For example, start scale
        /// 1.5 with reference scale 2 and current scale 3 gives a delta of 1.5 and a final scale of
        /// 2.25.
        /// </summary>
        public override void ApplyAnimationForTime (float curTime)
        {
            TBAnimationFrame currentBelongingFrame = this.GetAnimationFrameForTime(curTime);
            TransformedAnimationFrame currentDeltaFrame = this.computeDeltaForFrame (currentBelongingFrame);
            TransformedAnimationFrame finalAnimationFrame = this.addDeltaAnimationFrame (this._startTransformedAnimationFrame, currentDeltaFrame);
            this.applyTransformedFrameOnSprite (finalAnimationFrame);
            // The absolute task sees a delta only while this animation holds its last frame; at
            // any other time the value is cleared to null.
            if (this.BelongingAbsoluteAnimationTask != null) {
                if (AnimationFinished) {
                    this.BelongingAbsoluteAnimationTask.LastRelativeDeltaFrame = currentDeltaFrame;
                }
                else {
                    this.BelongingAbsoluteAnimationTask.LastRelativeDeltaFrame = null;
                }
            }
        }
        
        /// <summary>
        /// A null frame leaves the sprite unchanged.
        /// </summary>
        private void applyTransformedFrameOnSprite (TransformedAnimationFrame transformedAnimationFrame)
        {
            if (transformedAnimationFrame != null)
            {
                _animatedSprite.Position = transformedAnimationFrame.Position;
                _animatedSprite.Size = transformedAnimationFrame.Dimension;
                _animatedSprite.Scale = transformedAnimationFrame.Scale;
                _animatedSprite.Alpha = transformedAnimationFrame.Opacity;
                _animatedSprite.Rotation = transformedAnimationFrame.Rotation;
            }
        }
        
        /// <summary>
        /// Position, dimension and rotation become differences, while scale and opacity become
        /// ratios. The result is null when either transformed frame is null, for example when there
        /// is no sprite.
        /// </summary>
        private TransformedAnimationFrame computeDeltaForFrame (TBAnimationFrame animationFrame)
        {
            TransformedAnimationFrame deltaFrame = null;
            TransformedAnimationFrame startTBAnimationFrame = null;
            
            // Under reader version 2 or higher with a linked absolute task, deltas are measured
            // from that task's first frame instead of this task's own first frame.
            if (this.BelongingAbsoluteAnimationTask != null && UseNewAnimationSystem){
                startTBAnimationFrame = transformFrameToNGUISpace (this.BelongingAbsoluteAnimationTask.FirstAnimationFrame);
            } else {
                startTBAnimationFrame = transformFrameToNGUISpace (this.FirstAnimationFrame);
            }
            TransformedAnimationFrame currentTBAnimationFrame = transformFrameToNGUISpace (animationFrame);
            
            if (startTBAnimationFrame != null && currentTBAnimationFrame != null)
            {
                deltaFrame = new TransformedAnimationFrame();
                deltaFrame.Position = currentTBAnimationFrame.Position - startTBAnimationFrame.Position;
                deltaFrame.Dimension = currentTBAnimationFrame.Dimension - startTBAnimationFrame.Dimension;
                deltaFrame.Rotation = currentTBAnimationFrame.Rotation - startTBAnimationFrame.Rotation;
                // A zero reference value is replaced by 1, so the ratio becomes the current value
                // itself and no division by zero occurs.
                float x = currentTBAnimationFrame.Scale.x / valueOrOne(startTBAnimationFrame.Scale.x);
                float y = currentTBAnimationFrame.Scale.y / valueOrOne(startTBAnimationFrame.Scale.y);
                deltaFrame.Scale = new Vector2(x, y);
                deltaFrame.Opacity = currentTBAnimationFrame.Opacity / valueOrOne(startTBAnimationFrame.Opacity);
            }
            return deltaFrame;
        }
        
        private float valueOrOne (float aValue)
        {
            return ((aValue != 0f)? aValue : 1f);
        }
        
        /// <summary>
        /// The frame is converted into layout space once and stored, so every later delta is
        /// applied on top of this fixed starting state.
        /// </summary>
        public void SetStartAnimationFrame (TBAnimationFrame startAnimationFrame)
        {
            this._startTransformedAnimationFrame = this.transformFrameToNGUISpace (startAnimationFrame);
        }
        
        public bool IsInitialized
        {
            get { return _startTransformedAnimationFrame != null; }
        }
    }
}
