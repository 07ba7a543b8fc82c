/*
 * A singleton that relays swipe notifications for a GameObject to the onSwipeLeft and onSwipeRight
 * delegates, and does nothing when no handler is attached.
 */
using UnityEngine;
using System;
using com.next.utils;

namespace com.next.nguiextensions
{	public class NMEventListener : MonoSingleton<NMEventListener>
	{
	    public Action<GameObject> onSwipeLeft;
	    public Action<GameObject> onSwipeRight;

	    public NMEventListener() {}

	    public void OnSwipeLeft(GameObject go) {
    	    if( onSwipeLeft != null ) {
    	        onSwipeLeft(go);
    	    }
	    }

	    public void OnSwipeRight(GameObject go) {
    	    if( onSwipeRight != null ) {
    	        onSwipeRight(go);
    	    }
	    }
	}
}
