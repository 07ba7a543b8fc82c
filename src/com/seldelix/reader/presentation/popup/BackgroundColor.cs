namespace com.seldelix.reader.presentation.popup
{
	/// <summary>
	/// Popup background colours; the lower-case name builds the sprite name popup_bg_{top}_{bottom}.
	/// </summary>
	public enum BackgroundColor
	{
		Blue,
		White
	}
}
