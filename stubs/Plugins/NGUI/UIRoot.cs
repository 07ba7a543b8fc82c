// Stand-in for NGUI's UIRoot: the top of a UI; keeps its height in points, scales itself so that height spans two world units, broadcasts messages to every root.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();
	public int manualHeight = 720;

	/// <summary>The UI's height in points (the stand-in uses a fixed height).</summary>
	public int activeHeight { get { return Mathf.Max(2, manualHeight); } }

	/// <summary>World units per point: the UI height maps to 2 units, the view of an orthographic camera of size 1.</summary>
	public float pixelSizeAdjustment { get { return 2f / activeHeight; } }

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	void OnDisable() { list.Remove(this); }
	void Awake() { ApplyScale(); }
	void Update() { ApplyScale(); }

	void ApplyScale()
	{
		float s = pixelSizeAdjustment;
		transform.localScale = new Vector3(s, s, s);
	}

	public static void Broadcast(string funcName)
	{
		foreach (UIRoot root in list.ToArray())
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
	}

	public static void Broadcast(string funcName, object param)
	{
		foreach (UIRoot root in list.ToArray())
			if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}
}
