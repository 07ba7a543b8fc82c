// Stand-in for NGUI's UIWidget: a rectangle of width x height around its pivot, with colour, alpha and depth; answers its corners and follows its anchors.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public delegate void OnDimensionsChanged();

	public OnDimensionsChanged onChange;
	public bool autoResizeBoxCollider;
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { SetDimensions(value, mHeight); } }
	public int height { get { return mHeight; } set { SetDimensions(mWidth, value); } }
	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
	public virtual Texture mainTexture { get { return null; } set { } }
	public virtual Material material { get { return null; } set { } }
	public virtual Shader shader { get { return null; } set { } }
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>Changing the pivot keeps the widget where it is on screen: the transform moves by the change of the bottom-left corner.</summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = worldCorners[0];
			mPivot = value;
			Vector3 after = worldCorners[0];
			Vector3 pos = transform.position;
			pos.x += before.x - after.x;
			pos.y += before.y - after.y;
			transform.position = pos;
		}
	}

	/// <summary>Where the pivot sits in the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }

	public static Vector2 GetPivotOffset(Pivot p)
	{
		float x = (p == Pivot.TopLeft || p == Pivot.Left || p == Pivot.BottomLeft) ? 0f : (p == Pivot.TopRight || p == Pivot.Right || p == Pivot.BottomRight) ? 1f : 0.5f;
		float y = (p == Pivot.BottomLeft || p == Pivot.Bottom || p == Pivot.BottomRight) ? 0f : (p == Pivot.TopLeft || p == Pivot.Top || p == Pivot.TopRight) ? 1f : 0.5f;
		return new Vector2(x, y);
	}

	/// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
			return c;
		}
	}

	/// <summary>Sets the size (at least 2x2); fires onChange and resizes the collider when asked to.</summary>
	public void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, 2);
		h = Mathf.Max(h, 2);
		if (w == mWidth && h == mHeight) return;
		mWidth = w;
		mHeight = h;
		OnResize();
		if (autoResizeBoxCollider) ResizeCollider();
		if (onChange != null) onChange();
	}

	/// <summary>Called after a change of size; a label that sizes itself to its text lays it out again.</summary>
	protected virtual void OnResize() { }

	public virtual void MarkAsChanged() { }
	public virtual void MakePixelPerfect() { }

	/// <summary>Fits a BoxCollider on this object to the rectangle.</summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector3[] c = localCorners;
		box.center = (c[0] + c[2]) * 0.5f;
		box.size = new Vector3(mWidth, mHeight, 0f);
	}

	/// <summary>Each anchored side moves to its anchor; the free sides stay. Size and position follow.</summary>
	protected override void UpdateAnchors()
	{
		if (!isAnchored) return;
		Vector3[] c = localCorners;
		Vector3 lp = transform.localPosition;
		Vector3 s = transform.localScale;
		float left = lp.x + c[0].x * s.x, bottom = lp.y + c[0].y * s.y, right = lp.x + c[2].x * s.x, top = lp.y + c[2].y * s.y;
		if (leftAnchor.target) left = AnchorValue(leftAnchor, true);
		if (rightAnchor.target) right = AnchorValue(rightAnchor, true);
		if (bottomAnchor.target) bottom = AnchorValue(bottomAnchor, false);
		if (topAnchor.target) top = AnchorValue(topAnchor, false);
		float sx = s.x != 0f ? s.x : 1f, sy = s.y != 0f ? s.y : 1f;
		int w = Mathf.RoundToInt((right - left) / sx), h = Mathf.RoundToInt((top - bottom) / sy);
		SetDimensions(w, h);
		Vector2 po = pivotOffset;
		transform.localPosition = new Vector3(left + po.x * mWidth * sx, bottom + po.y * mHeight * sy, lp.z);
	}
}
