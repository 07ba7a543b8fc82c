namespace com.next.utils
{
	/// <summary>
	/// How TextureAnimator moves a screenshot.
	/// </summary>
	public enum SCREEN_ANIMATION {
		ZOOM_IN,
		ZOOM_OUT,
		ROTATE_LEFT,
		ROTATE_RIGHT
	}
}
