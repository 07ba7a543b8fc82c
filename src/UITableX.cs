/*
 * Lays out this object's child transforms in a grid. Each child's NGUI widget bounds are scaled by
 * its local scale, and positions step by per-column widths and per-row heights plus padding. The
 * direction setting chooses downward or upward growth and mirrors x for the Left variants. A pivot
 * pass then shifts every child by padding and, for Center or Right, by half or all of the table
 * width. Layout runs in Start and again in LateUpdate after repositionNow; it then optionally
 * constrains the table to its parent panel and calls onReposition.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/TableX")]
public class UITableX : UIWidgetContainer
{
	/// <summary>
	/// Only the Left variants mirror x, so the Right variants lay out the same as Down and Up.
	/// </summary>
	public enum Direction
	{
		Down,
		Up,
		RightDown,
		RightUp,
		LeftDown,
		LeftUp,
	}

	public enum PivotPosition
	{
		Left,
		Center,
		Right,
	}

	/// <summary>
	/// Cells per row; a value of 0 puts every child in a single row.
	/// </summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public PivotPosition pivotPosition = PivotPosition.Left;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool keepWithinPanel = false;
	public Vector2 padding = Vector2.zero;

	public delegate void OnReposition ();
	public OnReposition onReposition;

    /// <summary>
    /// Force-reset the position by the reposition next time.
    /// </summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

	// Internal values
	private UIPanel mPanel;
	private bool mInitDone = false;
	private bool mReposition = false;
	public static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

    private List<Transform> mChildren = new List<Transform>();

    public List<Transform> children
    {
        get {
            // The list is rebuilt only when the cache is empty, so Reposition clears it first to
            // pick up added or removed children.
            if (mChildren.Count == 0)
            {
				Transform myTrans = transform;
				mChildren.Clear();
				for (int i = 0; i < myTrans.childCount; ++i)
				{
					Transform t = myTrans.GetChild(i);
					if(t != null && t.gameObject != null)
					{
						if(!hideInactive || NGUITools.GetActive(t.gameObject))
						{
							mChildren.Add(t);
						}
					}
				}
			
				if (sorted) mChildren.Sort(SortByName);
			}
			return mChildren;
        }
    }
	
	private void RepositionVariableSize (List<Transform> children)
	{
		float x = 0f;
		float y = 0f;

		// Despite the names, cols counts grid rows and rows counts cells per row. For example, 7
		// children with columns = 3 give cols = 7/3 + 1 = 3 and rows = 3, so child 6 lands at
		// rowIndex 2, cellIndex 0.
		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;

		Bounds[,] bounds = new Bounds[cols, rows];
		// boundsRows holds one bounds per cell position and boundsCols one per row. Both start as
		// default Bounds at the origin, so every encapsulated range also contains (0,0,0).
		Bounds[] boundsRows = new Bounds[rows];
		Bounds[] boundsCols = new Bounds[cols];

		int cellIndex = 0;
		int rowIndex = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 s = t.localScale;
			b.min = Vector3.Scale(b.min, s);
			b.max = Vector3.Scale(b.max, s);
			bounds[rowIndex, cellIndex] = b;
			boundsRows[cellIndex].Encapsulate(b);
			boundsCols[rowIndex].Encapsulate(b);

			// With columns at 0 the wrap never triggers and rowIndex stays 0, matching cols = 1.
			if (++cellIndex >= columns && columns > 0)
			{
				cellIndex = 0;
				rowIndex++;
			}
		}
		
		cellIndex = 0;
		rowIndex = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform trans = children[i];
			Bounds b = bounds[rowIndex, cellIndex];
			Bounds br = boundsRows[cellIndex];
			Bounds bc = boundsCols[rowIndex];
			Vector3 pos = trans.localPosition;

			if (direction == Direction.Down || direction == Direction.RightDown || direction == Direction.LeftDown)
			{
				// extents.x - center.x equals -min.x, so this puts the widget's left edge at x.
				// The later += b.min.x - br.min.x + padding.x leaves pos.x = x - br.min.x +
				// padding.x, aligning every cell in a column to that column's left.
				pos.x = x + b.extents.x - b.center.x;
				// -extents.y - center.y equals -max.y, which puts the widget's top edge at -y.
				pos.y = -y - b.extents.y - b.center.y;
				// Half the difference between the widget's height and the row's height, minus
				// padding. A 20-high widget in a 40-high row with padding.y 2 gives pox = -12,
				// which moves it 12 units down.
				float pox = (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
				if (direction == Direction.LeftDown)
				{
					pos.y += pox;
					// Mirrors x so the widget's right edge sits at -x and cells run leftward.
					pos.x = (-x - b.extents.x - b.center.x);
					pos.x -= b.min.x - br.min.x + padding.x;
				}
				else
				{
					pos.y += pox;
					pos.x += b.min.x - br.min.x + padding.x;
				}
			}
			else if (direction == Direction.Up || direction == Direction.RightUp || direction == Direction.LeftUp)
			{
				pos.x = x + b.extents.x - b.center.x;
				// Here the widget's bottom edge sits at y, and subtracting pox shifts it upward.
				pos.y = y + b.extents.y - b.center.y;
				float pox = (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
				if (direction == Direction.LeftUp)
				{
					pos.y -= pox;
					pos.x = (-x - b.extents.x - b.center.x);
					pos.x -= b.min.x - br.min.x + padding.x;
				}
				else
				{
					pos.y -= pox;
					pos.x += b.min.x - br.min.x + padding.x;
				}
			}

			// Advances by the column's width plus padding on both sides; a 100-wide column with
			// padding.x 5 moves the next cell to x + 110.
			x += br.max.x - br.min.x + padding.x * 2f;
			trans.localPosition = pos;

			if (++cellIndex >= columns && columns > 0)
			{
				cellIndex = 0;
				rowIndex++;
				x = 0f;
				// The next row starts offset by this row's height plus twice padding.y.
				y += bc.size.y + padding.y * 2f;
			}
		}
		
		RepositionPivot(children);
	}
	
	public void RepositionPivot(List<Transform> children)
	{
		float width = 0;
		if(pivotPosition != PivotPosition.Left)
			width = NGUIMath.CalculateRelativeWidgetBounds(transform).size.x;
		
		// Re-position all children according to the pivot
		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform trans = children[i];
			Vector3 pos = trans.localPosition;
			// Every child shifts left by padding.x; Center also subtracts half the table width and
			// Right the full width.
			if(pivotPosition == PivotPosition.Center)
				pos.x -= width / 2f + padding.x;
			else if(pivotPosition == PivotPosition.Right)
				pos.x -= width + padding.x;
			else if(pivotPosition == PivotPosition.Left)
				pos.x -= padding.x;
			trans.localPosition = pos;
		}
	}

	/// <summary>
	/// Recalculate the position of all elements within the table, sorting them alphabetically if necessary.
	/// </summary>
	[ContextMenu("Execute")]
	public void Reposition ()
	{
		// In play mode, an active table that is not yet initialised only records the request;
		// Start later runs Init and Reposition.
		if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
		{
			mReposition = true;
			return;
		}

		if (!mInitDone) Init();

		mReposition = false;
		Transform myTrans = transform;

		// Auto-find widgets
		mChildren.Clear();

		// The getter rebuilds the list here because the cache was just emptied.
		List<Transform> ch = children;

		if (ch.Count > 0) { RepositionVariableSize(ch); }

		// mPanel is found by Init; without a parent UIPanel nothing is constrained.
		if (keepWithinPanel && mPanel != null)
		{ mPanel.ConstrainTargetToBounds(myTrans, true); }
		if (onReposition != null) onReposition();
	}

	/// <summary>
	/// Position the elements when the script starts.
	/// </summary>
    void Start()
    {
		Init();
        Reposition();
        // Disabled after the first layout, so LateUpdate stays idle until repositionNow re-enables
        // the component.
        enabled = false;
    }

	/// <summary>
	/// First-time initialization.
	/// </summary>

	void Init()
	{
		mInitDone = true;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	/// <summary>
	/// Reposition the children on LateUpdate if needed (more efficient than doing it when values change).
	/// </summary>

	void LateUpdate ()
	{
		
		if (mReposition) Reposition();
		// Runs a pending layout at most once, then turns the component off again.
		enabled = false;
	}
}
