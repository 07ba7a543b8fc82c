using UnityEngine;

/// <summary>
/// Springs the parent scroll view so that the centered object moves to the center of its panel.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Center On Target")]
public class UICenterOnTarget : MonoBehaviour
{
    /// <summary>
    /// Strength of the spring, if not using momentum.
    /// </summary>

    public float springStrength = 8f;

    /// <summary>
    /// Optional offset applied to the target position.
    /// Useful if the target is a widget (possibly representing a scroll indicator), but you want to center on the panel instead.
    /// </summary>

    public Vector2 centerOffset;

    /// <summary>
    /// Callback to trigger when the spring finishes.
    /// </summary>

    public SpringPanel.OnFinished onFinished;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    /// <summary>
    /// Game object being centered on.
    /// </summary>

    public GameObject CenteredObject { get { return mCenteredObject; } set { mCenteredObject = value; Recenter(); } }

    /// <summary>
    /// Recenter whenever the component gets enabled.
    /// </summary>

    void OnEnable()
    {
        Recenter();
    }

    /// <summary>
    /// Recenter the scroll view on the centered object.
    /// </summary>

    public void Recenter()
    {
        Recenter(false);
    }

    /// <summary>
    /// Recenter the scroll view on the centered object.
    /// </summary>
    public void Recenter(bool forced)
    {
        // Recenter() does nothing while disabled, and Recenter(true) runs regardless.
        if (!forced && !enabled)
            return;

        if (mScrollView == null)
        {
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

            // Without a UIScrollView parent the component disables itself. Later non-forced calls
            // then return early.
            if (mScrollView == null)
            {
                TBLog.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work");
                enabled = false;
                return;
            }
        }

        if (mScrollView.panel == null)
        {
            return;
        }

        // Calculate the offset for centering the object within the panel
        Vector4 dr = mScrollView.panel.clipRange;
        Transform panelTrans = mScrollView.panel.cachedTransform;

        // Shift the panel position by the clipping center
        Vector3 panelCenter = panelTrans.localPosition;
        // clipRange x and y offset the clip center from the panel position, so adding them gives
        // the visible center in the parent's space.
        panelCenter.x += dr.x;
        panelCenter.y += dr.y;

        // Using the offset, calculate the centered position
        panelCenter.x += centerOffset.x;
        panelCenter.y += centerOffset.y;
        // Needs the panel to have a parent transform. The centerOffset has already been applied in
        // that same parent space.
        panelCenter = panelTrans.parent.TransformPoint(panelCenter); // The input was relative to the parent, so have to transform it back to world

        // Stop the scroll view
        mScrollView.currentMomentum = Vector3.zero;

        // If there's no object set then there's nothing to center on, we are done
        if (mCenteredObject != null)
        {
            // Convert the position of the centered object to relative coordinates
            Vector3 centeredPos = panelTrans.InverseTransformPoint(mCenteredObject.transform.position);
            // Convert the position of the centering point (panel) to the same coordinate space
            Vector3 centerPos = panelTrans.InverseTransformPoint(panelCenter);

            // Position difference is the difference from where the currently
            // centered object is to the center (where we want the centered object to go)
            Vector3 offset = centeredPos - centerPos;

            // Possibly constrain to only horizontal or vertical axis
            if (!mScrollView.canMoveHorizontally) offset.x = 0f;
            // Axes the scroll view cannot move along get no offset, so the spring only moves along
            // scrollable axes.
            if (!mScrollView.canMoveVertically) offset.y = 0f;
            offset.z = 0f;  // Ensure the Z is always zero, just in case

            // Spring the panel to this calculated position
            SpringPanel.Begin(mScrollView.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        }
    }

    /// <summary>
    /// Draw the visuals for the centering.
    /// </summary>

    void OnDrawGizmos()
    {
        float size = 50f;

        Gizmos.color = Color.green;
        if (mScrollView == null)
            mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);

        if (mScrollView != null)
        {
            // Editor-only cross with arms 50 units long, scaled by lossyScale, drawn at
            // centerOffset relative to the scroll view's parent.
            Vector3 start = Vector3.Scale((Vector3)centerOffset, transform.lossyScale);
            if (mScrollView.transform.parent != null) start += mScrollView.transform.parent.position;
            Gizmos.DrawLine(start + Vector3.Scale(Vector3.up, transform.lossyScale * size), start - Vector3.Scale(Vector3.up, transform.lossyScale * size));
            Gizmos.DrawLine(start + Vector3.Scale(Vector3.right, transform.lossyScale * size), start - Vector3.Scale(Vector3.right, transform.lossyScale * size));
        }
    }
}
