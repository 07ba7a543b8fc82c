/*
 * Builds a share mail from localized book texts when the button is clicked. It passes subject and
 * body to a Java mail composer object that is created on each enable. The static SendMail instead
 * calls the native iOS mail function, and MailCompserMailCannotSendMail shows the error sharing
 * message.
 */
using System.Runtime.InteropServices;
using UnityEngine;


namespace Finn
{
	public class MailComposer : MonoBehaviour
	{
		[DllImport("__Internal")]
		private static extern void _SendMail(string toRecipient, string subject, string body);
		[DllImport("finnunityplugin")]
		private static extern void SendMail(string subject, string body);

		public UIButton Button;
		public BookRelatedData Subject;
		public BookRelatedData Body1;
		public BookRelatedData Body2;
		public BookRelatedData AppStoreLink;
		public ErrorSharingMessage SharingMessage;
		
		private AndroidJavaObject mailComposer;

		
		private void OnEnable()
		{
			mailComposer = new AndroidJavaObject("com.weltenex.finn.MailComposer");

			EventDelegate.Add(Button.onClick, OnSendMailClick);			
		}
		
		private void OnDisable()
		{
			EventDelegate.Remove(Button.onClick, OnSendMailClick);
		}
		
		private void OnSendMailClick()
		{
			string subject = Subject.GetBookRelatedLocalizedString();
			// The body has three lines: Body1, then AppStoreLink, then Body2, joined by newlines.
			string body = Body1.GetBookRelatedLocalizedString() + "\n" + AppStoreLink.GetBookRelatedLocalizedString() + "\n" + Body2.GetBookRelatedLocalizedString();
			
			Debug.Log("OnSendMailClick: subject = " + subject + " body = " + body);

			if (mailComposer != null) {
				mailComposer.Call("SendMail", new object[] {subject, body});
			}
		}
		
		/// <summary>
		/// Does nothing on any platform but iPhone, where recipient, subject and body go to the
		/// native function.
		/// </summary>
		public static void SendMail(string toRecipient, string subject, string body)
		{
			if (RuntimePlatform.IPhonePlayer == Application.platform) {
				_SendMail(toRecipient, subject, body);
			}
		}
		
		public void MailCompserMailCannotSendMail(string message)
		{
			// The incoming message string is ignored; only the error sharing message is shown.
			Debug.Log("mail client not configured");
			
			SharingMessage.Show();
		}
	}
}
