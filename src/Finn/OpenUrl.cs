/*
 * When the button is clicked, reads the localized book-related link and opens it with
 * Application.OpenURL. The click handler is hooked on enable and removed on disable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Finn
{
	public class OpenUrl : MonoBehaviour {
		public UIButton Button;
		public BookRelatedData Link;

		public OpenUrl()
		{
		}
		
		private void OnEnable()
		{
			EventDelegate.Add(Button.onClick, HandleOpenUrlClick);
		}
		
		private void OnDisable()
		{
			EventDelegate.Remove(Button.onClick, HandleOpenUrlClick);
		}
		
		private void HandleOpenUrlClick()
		{
			string url = Link.GetBookRelatedLocalizedString();
			
			Debug.Log("open url: " + url);
			
			Application.OpenURL(url);
		}
	}
}
