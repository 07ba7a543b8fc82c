namespace com.seldelix.epub.model.wrapper
{
	/// <summary>
	/// The kind of an image overlay, from the overlay div's class.
	/// </summary>
	public enum IMAGE_OVERLAY_TYPE
	{
		SIMPLE_IMAGE,
		ATTACHED_IMAGE,
		FREE_IMAGE,
		SCRATCHABLE_IMAGE
	}
}
