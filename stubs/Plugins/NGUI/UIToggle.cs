// Stand-in for NGUI's UIToggle: a checkbox; a click flips its value, a change runs onChange with UIToggle.current set and shows or hides the active sprite.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static UIToggle current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UIWidget activeSprite;
	public bool startsActive;
	bool mValue;
	bool mStarted;

	public bool value { get { return mStarted ? mValue : startsActive; } set { Set(value); } }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mValue = startsActive;
		if (activeSprite != null) activeSprite.alpha = mValue ? 1f : 0f;
	}

	void OnClick() { if (enabled) value = !value; }

	void Set(bool state)
	{
		if (!mStarted) { startsActive = state; return; }
		if (mValue == state) return;
		mValue = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}
}
