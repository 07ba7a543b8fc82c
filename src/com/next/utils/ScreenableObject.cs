using System;
using UnityEngine;

namespace com.next.utils
{
	/// <summary>
	/// An object that CamerashotMaker and TextureAnimator can photograph and slide in or out.
	/// </summary>
	public interface ScreenableObject
	{
		void MoveToXPosition(float xPosition);
		void PrepareForScreenshot(Action<GameObject> onReady);
		Vector2 GetObjectSize();
		float GetOriginalXPosition();
	}
}
