// Stand-in for NGUI's UIForwardEvents: sends the chosen NGUI messages on its object on to the target object.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onPress;
	public bool onClick;
	public bool onSelect;
	public bool onDrag;
	public bool onScroll;

	void OnPress(bool pressed) { if (onPress) Forward("OnPress", pressed); }
	void OnClick() { if (onClick) Forward("OnClick", null); }
	void OnSelect(bool selected) { if (onSelect) Forward("OnSelect", selected); }
	void OnDrag(Vector2 delta) { if (onDrag) Forward("OnDrag", delta); }
	void OnScroll(float delta) { if (onScroll) Forward("OnScroll", delta); }

	void Forward(string funcName, object arg) { if (target != null && enabled) UICamera.Notify(target, funcName, arg); }
}
