/*
 * Pairs a game's score with the time needed to reach it.
 */
namespace com.seldelix.games.shared
{
	public class GameScoreInfo
	{
		public int Score;
		public float NeededTime;

		public GameScoreInfo (int score, float neededTime)
		{
			Score=score;
			NeededTime=neededTime;
		}
	}
}
