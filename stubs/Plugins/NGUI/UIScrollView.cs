// Stand-in for NGUI's UIScrollView: a clipped panel whose content moves with drags (along its movement axes, clip region kept in place) and springs back inside the clip region on release.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector2 customMovement = new Vector2(1f, 0f);
	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public float momentumAmount = 35f;
	public float scrollWheelFactor = 0.25f;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	Vector3 mMomentum = Vector3.zero;
	bool mDragged;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); } }

	/// <summary>The content's widgets in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	/// <summary>True when the content does not fit the clip region along a movement axis.</summary>
	public bool shouldMove
	{
		get
		{
			UIPanel p = panel;
			if (p == null || !disableDragIfFits) return true;
			Bounds b = bounds;
			Vector4 cr = p.clipRange;
			return (canMoveHorizontally && b.size.x > cr.z) || (canMoveVertically && b.size.y > cr.w);
		}
	}

	/// <summary>Moves the content, keeping the clip region where it is on screen.</summary>
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	Vector3 Axes(Vector3 d)
	{
		if (!canMoveHorizontally) d.x = 0f;
		if (!canMoveVertically) d.y = 0f;
		d.z = 0f;
		return d;
	}

	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		if (pressed)
		{
			mDragged = false;
			mMomentum = Vector3.zero;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			return;
		}
		if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
		if (mDragged && onDragFinished != null) onDragFinished();
		mDragged = false;
	}

	/// <summary>Moves by the current touch's drag delta (screen pixels).</summary>
	public void Drag()
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !shouldMove) return;
		if (!mDragged) { mDragged = true; if (onDragStarted != null) onDragStarted(); }
		MoveRelative(Axes(UICamera.ScreenDeltaToLocal(transform, UICamera.currentTouch.delta)));
	}

	public void Scroll(float delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || delta == 0f || !shouldMove) return;
		UIPanel p = panel;
		float step = (p != null ? p.clipRange.w : 100f) * scrollWheelFactor * delta;
		MoveRelative(Axes(new Vector3(step, -step, 0f)));
		if (restrictWithinPanel) RestrictWithinBounds(true);
	}

	/// <summary>Brings the content back inside the clip region, at once or by a spring; true when it had to move.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 offset = Axes(p.CalculateConstrainOffset(b.min, b.max));
		if (offset.sqrMagnitude <= 0.01f) return false;
		if (instant) MoveRelative(offset);
		else SpringPanel.Begin(gameObject, transform.localPosition + offset, 13f);
		return true;
	}

	/// <summary>Puts the content's top-left corner at the clip region's top-left (along the movement axes).</summary>
	public void ResetPosition()
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		Vector4 cr = p.clipRange;
		MoveRelative(Axes(new Vector3(cr.x - cr.z * 0.5f - b.min.x, cr.y + cr.w * 0.5f - b.max.y, 0f)));
	}

	/// <summary>The stand-in has no scroll bars.</summary>
	public virtual void UpdateScrollbars(bool recalculateBounds) { }
}
