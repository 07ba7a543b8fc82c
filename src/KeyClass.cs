/// <summary>
/// What an on-screen key does. Letter is the name SimpleUIInput reads for the keys that
/// KeyboardController forwards as Normal: the same key class under two names.
/// </summary>
public enum KeyClass
{
	Normal,
	Letter = Normal,
	Backspace,
	Return,
	ShowSpecialsKeyboard,
	ShowStandardKeyboard,
	HideKeyboard
}
