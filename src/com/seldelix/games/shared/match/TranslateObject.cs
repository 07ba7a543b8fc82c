/*
 * Moves the object back and forth along a single local axis. Start picks a random travel distance
 * and speed from the min/max fields and, with equal odds, the axis: y when up is true, otherwise
 * x. Update spends the distance frame by frame and reverses direction when it runs out or when a
 * trigger collider is entered. CopyValues only copies the ranges, so it must run before Start for
 * them to count.
 */
using UnityEngine;

namespace com.seldelix.games.shared.match
{
	public class TranslateObject : Modifier
	{
		public float MinTranslation;
		public float MaxTranslation;
		public float MinSpeed;
		public float MaxSpeed;
		float translation;
		/// <summary>
		/// Picks the axis, not the direction: true moves along local y, false along local x.
		/// </summary>
		bool up;
		float translationLeft;
		/// <summary>
		/// Starts false, so the first leg always moves in the negative direction.
		/// </summary>
		bool forward;
		float speed;
		void Start ()
		{
			translation = UnityEngine.Random.Range (MinTranslation, MaxTranslation);
			speed = UnityEngine.Random.Range (MinSpeed, MaxSpeed);
			translationLeft = translation;
			up = UnityEngine.Random.Range (0, 2) == 0 ? true : false;
		}
		public override void CopyValues (Modifier other)
		{
			if (other.GetType () != GetType ()) {
				TBLog.LogWarning ("Modifier types don't match, can't copy values!");
				return;
			}
			TranslateObject t = other as TranslateObject;
			MinTranslation = t.MinTranslation;
			MaxTranslation = t.MaxTranslation;
			MinSpeed = t.MinSpeed;
			MaxSpeed = t.MaxSpeed;
		}
		void Update ()
		{
			// With speed 2 and a 0.5 s frame, the step is 1 unit, and that is subtracted from the
			// distance left.
			float translationPart = speed * Time.deltaTime;
			translationLeft -= translationPart;
			if (translationLeft <= 0) {
				ChangeDirection ();
			}
			if (!forward) {
				translationPart = -translationPart;
			}
			if (up) {
				transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y + translationPart, transform.localPosition.z);
			} else {
				transform.localPosition = new Vector3 (transform.localPosition.x + translationPart, transform.localPosition.y, transform.localPosition.z);
			}
		}
		void ChangeDirection ()
		{
			// Restores the full travel distance, so each leg after a reversal has the same length
			// as the first one.
			translationLeft = translation;
			forward = !forward;
		}
		void OnTriggerEnter (Collider other)
		{
			TBLog.LogInfo ("Object translated into other collider. Changening direction!");
			ChangeDirection ();
		}
	}
}
