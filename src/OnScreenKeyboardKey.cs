using UnityEngine;

/// <summary>
/// One key of an on-screen keyboard: its place in the rows, its sprite, what it does and the
/// letter it types. A click on it is reported through the keyboard it belongs to.
/// </summary>
public class OnScreenKeyboardKey : MonoBehaviour
{
	public int ColumnIndex;
	public int RowIndex;
	public UISprite Sprite;
	public KeyClass KeyClass;
	public string Letter = string.Empty;

	void OnClick()
	{
		OnScreenKeyboard keyboard = NGUITools.FindInParents<OnScreenKeyboard>(gameObject);
		if (keyboard != null)
		{
			keyboard.Press(this);
		}
	}
}
