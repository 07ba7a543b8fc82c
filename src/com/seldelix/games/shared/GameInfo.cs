/*
 * Defines the game kinds and pairs a kind with a name, which also names the game's UI panel.
 */
namespace com.seldelix.games.shared
{
	public enum GAME_TYPE
	{
		GAME_TYPE_NONE,
		DOODLE,
		MEMORY,
		MATCH,
		PUZZLE,
		GAME_TYPE_QUIZ,
		
	}
	
	public class GameInfo
	{
		public GAME_TYPE GameType;
		public string GameName;

		public GameInfo (GAME_TYPE gameType, string gameName)
		{
			GameType=gameType;
			GameName=gameName;
		}
	}
}
