/*
 * Doodle game metadata: registers GAME_TYPE.DOODLE with its enum name and adds a doodle image
 * path.
 */
using com.seldelix.games.shared;

namespace com.seldelix.epub.model.games
{
	public class TBDoodleGameMetaData : TBGameMetaData
	{
		public string pathToDoodleImage;

		public TBDoodleGameMetaData() : base(GAME_TYPE.DOODLE, GAME_TYPE.DOODLE.ToString())
		{
		}
	}
}
