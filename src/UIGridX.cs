using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple grid -- attach to an empty game object to create a grid of child objects, be it buttons or draggable panels.
/// The grid can be pivoted horizontally and vertically and optionally kept within its panel.
/// </summary>

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/GridX")]
public class UIGridX : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    };

    public enum HorizontalPivotPosition
    {
        Left,
        Center,
        Right
    };

    public enum VerticalPivotPosition
    {
        Top,
        Center,
        Bottom
    };

    public delegate void OnReposition();

    public Arrangement arrangement              = Arrangement.Horizontal;
    public HorizontalPivotPosition horizontalPivotPosition      = HorizontalPivotPosition.Left;
    public VerticalPivotPosition verticalPivotPosition        = VerticalPivotPosition.Top;
    public int maxPerLine                       = 0;
    public bool animateSmoothly                 = false;
    public bool sorted                          = false;
    public bool keepWithinPanel                 = false;
    public float cellWidth                      = 200f;
    public float cellHeight                     = 200f;
    public bool hideInactive                    = true;
    public OnReposition onReposition;

    bool mReposition                            = false;
    UIPanel mPanel;
    bool mInitDone                              = false;

    /// <summary>
    /// Want to reposition the children? Set this to 'true' instead of calling Reposition as it guarantees that the repositioning will happen only once per frame.
    /// </summary>

    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    /// <summary>
    /// Cache the components.
    /// </summary>

    void Init () 
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    /// <summary>
    /// Cache the components.
    /// </summary>

    void Start()
    {
        if (!mInitDone)
            Init();
        // The first layout is placed directly, without springs, so children do not animate in from
        // their scene positions. The setting is restored afterwards.
        var shouldAnimate = animateSmoothly;
        animateSmoothly = false;
        Reposition();
        animateSmoothly = shouldAnimate;
        // The grid stays disabled until repositionNow enables it for one Update.
        enabled = false;
    }

    /// <summary>
    /// Are we waiting for a reposition? If so, do it now.
    /// </summary>

    void Update ()
    {
        if (mReposition)
            Reposition();
        // Disabling after each pass keeps Update from running every frame.
        enabled = false;
    }

    /// <summary>
    /// Used for sorting the child transforms alphabetically.
    /// </summary>

    public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

    /// <summary>
    /// Recalculate the position of all elements within the grid, sorting them alphabetically if necessary.
    /// </summary>

    [ContextMenu("Execute")]
    public void Reposition()
    {
        if (Application.isPlaying && !mInitDone && NGUITools.GetActive(this))
        {
            mReposition = true;
        }

        if (!mInitDone) 
            Init();

        mReposition = false;
        Transform t = transform;
        var maxXBlocks = 0;
        var maxYBlocks = 0;

        //find the children
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (child)
            {
                if (!hideInactive || NGUITools.GetActive(child.gameObject))
                    children.Add(child);
            }
        }
        if (sorted)
            children.Sort(SortByName);
        
        //figure out the width + height of the children
        int rows;
        int columns;
        if (maxPerLine != 0)
        {
            // Example: 7 children at 3 per line give 3 rows and 3 columns. With maxPerLine 0 all
            // children share one row, and there are 0 rows when no children are present.
            rows = Mathf.CeilToInt((float)children.Count / (float)maxPerLine);
            columns = Mathf.Min(children.Count, maxPerLine);
        }
        else
        {
            rows = Mathf.Min(children.Count, 1);
            columns = children.Count;
        }

        float totalWidth;
        float totalHeight;
        // In Vertical arrangement a line runs along y, so width and height swap.
        if (arrangement == Arrangement.Horizontal)
        {
            totalWidth = cellWidth * columns;
            totalHeight = cellHeight * rows;
        }
        else
        {
            totalWidth = cellWidth * rows;
            totalHeight = cellHeight * columns;
        }

        var centerOffset = Vector3.zero;

        // Pivot offsets assume children are centered in their cells. Example with 3 columns of
        // 200: Center gives -200 so cells sit at -200, 0 and 200, and Right gives -500.
        if (horizontalPivotPosition == HorizontalPivotPosition.Left)
        {
            centerOffset += Vector3.right * cellWidth * 0.5f;
        } 

        else if (horizontalPivotPosition == HorizontalPivotPosition.Center)
        {
            centerOffset += Vector3.right * (-totalWidth * 0.5f + cellWidth * 0.5f);
        } 

        else if (horizontalPivotPosition == HorizontalPivotPosition.Right)
        {
            centerOffset += Vector3.right * (-totalWidth + cellWidth * 0.5f);
        }

        // Top adds no vertical offset. Example: 2 rows of 200 with Center give +100, so rows sit
        // at 100 and -100.
        if (verticalPivotPosition == VerticalPivotPosition.Center)
        {
            centerOffset += Vector3.up * (totalHeight * 0.5f - cellHeight * 0.5f);
        } 
        else if (verticalPivotPosition == VerticalPivotPosition.Bottom)
        {
            centerOffset += Vector3.up * (totalHeight - cellHeight);
        }

        for (int i = 0, imax = children.Count; i < imax; ++i)
        {
            Transform child = children[i];
            if (!NGUITools.GetActive(child.gameObject) && hideInactive) continue;

            float depth = child.localPosition.z;
            Vector3 pos;

            if (arrangement == Arrangement.Horizontal)
            {
                pos = new Vector3(cellWidth * maxXBlocks, -cellHeight * maxYBlocks, depth);
            }
            else
            {
                pos = new Vector3(cellWidth * maxYBlocks, -cellHeight * maxXBlocks, depth);
            }


            pos += centerOffset;

            // Springs are used only in play mode. In the editor, since ExecuteInEditMode is set,
            // positions are assigned directly.
            if (animateSmoothly && Application.isPlaying)
                SpringPosition.Begin(child.gameObject, pos, 15f);
            else
                child.localPosition = pos;


            if (++maxXBlocks >= maxPerLine && maxPerLine > 0)
            {
                maxXBlocks = 0;
                maxYBlocks++;
            }
        }

        // Requires a UIPanel found by Init. Without one, keepWithinPanel has no effect.
        if (keepWithinPanel && mPanel != null)
            mPanel.ConstrainTargetToBounds(t, true);

        // Fires once all targets are set, while springs may still be moving.
        if (onReposition != null) onReposition();
    }
}
