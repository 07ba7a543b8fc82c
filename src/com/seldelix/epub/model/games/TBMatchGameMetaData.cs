/*
 * Match game metadata whose base receives GAME_TYPE.MATCH and its enum name.
 */
using com.seldelix.games.shared;

namespace com.seldelix.epub.model.games
{
	public class TBMatchGameMetaData : TBGameMetaData
	{
		public TBMatchGameMetaData() : base(GAME_TYPE.MATCH, GAME_TYPE.MATCH.ToString())
		{
		}
	}
}
