using UnityEngine;

namespace com.seldelix.reader.presentation.popup
{
	/// <summary>
	/// Base class for all PopupContent.
	/// Adds functionality to show tween movements while opening/closing a popup.
	/// </summary>
	public abstract class TBPopupTweenContent : MonoBehaviour
	{
		public float TweenTime = 0.5f;

		public abstract void OnStart(TBPopupTweenDir dir);
		public abstract void OnFinish(TBPopupTweenDir dir);
	}

	/// <summary>
	/// OnStart and OnFinish are given one of these to tell opening from closing.
	/// </summary>
	public enum TBPopupTweenDir
	{
		KOWTOW_IN,
		KOWTOW_OUT
	};
}
