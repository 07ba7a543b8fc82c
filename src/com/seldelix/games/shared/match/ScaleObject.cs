/*
 * Makes the object pulse in size. On Start it picks a random duration between MinScaleTime and
 * MaxScaleTime and starts a ping-pong TweenScale from the current local scale toward that scale
 * times ScaleAmount. CopyValues copies the three tuning fields only when the other modifier has
 * exactly this runtime type, so it has to run before Start to affect the tween.
 */
using System;
using UnityEngine;

namespace com.seldelix.games.shared.match
{
	[AddComponentMenu("Scripts/ScaleObject")]
	public class ScaleObject : Modifier
	{
		public float ScaleAmount;
		public float MinScaleTime;
		public float MaxScaleTime;
		float scaleTime;
		TweenScale tween;
		void Start ()
		{
			scaleTime = UnityEngine.Random.Range (MinScaleTime, MaxScaleTime);
			tween = TweenScale.Begin(gameObject, scaleTime, transform.localScale * ScaleAmount);
			tween.style = UITweener.Style.PingPong;
		}
		public override void CopyValues (Modifier other)
		{
			if (other.GetType () != GetType ()) {
				TBLog.LogWarning ("Modifier types don't match, can't copy values!");
				return;
			}
			ScaleObject so = other as ScaleObject;
			ScaleAmount = so.ScaleAmount;
			MinScaleTime = so.MinScaleTime;
			MaxScaleTime = so.MaxScaleTime;
		}
		void OnDestroy ()
		{
			// Stops the tween from running any further once this component is destroyed.
			tween.enabled = false;
		}
	}
}
