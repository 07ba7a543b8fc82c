// Stand-in for NGUI's UIButton with the project's own additions (IsSelected, KeepPressedState, ReleasePressedState, selected, selectedSprite): runs onClick while enabled and shows its state as sprite and colour.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	/// <summary>Project addition: the sprite and colour shown while IsSelected.</summary>
	public string selectedSprite;
	public Color selected = Color.white;
	/// <summary>Project addition: after a release the button stays pressed until ReleasePressedState().</summary>
	public bool KeepPressedState;
	[SerializeField] string mNormalSprite;
	bool mIsSelected;
	bool mPressed;

	/// <summary>Project addition: a latched selected look.</summary>
	public bool IsSelected { get { return mIsSelected; } set { mIsSelected = value; UpdateLook(); } }

	public string normalSprite { get { Init(); return mNormalSprite; } set { Init(); mNormalSprite = value; UpdateLook(); } }

	/// <summary>Enabled while the component is and its collider (if any) is; setting it switches the collider.</summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			UpdateLook();
		}
	}

	protected override void Init()
	{
		if (mInitDone) return;
		base.Init();
		UISprite sprite = tweenTarget.GetComponent<UISprite>();
		if (string.IsNullOrEmpty(mNormalSprite) && sprite != null) mNormalSprite = sprite.spriteName;
	}

	protected override void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		if (isPressed) mPressed = true;
		else if (!KeepPressedState) mPressed = false;
		UpdateLook();
	}

	void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}

	/// <summary>Project addition: drops a pressed look kept by KeepPressedState.</summary>
	public void ReleasePressedState()
	{
		mPressed = false;
		UpdateLook();
	}

	protected override void UpdateLook()
	{
		Init();
		bool on = isEnabled;
		mState = !on ? State.Disabled : mPressed ? State.Pressed : State.Normal;
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w != null) w.color = !on ? disabledColor : mIsSelected ? selected : mPressed ? pressed : defaultColor;
		UISprite sprite = w as UISprite;
		if (sprite == null) return;
		string name = !on ? disabledSprite : mIsSelected ? selectedSprite : mPressed ? pressedSprite : null;
		if (string.IsNullOrEmpty(name)) name = mNormalSprite;
		if (!string.IsNullOrEmpty(name)) sprite.spriteName = name;
	}
}
