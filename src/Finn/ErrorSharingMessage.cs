/*
 * Shows an alert with an empty title, the localized text of the configured key, and an OK button.
 */
using UnityEngine;

namespace Finn
{
	public class ErrorSharingMessage : MonoBehaviour
	{
		public UILocalize Message;
		public InfoAlertView AlertView;

		public void Show()
		{
			AlertView.ShowInfoAlert(string.Empty, Localization.Get(this.Message.key), "OK");
		}
	}
}
