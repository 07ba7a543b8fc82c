// Stand-in for NGUI's UIPanel: keeps depth, alpha, render queue and clipping values; answers its clip rectangle and keeps targets inside it.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	/// <summary>Rebuilds the panel's draw calls at once in NGUI; nothing is drawn here.</summary>
	public void Refresh() { }

	public enum RenderQueue { Automatic, StartAt, Explicit }

	public static List<UIPanel> list = new List<UIPanel>();
	public RenderQueue renderQueue = RenderQueue.Automatic;
	public int startingRenderQueue = 3000;
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	/// <summary>Clip centre (x, y) and size (z, w) in the panel's own space, before the clip offset.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
	/// <summary>The clip region moved by the clip offset.</summary>
	public Vector4 clipRange { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }

	public void SetDirty() { }

	/// <summary>Without clipping: the screen's size in the root's points around the panel.</summary>
	public override Vector3[] worldCorners
	{
		get
		{
			Vector4 cr = clipRange;
			if (mClipping == UIDrawCall.Clipping.None)
			{
				UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
				float h = root != null ? root.activeHeight : Screen.height;
				cr = new Vector4(0f, 0f, Screen.height > 0 ? h * Screen.width / Screen.height : h, h);
			}
			float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f, x1 = x0 + cr.z, y1 = y0 + cr.w;
			Transform t = transform;
			return new Vector3[] { t.TransformPoint(new Vector3(x0, y0, 0f)), t.TransformPoint(new Vector3(x0, y1, 0f)), t.TransformPoint(new Vector3(x1, y1, 0f)), t.TransformPoint(new Vector3(x1, y0, 0f)) };
		}
	}

	/// <summary>The move (in panel space) that brings the rectangle min..max inside the clip region; zero without clipping.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		if (mClipping == UIDrawCall.Clipping.None) return Vector3.zero;
		Vector4 cr = clipRange;
		Vector2 half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
		if (mClipping == UIDrawCall.Clipping.SoftClip) { half.x -= mClipSoftness.x; half.y -= mClipSoftness.y; }
		Vector2 areaMin = new Vector2(cr.x - half.x, cr.y - half.y), areaMax = new Vector2(cr.x + half.x, cr.y + half.y);
		return NGUIMath.ConstrainRect(min, max, areaMin, areaMax);
	}

	/// <summary>Moves the target (its widgets' bounds) inside the clip region, at once or by a spring; true when it had to move.</summary>
	public bool ConstrainTargetToBounds(Transform target, bool immediate)
	{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform, target);
		Vector3 offset = CalculateConstrainOffset(b.min, b.max);
		if (offset.sqrMagnitude <= 0f) return false;
		if (immediate) target.localPosition += offset;
		else SpringPosition.Begin(target.gameObject, target.localPosition + offset, 13f).worldSpace = false;
		return true;
	}
}
