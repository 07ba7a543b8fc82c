namespace com.seldelix.games.shared.puzzle
{
	/// <summary>
	/// Board size: Small is the 12-piece board (4x3), Big the 24-piece board (6x4).
	/// Small comes first, as a new board starts small; the save file stores the name.
	/// </summary>
	public enum PuzzleType
	{
		Small,
		Big
	}
}
