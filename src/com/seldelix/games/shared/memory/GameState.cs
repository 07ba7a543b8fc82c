namespace com.seldelix.games.shared.memory
{
	/// <summary>
	/// Phases of a memory board. INIT comes first: the board reads it in Update before StartGame sets it.
	/// </summary>
	public enum GameState
	{
		INIT,
		LOAD,
		PLAY,
		FINISH
	}
}
