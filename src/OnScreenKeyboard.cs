using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An on-screen keyboard: its keys in row order (KeyboardController lays them out). A pressed
/// key raises KeyPressed; with ResetsToLowerCase the letters drop to lower case after the first
/// letter typed (a capital to start with).
/// </summary>
public class OnScreenKeyboard : MonoBehaviour
{
	public enum ReturnKeyStyle { Default }

	public List<OnScreenKeyboardKey> Keys = new List<OnScreenKeyboardKey>();
	public bool ResetsToLowerCase;

	public event KeyboardEventHandler KeyPressed;

	public void Press(OnScreenKeyboardKey key)
	{
		if (KeyPressed != null)
		{
			KeyPressed(this, new OnScreenKeyboardArguments(key));
		}
		if (ResetsToLowerCase && key.KeyClass == KeyClass.Normal)
		{
			foreach (OnScreenKeyboardKey k in Keys)
			{
				if (k.KeyClass == KeyClass.Normal)
				{
					setText(k, k.Letter.ToLower());
				}
			}
		}
	}

	/// <summary>
	/// The return keys show the style: "Return" for Default, else the style's name.
	/// </summary>
	public void UpdateReturnKeyStyle(ReturnKeyStyle style)
	{
		foreach (OnScreenKeyboardKey k in Keys)
		{
			if (k.KeyClass == KeyClass.Return)
			{
				setText(k, style == ReturnKeyStyle.Default ? "Return" : style.ToString());
			}
		}
	}

	void setText(OnScreenKeyboardKey key, string text)
	{
		if (key.KeyClass == KeyClass.Normal)
		{
			key.Letter = text;
		}
		UILabel label = key.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = text;
		}
	}
}
