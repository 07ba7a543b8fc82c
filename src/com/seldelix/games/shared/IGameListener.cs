namespace com.seldelix.games.shared
{
	/// <summary>
	/// Told by a running game when it has loaded, failed to load, closed or finished.
	/// </summary>
	public interface IGameListener
	{
		void OnGameFinishedLoading(GameInfo gameInfo);
		void OnGameLoadingError(GameInfo gameInfo, string errorString);
		void OnGameClosed(GameInfo gameInfo);
		void OnGameFinished(GameInfo gameInfo, GameScoreInfo scoreInfo);
	}
}
