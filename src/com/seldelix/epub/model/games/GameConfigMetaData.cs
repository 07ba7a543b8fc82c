/*
 * Declares an empty class with no data and only a parameterless constructor.
 */
namespace com.seldelix.epub.model.games
{
	public class GameConfigMetaData
	{
		public GameConfigMetaData()
		{
		}
	}
}
