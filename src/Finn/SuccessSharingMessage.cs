/*
 * Shows an untitled info alert with the localized text for Message's key and an OK button.
 */
using UnityEngine;

namespace Finn
{
	public class SuccessSharingMessage : MonoBehaviour
	{
		public UILocalize Message;
		public InfoAlertView AlertView;
		
		public void Show()
		{
			AlertView.ShowInfoAlert(string.Empty, Localization.Get(Message.key), "OK");
		}
	}
}
