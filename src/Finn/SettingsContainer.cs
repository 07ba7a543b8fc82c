/*
 * Hosts the settings page, the imprint page and a native web view. Show always opens on settings
 * with the imprint hidden, and the imprint button swaps the two. The cart button loads the store
 * page into the web view, with the current language as a query parameter. Button handlers are
 * hooked on enable and removed on disable, and every enable also initializes the web view again.
 */
using Finn;
using UnityEngine;

namespace Finn
{
	public class SettingsContainer : FinnPanel
	{
		public static string BaseUrl = "http://store.example/";
		public SettingsPanel Settings;
		public ImprintPanel Imprint;
		public UIButton ShowImprintButton;
		public NativeWebView WebView;
		public UIButton CartButton;
		public LanguageButton LanguageButton;

		public SettingsContainer()
		{
		}

		protected override void OnObjectEnabled()
		{
			base.OnObjectEnabled();
			EventDelegate.Add(ShowImprintButton.onClick, OnShowImprintButtonClick);
			EventDelegate.Add(Imprint.CloseButton.onClick, OnCloseImprintButtonClick);
			EventDelegate.Add(CartButton.onClick, OnShowCartButtonClick);
			InitializeWebView();
		}
		
		protected override void OnObjectDisabled()
		{
			base.OnObjectDisabled();
			EventDelegate.Remove(ShowImprintButton.onClick, OnShowImprintButtonClick);
			EventDelegate.Remove(Imprint.CloseButton.onClick, OnCloseImprintButtonClick);
			EventDelegate.Remove(CartButton.onClick, OnShowCartButtonClick);
		}



		public override void Show()
		{
			base.Show();
			Settings.Show();
			Imprint.Hide();
		}



		private void InitializeWebView()
		{
			WebView.InitNativeWebView();
		}



		private void OnShowImprintButtonClick()
		{
			Debug.Log("show imprint button click");
			Settings.Hide();
			Imprint.Show();
		}

		private void OnCloseImprintButtonClick()
		{
			Debug.Log("close imprint button click");
			// Only re-shows Settings; this handler does not hide the imprint panel.
			Settings.Show();
		}

		private void OnShowCartButtonClick()
		{
			WebView.LoadURL(GetBeastUrl());
		}

		private string GetBeastUrl()
		{
			// For example, a selected key of "CN" is lowercased to "cn", mapped to "zh", and gives
			// BaseUrl + "?ingame=0&lang=zh".
			return BaseUrl + "?ingame=0&lang=" + GetCurrentLanguage();
		}

		private string GetCurrentLanguage()
		{
			string currentLocalizationLanguage = LanguageButton.GetSelectedLanguageKey().ToLower();

			// convert cn language key to zh in url
			if (string.Equals(currentLocalizationLanguage, "cn", System.StringComparison.OrdinalIgnoreCase)) {
				currentLocalizationLanguage = "zh";
			}

			return currentLocalizationLanguage;
		}
	}
}
