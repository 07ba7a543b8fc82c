/*
 * Tweens a UIWidget's width and height from one size to another, writing each interpolated size
 * through value. When updateTable is set, the first update searches the parents for a UITable and
 * flags it to reposition on every step; if none is found, the flag is cleared so the search is not
 * repeated. Begin starts from the widget's current size.
 */
using UnityEngine;

/// <summary>
/// Tween the width and height of a UIWidget.
/// </summary>

[RequireComponent(typeof(UIWidget))]
[AddComponentMenu("NGUI/Tween/Tween Size")]
public class TweenSize : UITweener
{

	/// <summary>
	/// if true a parent UITable is used to reposition after tweening changes.
	/// </summary>
	public bool updateTable;

	private UIWidget mWidget;

	private UITable mTable;

	public Vector2 from = Vector2.one;

	public Vector2 to = Vector2.one;

	public UIWidget cachedWidget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
			}
			return mWidget;
		}
	}

	public Vector2 value
	{
		get
		{
			return new Vector2(cachedWidget.width, cachedWidget.height);
		}
		set
		{
			// The casts truncate toward zero, so a tweened width of 120.9 becomes 120.
			cachedWidget.width = (int)value.x;
			cachedWidget.height = (int)value.y;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		// Linear blend: from (100,50) to (200,150) at factor 0.25 gives (125,75).
		value = from * (1f - factor) + to * factor;
		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(gameObject);
				if (mTable == null)
				{
					updateTable = false;
					return;
				}
			}
			mTable.repositionNow = true;
		}
	}

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenSize Begin(GameObject go, float duration, Vector2 size)
	{
		TweenSize comp = UITweener.Begin<TweenSize>(go, duration);
		comp.from = comp.value;
		comp.to = size;

		// A zero or negative duration applies the end size at once and disables the tweener so it
		// never animates.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue() { from = value; }

	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue() { to = value; }

	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart() { value = from; }

	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd() { value = to; }
}
