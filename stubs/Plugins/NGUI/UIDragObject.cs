// Stand-in for NGUI's UIDragObject: drags move the target transform by the drag delta.
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 dragMovement = Vector3.one;

	void OnDrag(Vector2 delta)
	{
		if (!enabled || target == null) return;
		Vector3 d = UICamera.ScreenDeltaToLocal(target, delta);
		target.localPosition += Vector3.Scale(d, dragMovement);
	}
}
