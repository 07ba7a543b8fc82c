// Stand-in for NGUI's UIInput: a text field on a label; selection by OnSelect, typed text (Insert/DoBackspace or the TouchScreenKeyboard) kept in value and shown in the label, default text when empty; Submit runs onSubmit. Keeps the protected members TBUIInput builds on.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;
	protected static TouchScreenKeyboard mKeyboard;

	public UILabel label;
	public Color activeTextColor = Color.white;
	public int characterLimit = 0;
	public bool hideInput;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;
	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] protected bool mDoInit = true;
	[System.NonSerialized] protected int mSelectMe = -1;
	[System.NonSerialized] protected string mCached = "";
	[System.NonSerialized] protected UITexture mCaret;
	[System.NonSerialized] protected float mLastAlpha = 0f;
	[System.NonSerialized] protected float mNextBlink = 0f;
	[System.NonSerialized] protected UIWidget.Pivot mPivot = UIWidget.Pivot.Left;

	/// <summary>With hideInput the keyboard's own text field stays hidden (TBUIInput's "|" sentinel).</summary>
	public bool inputShouldBeHidden { get { return hideInput && label != null && label.multiLine == false; } }

	public string defaultText
	{
		get { if (mDoInit) Init(); return mDefaultText; }
		set { if (mDoInit) Init(); mDefaultText = value; UpdateLabel(); }
	}

	public string value
	{
		get { if (mDoInit) Init(); return mValue ?? ""; }
		set
		{
			if (mDoInit) Init();
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			UpdateLabel();
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value) { if (isSelected) UICamera.selectedObject = null; }
			else UICamera.selectedObject = gameObject;
		}
	}

	void Start() { if (mDoInit) Init(); }

	/// <summary>Takes the label's text and colour as the default text and colour.</summary>
	protected void Init()
	{
		mDoInit = false;
		if (label == null) return;
		mDefaultText = label.text;
		mDefaultColor = label.color;
		mPivot = label.pivot;
	}

	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected) OnSelectEvent();
		else OnDeselectEvent();
	}

	protected void OnSelectEvent()
	{
		selection = this;
		if (mDoInit) Init();
		if (label != null && NGUITools.GetActive(this))
		{
			label.color = activeTextColor;
			mKeyboard = TouchScreenKeyboard.Open(value);
			mCached = value;
			UpdateLabel();
		}
	}

	protected void OnDeselectEvent()
	{
		if (mDoInit) Init();
		if (label != null && NGUITools.GetActive(this))
		{
			if (string.IsNullOrEmpty(mValue)) { label.text = mDefaultText; label.color = mDefaultColor; }
			else label.text = mValue;
			RestoreLabelPivot();
		}
		mKeyboard = null;
		selection = null;
		UpdateLabel();
	}

	/// <summary>While selected, follows the keyboard's text and submits when it is done.</summary>
	void Update()
	{
		if (!isSelected || mKeyboard == null) return;
		if (mCached != mKeyboard.text) { mCached = mKeyboard.text; value = mCached; }
		if (mKeyboard.done || !mKeyboard.active)
		{
			if (!mKeyboard.wasCanceled) Submit();
			mKeyboard = null;
			isSelected = false;
		}
	}

	protected virtual void Insert(string text)
	{
		value = value + text;
	}

	protected void DoBackspace()
	{
		string v = value;
		if (v.Length > 0) value = v.Substring(0, v.Length - 1);
	}

	public void Submit()
	{
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = prev; }
	}

	/// <summary>Shows the value, or the default text in the default colour while empty and not selected.</summary>
	public void UpdateLabel()
	{
		if (label == null) return;
		if (mDoInit) Init();
		string v = mValue ?? "";
		if (string.IsNullOrEmpty(v) && !isSelected) { label.text = mDefaultText; label.color = mDefaultColor; }
		else label.text = v;
		mLastAlpha = label.finalAlpha;
	}

	protected void RestoreLabelPivot()
	{
		if (label != null && label.pivot != mPivot) label.pivot = mPivot;
	}
}
