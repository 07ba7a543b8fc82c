// Stand-in for NGUI's UIPopupList: a choice among items; setting the value runs onChange with UIPopupList.current set. A click picks the next item (the stand-in has no drop-down).
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public UILabel textLabel;
	[SerializeField] string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (textLabel != null) textLabel.text = value;
			UIPopupList prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	void OnClick()
	{
		if (!enabled || items.Count == 0) return;
		value = items[(items.IndexOf(mSelectedItem) + 1) % items.Count];
	}
}
