using UnityEngine;

namespace com.seldelix.reader.presentation.controlpanel
{
	/// <summary>
	/// This class is the base class for all subcontrolpanels.
	/// </summary>
	public class SubControlPanelBase:MonoBehaviour
	{
		protected const float CONTROLPANEL_HEIGHT = 100.0f; // Controlpanelheight (set to a fix value)
		
		public UISprite Background;
		public UISprite BackgroundBottom;
	
		protected TweenPosition tweenPosition;
		
		/// <summary>
		/// Updates the position and size of this SubControlPanel.
		/// Position always refers to a given viewport and the size to the background info.
		/// </summary>
		/// <param name='viewPort'>
		/// View port.
		/// </param>
		protected virtual void updatePositionAndSize(Rect viewPort)
		{
			var positionX =0.0f;
			
			var positionY = getPositionY(viewPort);
			
			// X is fixed at 0, so the panel stays horizontally centred on its parent, and z is
			// kept.
			gameObject.transform.localPosition = new Vector3(positionX, positionY, gameObject.transform.localPosition.z);
			
			// The fraction is truncated, so both backgrounds get the whole-pixel viewport width.
			var width = (int)viewPort.width; // Screen width (set to max width of the screen)
			
			Background.width = width;
			BackgroundBottom.width = width;
		}
		
		/// <summary>
		/// Calculates the positon y for the SubControlPanel for a given viewport
		/// </summary>
		/// <returns>
		/// The position y.
		/// </returns>
		/// <param name='viewPort'>
		/// View port.
		/// </param>
		private float getPositionY(Rect viewPort)
		{
			// This is the visible y. With viewport height 768 and background height 120, it is 384
			// + 60 - 100 + 2 = 346.
			return viewPort.height/2 + Background.height/2 - CONTROLPANEL_HEIGHT + 2.0f;
		}
		
		/// <summary>
		/// Creates the tween position that can be used to animated the SubControlPanel.
		/// The animation is a linear transition from invisible position to visible position.
		/// </summary>
		/// <param name='viewPort'>
		/// View port.
		/// </param>
		protected void createTweenPosition(Rect viewPort)
		{		
			var tween = gameObject.GetComponent<TweenPosition>();
			
			if (tween == null)
			{
				tween = gameObject.AddComponent<TweenPosition>();
			}
			
			var positionYVisible = getPositionY(viewPort);
			// The hidden position is exactly one background height lower, so the panel slides
			// fully out of its visible band.
			var positionYInvisible = positionYVisible - Background.height;
	
			// From is visible and to is hidden, so forward play animates in the hidden direction.
			// Z is forced to 0 whatever the current z is.
			tween.from = new Vector3 (gameObject.transform.localPosition.x, positionYVisible, 0.0f);
			tween.to = new Vector3 (gameObject.transform.localPosition.x, positionYInvisible, 0.0f);
			tween.duration = 0.5f;
			tween.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			
			// A TweenPosition already on the object is reused and overwritten instead of having a
			// second one added.
			tweenPosition = tween;
		}
	}
}
