namespace Finn
{
	/// <summary>
	/// The books of the Finn app; BookRelatedContentManager picks one from StreamingAssets/BookId.txt.
	/// </summary>
	public enum FinnBook
	{
		Dragon,
		Pirates,
		Jungle
	}
}
