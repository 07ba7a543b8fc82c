/*
 * Shows an info message natively. On iPhone it raises a system alert through the linked native
 * function; then, whenever the Java toast object made in Start exists, it also shows a toast
 * carrying only the message.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Finn
{
	public class InfoAlertView : MonoBehaviour
	{
		
		[DllImport("__Internal")]
		private static extern void _ShowInfoAlert(string title, string message, string cancelButtonTitle);
		
		[DllImport("finnunityplugin")]
		private static extern void showInfoMessage(string message);
		
		private AndroidJavaObject toast;
		
		private void Start()
		{
			toast = new AndroidJavaObject("com.weltenex.finn.InfoToast");
		}
		
		
		public void ShowInfoAlert(string title, string message, string cancelButtonTitle)
		{
			if (RuntimePlatform.IPhonePlayer == Application.platform) {
				_ShowInfoAlert(title, message, cancelButtonTitle);
			}
			
			Debug.Log("InfoAlertView: about to call a toast with message " + message);
			
			// This is still null if ShowInfoAlert runs before Start; then only the log happens.
			if (toast != null)
			{
				toast.Call("showInfoMessage", new object[] {message});
			}
		}
	}
}
