using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simple grid -- attach to an empty game object to create a grid of child objects, be it buttons or draggable panels.
/// If used with UIScrollView, this script will auto-update its scroll bars.
/// </summary>

[ExecuteInEditMode]
public class UICustomGrid : MonoBehaviour {

    public enum Arrangement {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement           = Arrangement.Horizontal;
    /// <summary>
    /// 0 means no wrap, so all children go into one line.
    /// </summary>
    public int maxPerLine                    = 0;
    public bool repositionNow                = false;
    public bool sorted                       = false;
    public float cellWidth                   = 200f;
    public float cellHeight                  = 200f;
    public bool hideInactive                 = true;

    private bool mStarted                    = false;

    void Start () {
        mStarted = true;
        Reposition();
    }

    void Update () {
        if (repositionNow) {
            repositionNow = false;
            Reposition();
        }
    }

    public static int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }

    /// <summary>
    /// Recalculate the position of all elements within the grid, sorting them alphabetically if necessary.
    /// </summary>

    public void Reposition() {
        // Before Start runs, calls only set the flag, and Update performs the layout.
        if (!mStarted) {
            repositionNow = true;
            return;
        }

        Transform myTrans    = transform;
        var maxYblocks       = 0;
        var maxXblocks       = 0;

        if (sorted) {
            List<Transform> list = new List<Transform>();

            for (int i = 0; i < myTrans.childCount; ++i) {
                Transform t = myTrans.GetChild(i);
                if (t) {
                    if (!hideInactive || NGUITools.GetActive(t.gameObject)) list.Add(t);
                }
            }
            list.Sort(SortByName);

            for (int i = 0, imax = list.Count; i < imax; ++i) {
                Transform t = list[i];
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
                float depth = t.localPosition.z;

                // Horizontal places items along x and wraps rows downward, while Vertical swaps
                // the axes. Example: with maxPerLine 3 and 200-point cells, the 4th item is at (0,
                // -200) horizontally and at (200, 0) vertically.
                t.localPosition = (arrangement == Arrangement.Horizontal) ?
                                   new Vector3(cellWidth * maxXblocks, -cellHeight * maxYblocks, depth) :
                                   new Vector3(cellWidth * maxYblocks, -cellHeight * maxXblocks, depth);

                // The pre-increment counts the item just placed before testing for a wrap.
                if (++maxXblocks >= maxPerLine && maxPerLine > 0) {
                    maxXblocks = 0;
                    maxYblocks++;
                }
            }
        }
        else
        {
            for (int i = 0; i < myTrans.childCount; ++i)
            {
                Transform t = myTrans.GetChild(i);
                if (!NGUITools.GetActive(t.gameObject) && hideInactive) continue;
                float depth = t.localPosition.z;

                t.localPosition = (arrangement == Arrangement.Horizontal) ?
                                   new Vector3(cellWidth * maxXblocks, -cellHeight * maxYblocks, depth) :
                                   new Vector3(cellWidth * maxYblocks, -cellHeight * maxXblocks, depth);

                if (++maxXblocks >= maxPerLine && maxPerLine > 0) {
                    maxXblocks = 0;
                    maxYblocks++;
                }
            }
    }

    // Lets a parent scroll view recompute its bounds after children have moved.
    UIScrollView drag = NGUITools.FindInParents<UIScrollView>(gameObject);
    if (drag != null) drag.UpdateScrollbars(true);
  }

  /// <summary>
  /// Center the grid view over its elements
  /// </summary>
  public void CenterGridView() {
    var positionX = computeXPostiton();
    var positionY = computeYPosition();
    gameObject.transform.localPosition = new Vector2(positionX, positionY);
  }

  /// <summary>
  /// Counts every child, including inactive ones, and uses integer division. Example with 200-point
  /// cells: 4 children give -300 and 3 children give -200, which is the negated middle of the row.
  /// </summary>
  private float computeXPostiton() {
    float xPosition = transform.position.x;
    int childrenCount = transform.childCount;
    if (maxPerLine != 0 && childrenCount > maxPerLine) // number of children excedes one horizontal line, so half of max their count will be used to calculate the position
      childrenCount = maxPerLine;
    if (childrenCount % 2 == 0) // is number of children per line is even, we are adding a half cell width to continue on the right width
      xPosition = -(childrenCount / 2 * cellWidth) + (cellWidth / 2);
    else
      xPosition = -(childrenCount / 2 * cellWidth);
    return xPosition;
  }

  /// <summary>
  /// Rows are the child count divided by maxPerLine, rounded up, or 1 when maxPerLine is 0. Example
  /// with 200-point cells: 7 children at 3 per line give 3 rows and y = 200, while 2 rows give 100.
  /// </summary>
  private float computeYPosition() {
    float yPosition = transform.position.y;
    int childrenCount = transform.childCount;
    int rowsCount = 1;
    if (maxPerLine != 0) {
      if(childrenCount % maxPerLine == 0) {
        rowsCount = childrenCount / maxPerLine;
      } else {
        rowsCount = childrenCount / maxPerLine + 1;
      }
    
    }
    if (rowsCount % 2 == 0) // is number of rows is even, we are adding a half cell height to keep the vertical alignement right
      yPosition = rowsCount / 2 * cellHeight - (cellHeight / 2);
    else
      yPosition = rowsCount / 2 * cellHeight;
    return yPosition;
  }
}
