// Stand-in for iTween Visual Editor's iTweenEvent: one tween set up on the component, run by Play and halted by Stop.
using UnityEngine;

/// <summary>
/// Animates this object's local transform from the values it has when Play is called. The tween runs on
/// Time.deltaTime (so timeScale 0 holds it), linearly, after delay seconds, over time seconds.
/// To/By kinds: amount is the target (To) or the offset (By; a factor per axis for ScaleBy, degrees for
/// RotateBy). PunchScale swings the scale by up to amount and settles back where it started.
/// iTween's "oncomplete": the message onComplete is sent to onCompleteTarget (null: this object) when the
/// tween ends, and for a looping tween at the end of every cycle.
/// </summary>
public class iTweenEvent : MonoBehaviour
{
	public enum TweenType { MoveTo, MoveBy, ScaleTo, ScaleBy, RotateTo, RotateBy, PunchScale }
	public enum LoopType { none, loop, pingPong }

	public string tweenName = "";
	public bool playAutomatically;
	public TweenType type = TweenType.ScaleTo;
	public Vector3 amount = Vector3.one;
	public float time = 1f;
	public float delay;
	public LoopType loopType = LoopType.none;
	public string onComplete = "";
	public GameObject onCompleteTarget;

	bool playing;
	float elapsed;
	int cycles;
	Vector3 startPosition, startScale, startEuler;

	public bool IsPlaying { get { return playing; } }

	void Start()
	{
		if (playAutomatically)
			Play();
	}

	public void Play()
	{
		startPosition = transform.localPosition;
		startScale = transform.localScale;
		startEuler = transform.localEulerAngles;
		elapsed = 0f;
		cycles = 0;
		playing = true;
	}

	/// <summary>Halts the tween where it is.</summary>
	public void Stop()
	{
		playing = false;
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float phase = time > 0f ? (elapsed - delay) / time : 1f;
		if (loopType == LoopType.none)
		{
			Apply(Mathf.Min(phase, 1f));
			if (phase >= 1f)
			{
				playing = false;
				Complete();
			}
		}
		else if (loopType == LoopType.loop)
		{
			Apply(phase % 1f);
		}
		else
		{
			float cycle = phase % 2f;
			Apply(cycle <= 1f ? cycle : 2f - cycle);
		}
		while (playing && loopType != LoopType.none && cycles < (int)phase)
		{
			cycles++;
			Complete();
		}
	}

	void Complete()
	{
		if (!string.IsNullOrEmpty(onComplete))
			(onCompleteTarget != null ? onCompleteTarget : gameObject).SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}

	void Apply(float p)
	{
		switch (type)
		{
		case TweenType.MoveTo: transform.localPosition = Vector3.Lerp(startPosition, amount, p); break;
		case TweenType.MoveBy: transform.localPosition = startPosition + amount * p; break;
		case TweenType.ScaleTo: transform.localScale = Vector3.Lerp(startScale, amount, p); break;
		case TweenType.ScaleBy: transform.localScale = Vector3.Scale(startScale, Vector3.Lerp(Vector3.one, amount, p)); break;
		case TweenType.RotateTo: transform.localEulerAngles = Vector3.Lerp(startEuler, amount, p); break;
		case TweenType.RotateBy: transform.localEulerAngles = startEuler + amount * p; break;
		case TweenType.PunchScale: transform.localScale = startScale + amount * (Mathf.Sin(p * Mathf.PI * 4f) * (1f - p)); break;
		}
	}
}
