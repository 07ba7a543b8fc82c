using System;
using com.next.utils;
using UnityEngine;

namespace com.next.nguiextensions
{
	public class SwipeDetector : MonoBehaviour
	{
		private static float SWIPE_THRESHOLD = 20f;

		public bool EventSendingLocked{ get; private set;}

		private void OnPress(bool isPressed)
		{
			// Each new press starts a gesture with the lock cleared, also when the last release
			// never arrived.
			if (isPressed)
			{
				EventSendingLocked = false;
			}
		}

		private void OnDrag(Vector2 delta)
		{
			// Only mostly horizontal drags of at least 20 units in a single event count, so a slow
			// drag never triggers a swipe.
			if (enabled && NGUITools.GetActive(gameObject) 
				&& Math.Abs (delta.x) > Math.Abs (delta.y) && !EventSendingLocked && Math.Abs(delta.x) >= SWIPE_THRESHOLD)
			{  	
				EventSendingLocked = true;
				if (delta.x < 0f) {
					MonoSingleton<NMEventListener>.Instance.OnSwipeRight (this.gameObject);
				} else {
					MonoSingleton<NMEventListener>.Instance.OnSwipeLeft (this.gameObject);
				}
			}
			
		}
	}
}
