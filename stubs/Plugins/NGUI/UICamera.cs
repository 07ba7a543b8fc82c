// Stand-in for NGUI's UICamera: turns a tap, hold or drag on an object (given by the player or a test, no raycast) into NGUI's messages OnPress/OnClick/OnDrag/OnSelect sent by SendMessage. An object that a touch can't hit (collider off, or no widget of it seen) gets nothing.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>The one finger of the stand-in: what it pressed and how far it moved.</summary>
	public class MouseOrTouch
	{
		public GameObject pressed;
		public GameObject current;
		public Vector2 delta;
		public Vector2 totalDelta;
		public bool dragStarted;
		/// <summary>The screen point where the finger went down.</summary>
		public Vector3 downPos;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static Camera currentCamera;
	public static RaycastHit lastHit;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static int currentTouchID = -1;
	static GameObject mSelected;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	/// <summary>The camera of the first enabled UICamera, else the main camera.</summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera uc in list)
				if (uc != null && uc.cachedCamera != null) return uc.cachedCamera;
			return Camera.main;
		}
	}

	/// <summary>Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); if (currentCamera == null) currentCamera = cachedCamera; }
	void OnDisable() { list.Remove(this); }

	/// <summary>Press and release on the object: OnPress(true), OnSelect(true), OnPress(false), OnClick.</summary>
	public static void Tap(GameObject go)
	{
		Hold(go, true);
		Hold(go, false);
	}

	/// <summary>Press (true) or release (false). A release without a drag in between also sends OnClick to the pressed object, as NGUI does.</summary>
	public static void Hold(GameObject go, bool pressed)
	{
		if (pressed)
		{
			if (!CanBeHit(go))
			{
				System.Console.WriteLine("can't hit " + go.name);
				return;
			}
			Prepare(go);
			currentTouch.pressed = go;
			currentTouch.downPos = currentCamera != null ? currentCamera.WorldToScreenPoint(go.transform.position) : Vector3.zero;
			currentTouch.delta = Vector2.zero;
			currentTouch.totalDelta = Vector2.zero;
			currentTouch.dragStarted = false;
			Notify(go, "OnPress", true);
			selectedObject = go;
		}
		else
		{
			if (currentTouch.pressed == null && !CanBeHit(go)) return;
			GameObject target = currentTouch.pressed != null ? currentTouch.pressed : go;
			Prepare(target);
			currentTouch.pressed = null;
			Notify(target, "OnPress", false);
			if (!currentTouch.dragStarted && target == go) Notify(go, "OnClick", null);
			currentTouch.dragStarted = false;
		}
	}

	/// <summary>A drag by delta (screen pixels) on the object: OnDrag(delta). If the object is not held yet it is pressed before and released after (no click).</summary>
	public static void Drag(GameObject go, Vector2 delta)
	{
		bool held = currentTouch.pressed == go && go != null;
		if (!held && !CanBeHit(go)) return;
		if (!held) Hold(go, true);
		Prepare(go);
		currentTouch.delta = delta;
		currentTouch.totalDelta += delta;
		currentTouch.dragStarted = true;
		if (currentCamera != null && go != null) {
			// The hit point follows the finger from where it went down, as the ray under a moving touch does.
			RaycastHit hit = lastHit;
			hit.point = currentCamera.ScreenToWorldPoint(currentTouch.downPos + (Vector3)currentTouch.totalDelta);
			lastHit = hit;
		}
		Notify(go, "OnDrag", delta);
		if (!held) Hold(go, false);
	}

	static void Prepare(GameObject go)
	{
		currentTouch.current = go;
		if (go == null) return;
		Camera cam = null;
		foreach (UICamera uc in list)
			if (uc != null && uc.cachedCamera != null && (uc.cachedCamera.cullingMask & (1 << go.layer)) != 0) { cam = uc.cachedCamera; break; }
		if (cam == null) cam = NGUITools.FindCameraForLayer(go.layer);
		currentCamera = cam != null ? cam : mainCamera;
		RaycastHit hit = lastHit;
		hit.point = go.transform.position;
		hit.collider = go.GetComponent<Collider>();
		lastHit = hit;
	}

	/// <summary>A touch hits an object unless its collider is off or it has widgets and none of them is seen (final alpha 0).</summary>
	static bool CanBeHit(GameObject go)
	{
		if (go == null) return true;
		Collider collider = go.GetComponent<Collider>();
		if (collider != null && !collider.enabled) return false;
		UIWidget[] widgets = go.GetComponents<UIWidget>();
		foreach (UIWidget w in widgets)
			if (w.finalAlpha > 0f) return true;
		return widgets.Length == 0;
	}

	/// <summary>Sends the message to an active object, like NGUI's notification of the touched object.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !NGUITools.GetActive(go)) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A drag delta in screen pixels as a movement in the local space of t's parent (through the UIRoot's points per pixel and the parents' scale).</summary>
	public static Vector3 ScreenDeltaToLocal(Transform t, Vector2 delta)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(t.gameObject);
		float perPixel = (root != null && Screen.height > 0) ? (float)root.activeHeight / Screen.height : 1f;
		Vector3 d = new Vector3(delta.x * perPixel, delta.y * perPixel, 0f);
		if (root == null || t.parent == null) return d;
		Vector3 world = root.transform.TransformPoint(d) - root.transform.TransformPoint(Vector3.zero);
		return t.parent.InverseTransformPoint(t.parent.position + world);
	}
}
