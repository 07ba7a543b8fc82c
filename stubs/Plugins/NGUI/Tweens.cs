// Stand-in for NGUI's TweenPosition, TweenScale, TweenRotation, TweenAlpha and TweenColor, written from the
// project's calls: each moves one value of its object from `from` to `to` (see UITweener); Begin starts one
// from the object's current value.
using UnityEngine;

/// <summary>Moves the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localPosition = from + (to - from) * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

/// <summary>Moves the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localScale = from + (to - from) * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Begin<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

/// <summary>Turns the local rotation; from and to are Euler degrees, moved axis by axis (0 to 360 is a whole turn).</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished) { transform.localRotation = Quaternion.Euler(from + (to - from) * factor); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tween = Begin<TweenRotation>(go, duration);
		tween.from = go.transform.localRotation.eulerAngles;
		tween.to = rot.eulerAngles;
		return tween;
	}
}

/// <summary>Fades the UIRect (widget or panel) on the object, or else the first one below it.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	UIRect faded;

	UIRect Faded
	{
		get
		{
			if (faded == null) faded = GetComponent<UIRect>();
			if (faded == null) faded = GetComponentInChildren<UIRect>();
			return faded;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (Faded != null) Faded.alpha = from + (to - from) * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.Faded != null ? tween.Faded.alpha : 1f;
		tween.to = alpha;
		return tween;
	}
}

/// <summary>Moves the colour of the widget on the object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Begin<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		return tween;
	}
}
