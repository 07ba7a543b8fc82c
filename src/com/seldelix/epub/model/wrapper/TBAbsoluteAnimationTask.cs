/*
 * Applies an animation frame to a sprite as absolute values: ApplyAnimationForTime looks up the
 * frame for the given time, converts it with transformFrameToNGUISpace, combines it with
 * LastRelativeDeltaFrame through addDeltaAnimationFrame, and writes the result to the sprite with
 * ApplyTransformedFrame.
 */
using com.seldelix.epub.model.inner;
using com.seldelix.reader.presentation.layout;

namespace com.seldelix.epub.model.wrapper {
	public class TBAbsoluteAnimationTask : TBAnimationTask {
		
		/// <summary>
		/// Read on every ApplyAnimationForTime call, so a new value takes effect on the next frame
		/// applied.
		/// </summary>
		public TransformedAnimationFrame LastRelativeDeltaFrame;
		
		public TBAbsoluteAnimationTask(
				TBAnimation animation, TBAnimationObject animatedObject, TBSprite animatedSprite, 
				float definedTimePerFrame, TBPicturebookSceneLayout layout, float optimizedForReaderVersion) :
					base(animation, animatedObject, animatedSprite, definedTimePerFrame, layout, optimizedForReaderVersion)
		{
		}
		
		public override void ApplyAnimationForTime(float curTime) {
			
			TBAnimationFrame frame = GetAnimationFrameForTime(curTime);
			
			// When no frame exists for curTime, the sprite keeps its current position, size,
			// scale, rotation and alpha.
			if (frame != null) {
				
				TransformedAnimationFrame nguiFrame = transformFrameToNGUISpace(frame);
				
				nguiFrame = addDeltaAnimationFrame(nguiFrame, LastRelativeDeltaFrame);
				
				ApplyTransformedFrame(nguiFrame);
			}
		}
		
		public void ApplyTransformedFrame(TransformedAnimationFrame transformedAnimationFrame) {
			
			if (transformedAnimationFrame != null) {
				
				_animatedSprite.Position = transformedAnimationFrame.Position;
				_animatedSprite.Size     = transformedAnimationFrame.Dimension;
				_animatedSprite.Scale    = transformedAnimationFrame.Scale;
				_animatedSprite.Rotation = transformedAnimationFrame.Rotation;
				_animatedSprite.Alpha    = transformedAnimationFrame.Opacity;
				
			}
		}
	}
}
