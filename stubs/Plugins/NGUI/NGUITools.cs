// Stand-in for NGUI's NGUITools, with the project's own AddChildWithoutLayerChange and AddChildToParentGameObject: children, widgets, colliders, activity and lookups up the hierarchy.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go, true);
		return go;
	}

	/// <summary>A copy of the prefab as a child with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go, true);
		return go;
	}

	/// <summary>A new child named after the component type, with that component.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	/// <summary>Project addition: AddChild that keeps the prefab copy's own layer.</summary>
	public static GameObject AddChildWithoutLayerChange(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go, false);
		return go;
	}

	/// <summary>Project addition: puts an existing object under the parent as AddChild places a new one.</summary>
	public static GameObject AddChildToParentGameObject(GameObject parent, GameObject child)
	{
		Attach(parent, child, true);
		return child;
	}

	static void Attach(GameObject parent, GameObject go, bool takeLayer)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		if (takeLayer) go.layer = parent.layer;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		return comp;
	}

	/// <summary>A new widget child drawn above every widget already under go.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>A trigger BoxCollider fitted to the widgets of the object.</summary>
	public static void AddWidgetCollider(GameObject go)
	{
		if (go == null) return;
		BoxCollider box = AddMissingComponent<BoxCollider>(go);
		box.isTrigger = true;
		UpdateWidgetCollider(box, false);
	}

	public static void UpdateWidgetCollider(BoxCollider box, bool considerInactive)
	{
		if (box == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(box.transform, considerInactive);
		box.center = b.center;
		box.size = new Vector3(b.size.x, b.size.y, 0f);
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once, so the parent's child count drops now.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
			if (cam != null && (cam.cullingMask & mask) != 0) return cam;
		return null;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

	public static GameObject GetRoot(GameObject go)
	{
		if (go == null) return null;
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}
}
