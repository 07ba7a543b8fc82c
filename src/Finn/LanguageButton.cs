/*
 * Ties a button to the global localization language. Each click moves Localization.language to the
 * next entry of Localization.knownLanguages, wrapping at the end, and mirrors it into
 * LocalizationX. SetSelectedLanguage sets a key directly, and GetSelectedLanguageKey reads the
 * current one back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Finn
{
	public class LanguageButton : MonoBehaviour
	{
		public UIButton Button;

		public int SelectedLanguage
		{
			get
			{
				return selectedSpriteIndex;
			}
			
			// Ignores the assigned value. It finds the current language's index (0 if the language
			// is not listed) and steps one on. For example, with three known languages and the
			// current one at index 2, (2 + 1) % 3 = 0 wraps to the first.
			set
			{
				int currentIndex = 0;
				for (int i = 0; i < Localization.knownLanguages.Length; i++) {
					string knownLanguage = Localization.knownLanguages[i];
					if (string.Equals(Localization.language, knownLanguage)) {
						currentIndex = i;
						break;
					}
				}
				
				int nextIndex = (currentIndex + 1) % Localization.knownLanguages.Length;
				Localization.language = Localization.knownLanguages[nextIndex];
				LocalizationX.instance.currentLanguage = Localization.language;
			}
		}
		
		private int selectedSpriteIndex = 0;
		private List<string> Languages = new List<string>() { "de", "en", "cn" };
		private Dictionary<string, string> SpriteLanguageCollection = new Dictionary<string, string>();

		public LanguageButton()
		{
		}
		
		private void OnEnable()
		{
			EventDelegate.Add(Button.onClick, OnLanguageButtonClick);
		}
		
		private void OnDisable()
		{
			EventDelegate.Remove(Button.onClick, OnLanguageButtonClick);
		}
		
		public void SetSupportedLanguages(string[] supportedLanguages)
		{
		}

		public void SetSelectedLanguage(String key)
		{
			// Sets both localization systems to the same key, the same way the click cycle does.
			Localization.language = key;
			LocalizationX.instance.currentLanguage = Localization.language;
		}
		
		public String GetSelectedLanguageKey()
		{
			return Localization.language;
		}
		
		private void OnLanguageButtonClick()
		{
			Debug.Log("on language button click");
			SelectedLanguage = SelectedLanguage + 1;
		}
		
		/*
		 *  returns language of sprite name
		 */
		private String GetDefaultLanguageKey(string spriteName)
		{
			// Checked in this order, so a name containing both Chin and Eng gives cn; any other
			// name falls back to de.
			if (spriteName.Contains("Chin")) {
				return "cn";
				
			} else if (spriteName.Contains("Eng")) {
				return "en";
				
			}
			
			return "de";
			
		}
	}
}
