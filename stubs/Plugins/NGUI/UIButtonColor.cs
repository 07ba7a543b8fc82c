// Stand-in for NGUI's UIButtonColor: a button's state (normal, pressed, disabled) shown as the colour of the tween target's widget.
using UnityEngine;

/// <summary>
/// Shows the state as the colour of tweenTarget's widget; unlike NGUI, which tweens it over
/// duration and handles hover, this stub sets colours at once and ignores hover.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;
	[SerializeField] Color mDefaultColor = Color.white;
	protected bool mInitDone;
	protected State mState = State.Normal;

	public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; UpdateLook(); } }
	public State state { get { return mState; } set { mState = value; UpdateLook(); } }
	public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

	protected virtual void Awake() { Init(); }

	protected virtual void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		state = isPressed ? State.Pressed : State.Normal;
	}

	/// <summary>Shows the state's colour on the target widget.</summary>
	protected virtual void UpdateLook()
	{
		Init();
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w == null) return;
		w.color = mState == State.Pressed ? pressed : mState == State.Disabled ? disabledColor : mState == State.Hover ? hover : mDefaultColor;
	}
}
