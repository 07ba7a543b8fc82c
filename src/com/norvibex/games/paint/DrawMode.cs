namespace com.norvibex.games.paint
{
	/// <summary>
	/// What a touch on the paint canvas does: draw a brush line, or flood-fill up to the outline.
	/// Paint comes first: it is the mode a new drawer starts in.
	/// </summary>
	public enum DrawMode
	{
		Paint,
		Fill
	}
}
