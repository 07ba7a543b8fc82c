// Stand-in for NGUI's UILocalize: shows the localized text of its key on the label (or as the sprite name) of its object, at start and on OnLocalize.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	public string key;
	bool mStarted;

	public string value
	{
		set
		{
			if (string.IsNullOrEmpty(value)) return;
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) { lbl.text = value; return; }
			UISprite sp = GetComponent<UISprite>();
			if (sp != null) sp.spriteName = value;
		}
	}

	void OnEnable() { if (mStarted) OnLocalize(); }
	void Start() { mStarted = true; OnLocalize(); }

	void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel lbl = GetComponent<UILabel>();
			if (lbl != null) key = lbl.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
