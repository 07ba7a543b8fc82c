using System;
using com.next.utils;
using UnityEngine;

namespace com.next.nguiextensions
{
	public class SwipeDetector : MonoBehaviour
	{
		private static float SWIPE_THRESHOLD = 20f;

		public bool EventSendingLocked{ get; private set;}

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
					EventSendingLocked = false;
				} else {
					MonoSingleton<NMEventListener>.Instance.OnSwipeLeft (this.gameObject);
					EventSendingLocked = false;
				}
			}
			
		}
	}
}
