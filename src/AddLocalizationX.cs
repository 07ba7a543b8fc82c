using UnityEngine;

/// <summary>
/// This may be a teeny bit overkill but it sure does make it easy to add more languages to the game later!
/// </summary>

public class AddLocalizationX : MonoBehaviour
{
	public TextAsset[] languages;

	void Awake ()
	{
		LocalizationX.instance.AddLanguages(languages);
	}

	void OnDestroy()
	{
		// Removes the same array that Awake added, so the array must not change in between.
		LocalizationX.instance.RemoveLanguages(languages);
	}
}
