namespace com.seldelix.epub.model.inner
{
	/// <summary>
	/// The orientation a book asks for in its oskar:orientation meta.
	/// </summary>
	public enum BookOrientation
	{
		Any,
		Landscape,
		Portrait
	}
}
