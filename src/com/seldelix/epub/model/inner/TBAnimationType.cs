namespace com.seldelix.epub.model.inner
{
	/// <summary>
	/// How frame values are read; the values are the ones written in frames@relative.
	/// </summary>
	public enum TBAnimationType
	{
		ABSOLUTE = 0,
		RELATIVE = 1
	}
}
