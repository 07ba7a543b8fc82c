using UnityEngine;

/// <summary>
/// This script should be placed on the popup list. Works under the assumption that the
/// labels you have are named the same way the languages are. You can easily modify it
/// to use something like [language]Label instead.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Language Selection")]
[RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;

	void Start()
	{
		mList = GetComponent<UIPopupList>();

		if (Localization.knownLanguages != null)
		{
			// Items are only replaced when languages are known; otherwise the authored list stays.
			mList.items.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
			{
				mList.items.Add(Localization.knownLanguages[i]);
			}

			mList.value = Localization.language;
		}

		EventDelegate.Add(mList.onChange, OnChange);
	}

	void OnChange()
	{
		// UIPopupList.current is the list raising this event.
		Localization.language = UIPopupList.current.value;
	}
}
