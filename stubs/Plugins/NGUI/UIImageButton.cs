// Stand-in for NGUI's UIImageButton: a button that swaps its sprite by state; the project only refers to it, so it keeps the sprite names.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	void OnPress(bool pressed) { if (target != null && enabled) target.spriteName = pressed && !string.IsNullOrEmpty(pressedSprite) ? pressedSprite : normalSprite; }
}
