// Stand-in for NGUI's UIRect: the base of widgets and panels; cached object/transform, alpha and final alpha, and the four anchors.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One side's anchor: a point at <c>relative</c> (0..1) across the target's rectangle plus <c>absolute</c> points.</summary>
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint() { }
		public AnchorPoint(float relative) { this.relative = relative; }
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = Mathf.FloorToInt(absolute + 0.5f); }
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }
	public abstract float alpha { get; set; }
	public abstract Vector3[] worldCorners { get; }
	public bool isAnchored { get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; } }

	/// <summary>This alpha times the final alpha of the nearest UIRect above.</summary>
	public float finalAlpha
	{
		get
		{
			for (Transform p = transform.parent; p != null; p = p.parent)
			{
				UIRect r = p.GetComponent<UIRect>();
				if (r != null) return alpha * r.finalAlpha;
			}
			return alpha;
		}
	}

	/// <summary>Anchors all four sides to go: left/bottom at its min plus the given points, right/top at its max plus the given points.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
		leftAnchor.Set(0f, left);
		bottomAnchor.Set(0f, bottom);
		rightAnchor.Set(1f, right);
		topAnchor.Set(1f, top);
		UpdateAnchors();
	}

	/// <summary>Runs every frame and when called: follows the anchors.</summary>
	public void Update() { UpdateAnchors(); }

	protected virtual void UpdateAnchors() { }

	/// <summary>The anchor side's value in the space of this object's parent: along x for left/right, along y for bottom/top.</summary>
	protected float AnchorValue(AnchorPoint a, bool horizontal)
	{
		Transform parent = transform.parent;
		UIRect r = a.target.GetComponent<UIRect>();
		if (r == null)
		{
			Vector3 p = parent != null ? parent.InverseTransformPoint(a.target.position) : a.target.position;
			return (horizontal ? p.x : p.y) + a.absolute;
		}
		Vector3[] c = r.worldCorners;
		Vector3 min = parent != null ? parent.InverseTransformPoint(c[0]) : c[0];
		Vector3 max = parent != null ? parent.InverseTransformPoint(c[2]) : c[2];
		return horizontal ? Mathf.Lerp(min.x, max.x, a.relative) + a.absolute : Mathf.Lerp(min.y, max.y, a.relative) + a.absolute;
	}
}
