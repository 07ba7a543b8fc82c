/*
 * Builds and displays one popup from a PopupViewModel. Configure reads the handle, sets up
 * buttons, subtitles, width and clipping, then instantiates the content and title prefabs and
 * registers their containers, with BottomContainer, in adjustSizeToContent. Show must follow: it
 * applies background, shadow and dragging, and resizes the background before fading the panel in.
 * Button callbacks forward to the view model and, unless ClosePopupOnConfirmAndReject is false,
 * close the popup, reporting a PopupHandle to TBPopupManager and destroying this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.next.nguiextensions;
using com.seldelix.reader.utils;
using com.seldelix.reader.presentation.utils;

namespace com.seldelix.reader.presentation.popup
{
	public class TBMultiPopupViewController : MonoBehaviour
	{
		public UIPanel MainPanel;
		public TweenAlpha TweenAlpha;

		public UILocalizeX Confirm;
		public UILocalizeX Reject;

		public UILocalizeX Subtitle1;
		public UILocalizeX Subtitle2;

		public UIGridX ButtonGrid;
		public UIDragObject DragObject;
		public UISprite Background;
		public UIWidget BottomContainer;
		public GameObject ConfirmContainer;
		public GameObject RejectContainer;
		public GameObject ButtonSeparatorContainer;
		public UIWidget Subtitle1Container;
		public UIWidget Subtitle2Container;
		public UISprite Shadow;

		public AdjustSizeToContent adjustSizeToContent;

		private PopupViewModel ViewModel;

		private ContentWindowHandle handle;

		public UIContent Title;
		public UIContent Content;

		/*****************************************************************
		 * LAYOUT MANIPULATION (ONLY IF USED WITH CREATE BUTTONS FROM CODE)
		 *****************************************************************/
		[ContextMenu("Link Content")]
		public void LinkContent()
		{
			// Entry point for popups laid out by hand. It finds existing content under
			// BottomContainer and rebuilds the size-adjust list from scratch rather than appending
			// to it.
			Content = BottomContainer.gameObject.GetComponentInChildren<UIContent>();

			adjustSizeToContent.Widgets.Clear();
			adjustSizeToContent.Widgets.Add(BottomContainer);


			if (Content != null)
			{
				addContentToLayout();
			}

			// Title is not looked up here, so only a title already assigned to the field is laid
			// out.
			if (Title != null)
			{
				addTitleToLayout();
			}

			RefreshLayout();
			RefreshLayout();
		}

	    private void RefreshLayout()
	    {
			BottomContainer.Update();
			if (Content != null) Content.Container.Update();
            if (Title != null) Title.Container.Update();

			adjustSizeToContent.Refresh();
	    }

		public void Configure(ContentWindowHandle handle)
		{
            UserInteractionBlocker.ApplyStackHeight(MainPanel, handle.StackHeight, 0);
            this.handle = handle;
			this.ViewModel = handle.ViewModel;
            // Alpha starts just above zero so the popup stays effectively hidden until Show fades
            // it in; show only plays the tween while alpha is below 0.05.
            MainPanel.alpha = 0.01f;

			if (ViewModel.IsDraggable)
			{
				adjustClippingForDraggableArea();
			}

			applyWidth();
			handleConfirmationButton();
			handleRejectionButton();
			// This runs after both button handlers, which hide the separator when either text is
			// missing; here the separator is shown again only when both texts exist.
			handleBottomContainer();
			handleSubtitles();
			// This must follow handleSubtitles, because it reads which subtitle containers were
			// activated.
			repositionSubtitles();

			// This must follow the button handlers, since it reads which button containers they
			// left active.
			updateButtonColliderWidth();


			// Content is created before the title because addTitleToLayout anchors the title to
			// the content container.
			instantiateContentPrefab();
			addContentToLayout();

			if (ViewModel.TitlePrefab != null)
			{
				instantiateTitlePrefab();
				addTitleToLayout();
			}
		}

	    /// <summary>
	    /// A draggable popup keeps its clip centre but widens the clip region to the full screen
	    /// size in NGUI points, so it is not clipped while it moves.
	    /// </summary>
	    private void adjustClippingForDraggableArea()
	    {
			Vector4 origClip = MainPanel.baseClipRegion;
			Vector2 newSize = NGUIToolsX.GetScreenSizeInNGUIPoints(this.gameObject);

			MainPanel.baseClipRegion = new Vector4(origClip.x, origClip.y, newSize.x, newSize.y);
	    }

	    private void applyWidth()
		{
			// Zero, the default, and negative widths keep the prefab's background width.
			if (ViewModel.Width > 0)
			{
				Background.width = ViewModel.Width;
			}
		}

		private void handleConfirmationButton()
		{
			if (ViewModel.ConfirmationText == null)
			{
				// No confirmation button if no confirmationtext provided
				ConfirmContainer.SetActive(false);
				ButtonSeparatorContainer.SetActive(false);
			}
			else
			{
				if (ViewModel.BottomBackground == BackgroundColor.White)
				{
					// On a white bottom background the label switches to the dark font colour;
					// otherwise the prefab colour is kept.
					Confirm.gameObject.GetComponent<UILabel>().color = TBConst.BLACK_FONT_COLOR;
				}
				Confirm.LocaKey = ViewModel.ConfirmationText;
				ConfirmContainer.SetActive(true);

				// The added click handler only hides the keyboard when a KeyboardController
				// exists. Each call adds one more handler to the same listener.
				UIEventListener.Get(ConfirmContainer.gameObject).onClick += delegate(GameObject go)
				{
					if (KeyboardController.Instance != null)
					{
						KeyboardController.Instance.HideKeyboard(true);
					}
				};
			}
		}

		private void handleRejectionButton()
		{
			if (ViewModel.RejectionText == null)
			{
				// No rejection button if no rejectiontext provided
				RejectContainer.SetActive(false);
				ButtonSeparatorContainer.SetActive(false);
			}
			else
			{
				if (ViewModel.BottomBackground == BackgroundColor.White)
				{
					Reject.gameObject.GetComponent<UILabel>().color = TBConst.BLACK_FONT_COLOR;
				}
				Reject.LocaKey = ViewModel.RejectionText;
				RejectContainer.SetActive(true);

				// This mirrors the confirmation button: a click hides the keyboard when one
				// exists.
				UIEventListener.Get(RejectContainer.gameObject).onClick += delegate(GameObject go)
				{
					if (KeyboardController.Instance != null)
					{
						KeyboardController.Instance.HideKeyboard(true);
					}
				};
			}
		}

		/// <summary>
		/// Updates the button collider with to make it cover full width.
		/// Needed when only one ButtonContainer is active.
		/// </summary>
		private void updateButtonColliderWidth()
		{
			BoxCollider collider = null;

			// With exactly one button visible, its collider is widened to the full background
			// width. With both or neither visible, the colliders are left as they are.
			if (ConfirmContainer.activeSelf == true && RejectContainer.activeSelf == false)
			{
				collider = ConfirmContainer.GetComponent<BoxCollider>();
			}
			else if (ConfirmContainer.activeSelf == false && RejectContainer.activeSelf == true)
			{
				collider = RejectContainer.GetComponent<BoxCollider>();
			}

			if (collider != null)
			{
				adjustColliderSize(collider);
			}
		}

		private void adjustColliderSize(BoxCollider collider)
		{
			// Only the x size changes; for example, a background 400 wide gives a collider 400
			// wide, with height and depth unchanged.
			collider.size = new Vector3(Background.width, collider.size.y, collider.size.z);
		}

		private void handleBottomContainer()
		{
			// Both texts show the separator. No texts collapse BottomContainer to zero height,
			// which also puts the content at local y 0 in addContentToLayout.
			if (ViewModel.ConfirmationText != null && ViewModel.RejectionText != null)
			{
				ButtonSeparatorContainer.SetActive(true);
			}
			else if (ViewModel.ConfirmationText == null && ViewModel.RejectionText == null)
			{
				// If no buttons present, scrunch bottom container
				BottomContainer.height = 0;
				BottomContainer.bottomAnchor.Set(0, 0);
			}

			// BottomContainer is appended without clearing the list first, unlike LinkContent.
			adjustSizeToContent.Widgets.Add(BottomContainer);
		}

		private void handleSubtitles()
		{
			if (ViewModel.Subtitle1Text == null)
			{
				// No subtitle if no subtitletext provided
				Subtitle1Container.gameObject.SetActive(false);
			}
			else
			{
				Subtitle1Container.gameObject.SetActive(true);
				Subtitle1.LocaKey = ViewModel.Subtitle1Text;
			}

			if (ViewModel.Subtitle2Text == null)
			{
				// No subtitle if no subtitletext provided
				Subtitle2Container.gameObject.SetActive(false);
			}
			else
			{
				Subtitle2Container.gameObject.SetActive(true);
				Subtitle2.LocaKey = ViewModel.Subtitle2Text;
			}
		}

		private void repositionSubtitles()
		{
			// This runs only when both subtitles are visible; a single subtitle keeps its prefab
			// position.
			if (Subtitle1Container.gameObject.activeSelf && Subtitle2Container.gameObject.activeSelf)
			{
				// Each subtitle loads its own label settings into NGUIText before it is measured.
				Subtitle1.GetComponent<UILabel>().UpdateNGUIText();
				float sub1Width = NGUIText.CalculatePrintedSize(Subtitle1.GetComponent<UILabel>().processedText).x + 20;
				Subtitle2.GetComponent<UILabel>().UpdateNGUIText();
				float sub2Width = NGUIText.CalculatePrintedSize(Subtitle2.GetComponent<UILabel>().processedText).x + 20;

				// Each width includes 20 units of padding, and both subtitles are centred as one
				// row. For example, widths 100 and 60 give a total of 160 and x positions -30 and
				// 50.
				float boothWidth = sub1Width + sub2Width;

				Subtitle1Container.transform.localPosition = Vector3.right * (-boothWidth / 2 + sub1Width / 2);
				Subtitle2Container.transform.localPosition = Vector3.right * (boothWidth / 2 - sub2Width / 2);
			}
		}

		private void instantiateTitlePrefab()
		{
			// The title prefab must carry UIContent on its root object, since GetComponent does
			// not search children.
			Title = NGUITools.AddChild(DragObject.gameObject, ViewModel.TitlePrefab).GetComponent<UIContent>();

			if (ViewModel.Title != null)
			{
				// get the first LabelLocalize Script of the Title
				UILocalizeX LabelLocalize = Title.gameObject.GetComponentsInChildren<UILocalizeX>(true)[0];

				if (LabelLocalize != null)
				{
					LabelLocalize.LocaKey = ViewModel.Title.LocaKey;
					LabelLocalize.LocaParams = ViewModel.Title.LocaParams;
				}
			}
		}

		private void addTitleToLayout()
		{
			UIWidget TitleWidget = Title.Container;
			TitleWidget.pivot = UIWidget.Pivot.Bottom;

			// position content above content container
			TitleWidget.bottomAnchor.target = Content.Container.gameObject.transform;
			// Only the anchor targets are set; the prefab's anchor offsets decide where the title
			// sits relative to the content container.
			TitleWidget.topAnchor.target = Content.Container.gameObject.transform;

			adjustSizeToContent.Widgets.Add(TitleWidget);
		}

		private void instantiateContentPrefab()
		{
			Content = NGUITools.AddChild(BottomContainer.gameObject, ViewModel.ContentPrefab).GetComponent<UIContent>();

			if (ViewModel.Text != null)
			{
				// get the first LabelLocalize Script of the Content
				UILocalizeX LabelLocalize = Content.gameObject.GetComponentsInChildren<UILocalizeX>(true)[0];

				LabelLocalize.LocaKey = ViewModel.Text.LocaKey;
				LabelLocalize.LocaParams = ViewModel.Text.LocaParams;

				// Text is only set when the view model fell back to the default content prefab,
				// and this cast expects that prefab to carry DefaultContent.
				DefaultContent defContent = (DefaultContent)Content;
				// Measures the label, then either keeps the scroll view or removes it and
				// re-anchors the label.
				defContent.AdjustOrRemoveScrollView();
			}
		}

		private void addContentToLayout()
		{
			var ContentWidget = Content.Container;
			ContentWidget.pivot = UIWidget.Pivot.Bottom;

			ContentWidget.leftAnchor.target = DragObject.gameObject.transform;
			ContentWidget.rightAnchor.target = DragObject.gameObject.transform;


			// Content stretches horizontally with the drag object and, with a bottom pivot, is
			// lifted by BottomContainer.height to sit above the buttons; for example, height 80
			// puts it at y 80.
			ContentWidget.gameObject.transform.localPosition = Vector3.up * BottomContainer.height;

			adjustSizeToContent.Widgets.Add(ContentWidget);
		}


		/*******************
		 * VIEW MANIPULATION
		 *******************/

		public void Show(bool animated)
		{
			updateShadowVisibility();
			updateDraggable();
			updateBackground();

			// nb: The UIGridX is toggled on by UIGridX as a defensive measure (workaround for NGUI design flaws).
			// See UIGridX.MonoBehaviour.Awake() for more information
			ButtonGrid.enabled = true;
			ButtonGrid.Reposition();

			var adjustSize = Background.gameObject.GetComponent<AdjustSizeToContent>();

			// Inactive objects cannot run coroutines, so an inactive popup is sized and shown at
			// once; an active popup waits frames between refreshes.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(Co_adjustSizeAndShow(adjustSize, animated));
			}
			else
			{
				adjustSize.Refresh();
				updateColliderSize();
				show(animated);
			}
		}

		private IEnumerator Co_adjustSizeAndShow(AdjustSizeToContent adjustSize, bool animated)
		{
			adjustSize.Refresh();
			yield return null;
			adjustSize.Refresh();

			// yield on four frames to offset a bug in NGUI when the depth changes (caused by multiple popups).
			// Who knows why 4 frames? 3/2/1 frames causes the same bug...
			yield return null;
			yield return null;
			yield return null;

			// The last refresh settles the background size before its collider is resized to
			// match.
			adjustSize.Refresh();
			updateColliderSize();
			show(animated);
		}

		private void show(bool animated)
		{
			if (animated)
			{
				// avoid animating the tween when the popup is already visible
				if (MainPanel.alpha < 0.05f)
				{
					TweenAlpha.PlayForward();
				}
			}
			else
			{
				// Without animation the panel becomes fully visible at once, skipping the tween.
				MainPanel.alpha = 1;
			}
		}

		private void updateColliderSize()
		{
			Background.ResizeCollider();
		}

		private void updateShadowVisibility()
		{
			Shadow.gameObject.SetActive (ViewModel.HasShadow);
		}

		private void updateDraggable()
		{
			DragObject.enabled = ViewModel.IsDraggable;
		}

		private void updateBackground()
		{
			// Builds the sprite name from both colours in lower case; for example, top Blue and
			// bottom White give popup_bg_blue_white.
			var spriteName = string.Format ("popup_bg_{0}_{1}", 
				ViewModel.TopBackground.ToString().ToLower(), 
				ViewModel.BottomBackground.ToString().ToLower());
			Background.spriteName = spriteName;
		}

		// EVENT HANDLERS

		public void OnConfirmation()
		{
			// For a PopupHandle, the confirmation event also runs the handle's onDone callback
			// before ClosePopup reports the handle to TBPopupManager.
			ViewModel.Confirm();
			
			if (ViewModel.ClosePopupOnConfirmAndReject)
			{
				ClosePopup();
			}
			else
			{
				// When automatic closing is off, the listener must call ClosePopup itself, or the
				// popup stays open.
				TBLog.LogInfo("Please don't forget to call ClosePopup() to close the popup!!!!");
			}
		}

		public void OnRejection()
		{
			ViewModel.Reject();

			if (ViewModel.ClosePopupOnConfirmAndReject)
			{
				ClosePopup();
			}
			else
			{
				TBLog.LogInfo("Please don't forget to call ClosePopup() to close the popup!!!!");
			}
		}

		public void OnSubtitle1()
		{
			ViewModel.Subtitle1Clicked();
		}

		public void OnSubtitle2()
		{
			ViewModel.Subtitle2Clicked();
		}


		public void ClosePopup()
		{
			// Only PopupHandle instances are reported to TBPopupManager; a popup with a plain
			// ContentWindowHandle is just destroyed.
			if (handle is PopupHandle)
			{
				TBPopupManager.Instance.HandlePopupDone((PopupHandle)handle, true);
			}

			Destroy(gameObject);
		}
	}
}
