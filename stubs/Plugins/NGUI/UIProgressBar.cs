// Stand-in for NGUI's UIProgressBar and UISlider: a value 0..1 (snapped to numberOfSteps) that runs onChange with UIProgressBar.current set; a slider's thumb can be dragged.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public Transform thumb;
	public int numberOfSteps = 0;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] protected UIWidget mFG;
	[SerializeField] protected float mValue = 1f;

	public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }
	public UIWidget foregroundWidget { get { return mFG; } set { mFG = value; } }

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float before = this.value;
			mValue = Mathf.Clamp01(value);
			if (Mathf.Approximately(before, this.value)) return;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UISlider : UIProgressBar
{
	void Start()
	{
		if (thumb != null) UIEventListener.Get(thumb.gameObject).onDrag += OnDragThumb;
	}

	/// <summary>A drag along the background moves the value by the dragged share of its width.</summary>
	void OnDragThumb(GameObject go, Vector2 delta)
	{
		if (!enabled) return;
		UIWidget track = mBG != null ? mBG : mFG;
		float w = track != null ? track.width : 100f;
		value = mValue + UICamera.ScreenDeltaToLocal(thumb, delta).x / w;
	}
}
