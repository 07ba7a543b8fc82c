// Stand-in for NGUI's SpringPosition: springs the object's position to a target on the loop's clock, then stops and calls onFinished.
using UnityEngine;

/// <summary>
/// Steps the position toward target each frame; within 0.1 units it snaps there, disables itself
/// and calls onFinished.
/// </summary>
public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	public OnFinished onFinished;

	Vector3 position { get { return worldSpace ? transform.position : transform.localPosition; } set { if (worldSpace) transform.position = value; else transform.localPosition = value; } }

	void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 next = Vector3.Lerp(position, target, NGUIMath.SpringFactor(strength, dt));
		if ((next - target).sqrMagnitude < 0.01f)
		{
			position = target;
			enabled = false;
			if (onFinished != null) onFinished();
		}
		else position = next;
	}

	public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
