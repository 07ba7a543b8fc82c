using System;
using UnityEngine;
using System.Collections.Generic;

namespace com.seldelix.reader.presentation.controlpanel
{
	/// <summary>
	/// This is the element that shows up when the bookmark, chapter index, font size etc. buttons are pressed.
	/// </summary>
	public class SubControlPanel:SubControlPanelBase
	{
		public UIPanel Panel;
		public UISprite LineLeft;
		public UISprite LineRight;
		public UISprite LineArrow;
		public GameObject ButtonPrefab;
		
		private const int LINE_VERTICAL_MARGIN = 10;
		
		public int DepthBack = 500;
		public int DepthFront = 550;
		
		private const float BUTTON_LEFT_OFFSET = 6.0f;
		private const float BUTTON_VERTICAL_MARGIN = 10.0f;

		private bool areButtonsLocked = false;
		
		private Action onOpenAnimationFinished = null;
		private Action onCloseAnimationFinished = null;

		private List<UIButton> buttons = new List<UIButton>();
		
		/// <summary>
		/// Inits the sub control panel and sets the arrow to a given position right now.
		/// </summary>
		/// <param name='arrowPosition'>
		/// Arrow position.
		/// </param>
		/// <param name='viewPort'>
		/// View port.
		/// </param>
		public void InitWithArrowPositionAndViewPort(int arrowPosition, Rect viewPort)
		{
			updatePositionAndSize(viewPort);
			updateLineArrowPositionToPosition(arrowPosition);
			setDepth(DepthBack);
			createTweenPosition(viewPort);
		}
		
		/// <summary>
		/// Adds a simple button with a given normal sprite and selected sprite.
		/// </summary>
		/// <returns>
		/// The new button.
		/// </returns>
		/// <param name='normalSprite'>
		/// Normal sprite.
		/// </param>
		/// <param name='selectedSprite'>
		/// Selected sprite.
		/// </param>
		/// <param name='code'>
		/// Code.
		/// </param>
		/// <param name='onClick'>
		/// On click.
		/// </param>
		public UIButton AddButton(string normalSprite, string selectedSprite, object code, Action<UIButton, object> onClick)
		{
			var button = createSimpleButton(normalSprite, selectedSprite);
			
			// Clicks are dropped while areButtonsLocked is true, which holds from CloseAnimated
			// until the panel is destroyed. The flag starts false, so before the first open
			// finishes it does not block clicks.
			UIEventListener.Get(button.gameObject).onClick += (go) => {
				if(!areButtonsLocked)
				{
					onClick(button, code);
				}
			};
			
			// Every add re-lays out all buttons, so each button's x depends only on its index and
			// its own sprite width.
			buttons.Add(button);
			updateButtonPositions();
			return button;
		}

		/// <summary>
		/// Adds a prefab to the center of the SubControlPanel.
		/// </summary>
		/// <returns>
		/// The prefab as a new game object.
		/// </returns>
		/// <param name='prefab'>
		/// The prefab.
		/// </param>
		public GameObject AddPrefabToCenter(GameObject prefab)
		{
			GameObject childObject = NGUITools.AddChild(gameObject, prefab);
			// The child is centred on the background's local position, not on this object's
			// origin.
			childObject.transform.localPosition = Background.transform.localPosition;
			return childObject;
		}
		
		/// <summary>
		/// Sets an OnFinish Action when the open animation was finished
		/// </summary>
		/// <param name='animationFinished'>
		/// Animation finished as an Action
		/// </param>
		public void OnOpenAnimationFinised(Action animationFinished)
		{
			onOpenAnimationFinished = animationFinished;
		}

		/// <summary>
		/// Sets an OnFinish Action when the close animation was finished
		/// </summary>
		/// <param name='animationFinished'>
		/// Animation finished as an Action
		/// </param>
		public void OnCloseAnimationFinised(Action animationFinished)
		{
			onCloseAnimationFinished = animationFinished;
		}
		
		/// <summary>
		/// Show the sub control panel animated (visible)
		/// </summary>
		public void ShowAnimated()
		{
			var forward = true;
			tweenPosition.Play(forward);
			showButtonsAnimated(forward);
			// The handler is added on each call and is removed again by CloseAnimated before closed
			// is appended, so only closed runs when the close tween finishes.
			EventDelegate.Add(tweenPosition.onFinished, opened);
		}
		
		/// <summary>
		/// Closes/hides the sub control panel animated
		/// </summary>
		public void CloseAnimated()
		{
			// Dropping to the back depth and locking before the tween starts means no click gets
			// through during the slide out.
			setDepth(DepthBack);
			areButtonsLocked = true;
			var backward = false;
			// Playing backward runs the tween from its "to" value back to "from".
			tweenPosition.Play(backward);
			showButtonsAnimated(backward);
			// closed destroys this object, so no method may be called on the panel after the close
			// callback has run.
			EventDelegate.Remove(tweenPosition.onFinished, opened);
			EventDelegate.Add(tweenPosition.onFinished, closed);
		}

		/// <summary>
		/// Updates the line arrow position according to a given arrow position
		/// </summary>
		/// <param name='position'>
		/// The x-Position of the arrow
		/// </param>
		private void updateLineArrowPositionToPosition(int position)
		{
			LineArrow.transform.localPosition = new Vector3(position, LineArrow.transform.localPosition.y, LineArrow.transform.localPosition.z);
			// Integer division, so an odd background width loses half a pixel. With width 1024,
			// arrow 20, margin 10, lineMaxWidth is 512 - 10 - 10 = 492.
			var centerXPosition = Background.width/2;
			var arrowRadius = LineArrow.width/2;
			var lineMaxWidth = centerXPosition - arrowRadius - LINE_VERTICAL_MARGIN;
			
			// Position is measured from the centre, so the two widths always sum to 2 *
			// lineMaxWidth. With position 100 they are 592 and 392. A position beyond
			// ±lineMaxWidth makes one width negative.
			var leftLineWidth = lineMaxWidth + position;
			var rightLineWidth = lineMaxWidth - position;
			
			LineLeft.width = leftLineWidth;
			LineRight.width = rightLineWidth;
			
			// Each line's centre sits half its width plus the arrow radius away from the arrow, so
			// both lines end at the arrow's edges.
			var lineLeftPositionX = position - (leftLineWidth/2) - arrowRadius;
			var lineRigthPositionX = position + (rightLineWidth/2) + arrowRadius;
			
			LineLeft.transform.localPosition = new Vector3(lineLeftPositionX, LineLeft.transform.localPosition.y, LineLeft.transform.localPosition.z);
			LineRight.transform.localPosition = new Vector3(lineRigthPositionX, LineRight.transform.localPosition.y, LineRight.transform.localPosition.z);
		}
		
		/// <summary>
		/// Creates a simple button.
		/// The normal/hover and the selected sprite are set statically to the given values.
		/// </summary>
		/// <returns>
		/// The simple button.
		/// </returns>
		/// <param name='normalSprite'>
		/// Normal sprite.
		/// </param>
		/// <param name='selectedSprite'>
		/// Selected sprite.
		/// </param>
		private UIButton createSimpleButton(string normalSprite, string selectedSprite)
		{
			var buttonGO = NGUITools.AddChild(gameObject, ButtonPrefab);
			
			var simpleButton = buttonGO.GetComponent<UIButton>();
			simpleButton.normalSprite = normalSprite;
			// Hover and disabled reuse the normal sprite, so only pressed and selected look
			// different.
			simpleButton.hoverSprite = normalSprite;
			simpleButton.pressedSprite = selectedSprite;
			simpleButton.selectedSprite = selectedSprite;
			simpleButton.disabledSprite = normalSprite;
			
			return simpleButton;
		}
		
		/// <summary>
		/// Updates the positions of the buttons.
		///  ---------------------------------
		///  |          SubControlPanel       |
		///  ---------------------------------
		/// The first button will be set to the space between the upper line of the SubControlPanel and the lower line.
		/// But with an offset of 6 pixels on the left side.
		/// All other buttons will be set to the right, with a space of 10 pixels.
		/// The buttons y-position is always the same. 
		/// </summary>
		private void updateButtonPositions()
		{
			int buttonCount = 1;
			foreach(UIButton button in buttons)
			{
				var width = button.GetComponentInChildren<UISprite>().width;
				// With offset 6, margin 10, background 1024 and button width 40, the first centre
				// is 6 + 50 - 512 - 20 = -476. Its left edge is at -496, which is 16 px from the
				// left border. Each further button moves 50 right.
				var positionXFirstSpriteWithStaticOffset = BUTTON_LEFT_OFFSET + (width + BUTTON_VERTICAL_MARGIN) * (buttonCount) - Background.width/2 - width/2.0f;
				// The z is half a unit in front of the background so the button draws over it.
				button.transform.localPosition = new Vector3(positionXFirstSpriteWithStaticOffset, Background.transform.localPosition.y, Background.transform.localPosition.z - 0.5f);
				buttonCount++;
			}
		}
		
		/// <summary>
		/// Sets all buttons to selected/unselected
		/// </summary>
		/// <param name='selected'>
		///	True for selected, false for unselected.
		/// </param>
		public void SetAllButtonsSelected(bool selected)
		{
			foreach(var button in buttons)
			{
				button.IsSelected = selected;
			}
		}
		
		/// <summary>
		/// Manipulate the buttons alpha to zero or one 
		/// </summary>
		/// <param name='show'>
		/// True for one, false for zero
		/// </param>
		private void showButtonsAnimated(bool show)
		{
			foreach(var button in buttons)
			{
				var tween = getOrCreateButtonTweenAlpha(button);
				var forward = show;
				// Backward play fades the buttons from 1 to 0.
				tween.Play(forward);
			}
		}
		
		/// <summary>
		/// Gets (or creates if not exists) the button tween alpha.
		/// </summary>
		/// <returns>
		/// The tween alpha for a button.
		/// </returns>
		/// <param name='button'>
		/// Button.
		/// </param>
		private TweenAlpha getOrCreateButtonTweenAlpha(UIButton button)
		{
			var tween = button.GetComponent<TweenAlpha>();
			
			if(tween == null)
			{
				tween = button.gameObject.AddComponent<TweenAlpha>();
			}
			
			// The values are reset on every call, so a reused tween always covers the full 0 to 1
			// range.
			tween.from = 0.0f;
			tween.to = 1.0f;
			tween.duration = 0.5f;
			// The curve stays at 0 for the first two thirds, so the buttons only fade during the
			// last third, about 0.17 s.
			tween.animationCurve = AnimationCurve.Linear(0.667f, 0f, 1f, 1f);
			
			return tween;
		}
		
		/// <summary>
		/// Will be called if a showAnimation is finished
		/// </summary>
		private void opened()
		{
			// Buttons unlock and the panel comes to the front only once the slide in has finished.
			setDepth(DepthFront);
			areButtonsLocked = false;
			if(onOpenAnimationFinished != null)
			{
				onOpenAnimationFinished();
			}
		}
		
		/// <summary>
		/// Will be called if a closeAnimation is finished
		/// </summary>
		private void closed()
		{
			if(onCloseAnimationFinished != null)
			{
				// The callback runs before Destroy, so the object is still usable inside it.
				onCloseAnimationFinished();
			}
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Sets the depth of the panel.
		/// </summary>
		/// <param name='position'>
		/// Position.
		/// </param>
		private void setDepth(int position)
		{
			Panel.depth = position;
		}
	}
}
