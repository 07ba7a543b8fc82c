namespace com.seldelix.reader.presentation.pageflip
{
	/// <summary>
	/// Default turns the page with the curl; None swaps the pages without it.
	/// </summary>
	public enum PageFlipAnimation
	{
		Default,
		None
	}
}
