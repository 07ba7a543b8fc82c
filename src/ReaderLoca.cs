/// <summary>
/// Declares localization keys as static read-only LocaKey fields for the reader's popups, audio
/// recorder, navigation panel, bookmark list and chapter texts. Each key is built from a string
/// identical to its field name. A renamed field must keep its old string if existing translations
/// are to match.
/// </summary>
public class ReaderLoca {
	/// <summary>
	/// Popup keys come in TEXT and TITLE pairs, one pair per dialog: deleting a recording,
	/// overwriting one, and a denied record permission.
	/// </summary>
	public static readonly LocaKey POPUP_AUDIORECORDER_DELETE_TEXT = new LocaKey("POPUP_AUDIORECORDER_DELETE_TEXT");
	public static readonly LocaKey POPUP_AUDIORECORDER_DELETE_TITLE = new LocaKey("POPUP_AUDIORECORDER_DELETE_TITLE");
	public static readonly LocaKey POPUP_AUDIORECORDER_OVERWRITE_TEXT = new LocaKey("POPUP_AUDIORECORDER_OVERWRITE_TEXT");
	public static readonly LocaKey POPUP_AUDIORECORDER_OVERWRITE_TITLE = new LocaKey("POPUP_AUDIORECORDER_OVERWRITE_TITLE");
	public static readonly LocaKey POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TEXT = new LocaKey("POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TEXT");
	public static readonly LocaKey POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TITLE = new LocaKey("POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TITLE");
	/// <summary>
	/// Generic confirm and reject labels, kept separate from the POPUP_YES and POPUP_NO keys below.
	/// </summary>
	public static readonly LocaKey POPUP_DEFAULT_CONFIRMATION_TEXT = new LocaKey("POPUP_DEFAULT_CONFIRMATION_TEXT");
	public static readonly LocaKey POPUP_DEFAULT_REJECTION_TEXT = new LocaKey("POPUP_DEFAULT_REJECTION_TEXT");
	/// <summary>
	/// Paint dialogs for deleting and saving, each again split into body text and title.
	/// </summary>
	public static readonly LocaKey POPUP_PAINT_DELETE_TEXT = new LocaKey("POPUP_PAINT_DELETE_TEXT");
	public static readonly LocaKey POPUP_PAINT_DELETE_TITLE = new LocaKey("POPUP_PAINT_DELETE_TITLE");
	public static readonly LocaKey POPUP_PAINT_SAVE_TEXT = new LocaKey("POPUP_PAINT_SAVE_TEXT");
	public static readonly LocaKey POPUP_PAINT_SAVE_TITLE = new LocaKey("POPUP_PAINT_SAVE_TITLE");
	public static readonly LocaKey POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TEXT = new LocaKey("POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TEXT");
	public static readonly LocaKey POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TITLE = new LocaKey("POPUP_PHOTO_LIBRARY_PERMISSION_DENIED_TITLE");
	public static readonly LocaKey POPUP_YES = new LocaKey("POPUP_YES");
	public static readonly LocaKey POPUP_NO = new LocaKey("POPUP_NO");
	/// <summary>
	/// Fallback error dialog text and title for the textbook reader.
	/// </summary>
	public static readonly LocaKey POPUP_TEXTBOOKREADER_DEFAULT_ERROR_TEXT = new LocaKey("POPUP_TEXTBOOKREADER_DEFAULT_ERROR_TEXT");
	public static readonly LocaKey POPUP_TEXTBOOKREADER_DEFAULT_ERROR_TITLE = new LocaKey("POPUP_TEXTBOOKREADER_DEFAULT_ERROR_TITLE");
	/// <summary>
	/// Keys from here on label things outside popups: the recorder close control, the imprint entry
	/// of the navigation panel, the empty bookmark list, the site index and the default chapter
	/// caption.
	/// </summary>
	public static readonly LocaKey READER_AUDIO_RECORDER_CLOSE = new LocaKey("READER_AUDIO_RECORDER_CLOSE");
	public static readonly LocaKey READER_NAVIGATION_PANEL_IMPRINT_TEXT = new LocaKey("READER_NAVIGATION_PANEL_IMPRINT_TEXT");
	public static readonly LocaKey TEXTBOOKREADER_NO_BOOKMARKS_TEXT = new LocaKey("TEXTBOOKREADER_NO_BOOKMARKS_TEXT");
	public static readonly LocaKey TEXTBOOKREADER_SITE_INDEX = new LocaKey("TEXTBOOKREADER_SITE_INDEX");
	public static readonly LocaKey TEXTBOOKREADER_DEFAULT_CHAPTER_TEXT = new LocaKey("TEXTBOOKREADER_DEFAULT_CHAPTER_TEXT");
}
