/*
 * Singleton that passes error messages to TBLog and can move a popup's parent to z 50 while
 * keeping its x and y.
 */
using UnityEngine;
using com.next.threading;
using com.next.utils;
using com.seldelix.reader.presentation.popup;

public class DebugPopup : MonoSingleton<DebugPopup>
	{
		const float  Z_DEPTH = 50;

		public void LogError(string errorMessage)
		{
			TBLog.LogError(errorMessage);
		}

		void bringToFront(PopupHandle ph)
		{
			Transform t = ph.Parent.transform;
			ph.Parent.transform.position = new Vector3(t.position.x, t.position.y, Z_DEPTH);
		}
	}
