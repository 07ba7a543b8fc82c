/*
 * Copies what the camera rendered into a texture after each render, once or every frame, then runs
 * an optional callback, once or after every grab.
 */
using UnityEngine;
using System;

public class CamGrab : MonoBehaviour
{
	public Texture2D TargetTexture;
	Action GrabFinishedCallback;
	bool IsRepeating;
	bool IsRepeatingCallback;
	
	public void ScheduleGrab (Texture2D targetTexture, Action finishedCallback, bool repeat, bool repeatCallback) {
		TargetTexture = targetTexture;
		GrabFinishedCallback = finishedCallback;
		enabled = true;
		IsRepeating = repeat;
		IsRepeatingCallback = repeatCallback;
	}
	
	void OnPostRender()
	{
		TargetTexture.ReadPixels (camera.pixelRect, 0, 0);
		TargetTexture.Apply ();

		// Disabling the component stops further OnPostRender calls, which ends a one-shot grab.
		if (!IsRepeating) {
			enabled = false;
		}
		if (GrabFinishedCallback != null) {
			GrabFinishedCallback ();
		}
		if (!IsRepeatingCallback) {
			GrabFinishedCallback = null;
		}
		
	}
}
