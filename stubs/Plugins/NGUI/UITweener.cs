// Stand-in for NGUI's UITweener, the base of the tweens, written from what the project does with them.
// A tween runs while it is enabled: each frame it walks its position between 0 (from) and 1 (to) by the
// loop's deltaTime over `duration` seconds, in the direction of the last Play, and applies that position
// through `animationCurve` (a straight line when none is set). At the end it switches itself off and runs
// onFinished, then sends `callWhenFinished` to `eventReceiver`; a PingPong tween turns round instead.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The shapes the project sets (PuzzleChunk's Linear, from its prefab).</summary>
	public enum Method { Linear }
	public enum Style { Once, PingPong }

	public Method method;
	public Style style;
	public AnimationCurve animationCurve;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	float position;
	bool backward;

	void Update()
	{
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		position += backward ? -step : step;
		bool reachedEnd = position >= 1f || position <= 0f;
		position = Mathf.Clamp01(position);
		if (reachedEnd && style == Style.PingPong)
		{
			backward = !backward;
			reachedEnd = false;
		}
		Sample(position, reachedEnd);
		if (!reachedEnd) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>Applies the tween at that position (0 = from, 1 = to), shaped by the curve.</summary>
	public void Sample(float at, bool isFinished)
	{
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(at) : at, isFinished);
	}

	/// <summary>Runs on from where it stands, towards `to` (forward) or back towards `from`.</summary>
	public void Play(bool forward)
	{
		backward = !forward;
		enabled = true;
	}

	public void PlayForward() { Play(true); }

	/// <summary>Back to the start of the way it runs, and applied there.</summary>
	public void ResetToBeginning()
	{
		position = backward ? 1f : 0f;
		Sample(position, false);
	}

	/// <summary>Sets the tweened value for a factor: 0 gives from, 1 gives to.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	// Overridden by the project's TweenSize.
	public virtual void SetStartToCurrentValue() { }
	public virtual void SetEndToCurrentValue() { }

	/// <summary>The object's tween of that type (added when missing), run again from the start, once, over duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.style = Style.Once;
		tween.animationCurve = null;
		tween.position = 0f;
		tween.Play(true);
		return tween;
	}
}
