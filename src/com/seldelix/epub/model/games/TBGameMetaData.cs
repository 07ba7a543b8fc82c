/*
 * Base metadata for games: the constructor wraps the game type and name in a GameInfo, beside a
 * game-finished sound file.
 */
using com.seldelix.epub.model.wrapper;
using com.seldelix.games.shared;

namespace com.seldelix.epub.model.games
{
	public class TBGameMetaData
	{
		public GameInfo GameInfo;
		public TBEpubFile OnGameFinishedSoundFilePath;

		public TBGameMetaData(GAME_TYPE gameType, string gameName)
		{
			GameInfo = new GameInfo(gameType, gameName);
		}
	}
}
