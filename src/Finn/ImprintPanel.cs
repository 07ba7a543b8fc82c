/*
 * Runs three toggles as mutually exclusive tabs, each with its own content object (imprint,
 * privacy, support). The toggle handlers are hooked on enable and unhooked on disable. When a
 * toggle turns on, its handler switches the other two off, hides their content and shows its own.
 * Showing content first resets the scroll panel to the top, so a new tab does not open at the
 * previous tab's scroll position.
 */
using UnityEngine;

namespace Finn
{
	public class ImprintPanel : FinnPanel
	{
		public UIToggle ImprintButton;
		public UIToggle PrivacyButton;
		public UIToggle SupportButton;
		public BookRelatedData ImprintData;
		public UIPanel ScrollPanel;
		public GameObject ImprintContent;
		public GameObject PrivacyContent;
		public GameObject SupportContent;
		
		protected override void OnObjectEnabled()
		{
			base.OnObjectEnabled();
            
			EventDelegate.Add(ImprintButton.onChange, OnImprintButtonStateChanged);
			EventDelegate.Add(PrivacyButton.onChange, OnPrivacyButtonStateChanged);
			EventDelegate.Add(SupportButton.onChange, OnSupportButtonStateChanged);
		}
		
		protected override void OnObjectDisabled()
		{
			base.OnObjectDisabled();
            
			EventDelegate.Remove(ImprintButton.onChange, OnImprintButtonStateChanged);
			EventDelegate.Remove(PrivacyButton.onChange, OnPrivacyButtonStateChanged);
			EventDelegate.Remove(SupportButton.onChange, OnSupportButtonStateChanged);
		}
		
		/// <summary>
		/// Acts only when this toggle turns on. Switching the other toggles off fires their
		/// handlers too, but those return at once because their value is false.
		/// </summary>
		private void OnImprintButtonStateChanged()
		{
			if (ImprintButton.value) {
				DeselectButton(PrivacyButton);
				DeselectButton(SupportButton);
				
				HideContent(PrivacyContent);
				HideContent(SupportContent);

				// Called here only for its effect; the returned string is not used, and the
				// broadcast below makes the labels re-render before the content is shown.
				ImprintData.GetBookRelatedLocalizedString();
				
				// force uifont to rerender the text (UILocalizeX's OnLocalize takes the LocalizationX)
				UIRoot.Broadcast("OnLocalize", LocalizationX.instance);
				
				ShowContent(ImprintContent);
			}
		}
		
		private void OnPrivacyButtonStateChanged()
		{
			if (PrivacyButton.value) {
				DeselectButton(ImprintButton);
				DeselectButton(SupportButton);
				
				HideContent(ImprintContent);
				HideContent(SupportContent);
				ShowContent(PrivacyContent);
			}
		}
		
		private void OnSupportButtonStateChanged()
		{
			if (SupportButton.value) {
				DeselectButton(ImprintButton);
				DeselectButton(PrivacyButton);
				
				HideContent(ImprintContent);
				HideContent(PrivacyContent);
				ShowContent(SupportContent);
			}
		}
		
		private void DeselectButton(UIToggle toggle)
		{
			toggle.value = false;
		}
		
		private void ShowContent(GameObject content)
		{
			// The scroll reset comes before activation, so the content appears already at the top.
			ResetScrollPanelOffset();
			
			content.gameObject.SetActive(true);
		}
		
		private void HideContent(GameObject content)
		{
			content.gameObject.SetActive(false);
		}

		/// <summary>
		/// Puts the panel back to y = 0 (x and z are kept) and clears the clip offset, so both
		/// position and clipping return to the start together.
		/// </summary>
		private void ResetScrollPanelOffset()
		{
			ScrollPanel.transform.localPosition = new Vector3(ScrollPanel.transform.localPosition.x, 0.0f, ScrollPanel.transform.localPosition.z);
			ScrollPanel.clipOffset = Vector2.zero;
		}
	}
}
