// Stand-in for NGUI's UITable: lays its active children out in rows of `columns` cells (0 = all in one row), rows going down, by their widgets' bounds, from the top-left.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool keepWithinPanel;
	public OnReposition onReposition;
	public delegate void OnReposition();
	bool mReposition;

	public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	void Start() { Reposition(); }
	void LateUpdate() { if (mReposition) Reposition(); }

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.Compare(a.name, b.name));
		return list;
	}

	/// <summary>Each child's widgets' top-left goes to the next cell; rows are as high as their highest child.</summary>
	public void Reposition()
	{
		mReposition = false;
		float x = 0f, y = 0f, rowHeight = 0f;
		int col = 0;
		foreach (Transform t in GetChildList())
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 s = t.localScale;
			Vector3 min = Vector3.Scale(b.min, s), max = Vector3.Scale(b.max, s);
			t.localPosition = new Vector3(x + padding.x - min.x, -y - padding.y - max.y, t.localPosition.z);
			rowHeight = Mathf.Max(rowHeight, max.y - min.y + padding.y * 2f);
			x += max.x - min.x + padding.x * 2f;
			if (columns > 0 && ++col >= columns)
			{
				col = 0;
				x = 0f;
				y += rowHeight;
				rowHeight = 0f;
			}
		}
		if (keepWithinPanel)
		{
			UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
			if (p != null) p.ConstrainTargetToBounds(transform, true);
		}
		if (onReposition != null) onReposition();
	}
}
