/*
 * Base panel that turns fully transparent when enabled, fades in on Show, and fades out on Hide or
 * through its optional close button. OnObjectEnabled and OnObjectDisabled let subclasses hook into
 * enabling and disabling. OnPanelHidden is raised as soon as the fade-out starts, not when it
 * ends, and the panel's object stays active.
 */
using UnityEngine;

namespace Finn
{
	public class FinnPanel : MonoBehaviour
	{
		public UIPanel Panel;
		public UIButton CloseButton;

		private void OnEnable()
		{
			Panel.alpha = 0;
			if (CloseButton != null)
			{
				EventDelegate.Add(CloseButton.onClick, new EventDelegate.Callback(HandleCloseButtonClick));
			}
			OnObjectEnabled();
		}

		private void OnDisable()
		{
			if (CloseButton != null)
			{
				EventDelegate.Remove(CloseButton.onClick,  new EventDelegate.Callback(HandleCloseButtonClick));
			}
			OnObjectDisabled();
		}

		protected virtual void OnObjectEnabled()
		{
		}

		protected virtual void OnObjectDisabled()
		{
		}

		public virtual void Hide()
		{
			HideAnimated();
		}

		public virtual void Show()
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
			ShowAnimated();
		}

		public event System.Action OnPanelHidden;

		public void HandleCloseButtonClick()
		{
			HideAnimated();
		}

		void ShowAnimated()
		{
			TweenAlpha.Begin(Panel.gameObject, 0.3f, 1);
		}

		void HideAnimated()
		{
			TweenAlpha.Begin(Panel.gameObject, 0.3f, 0);
			if (OnPanelHidden != null)
			{
				OnPanelHidden();
			}
		}
	}
}
