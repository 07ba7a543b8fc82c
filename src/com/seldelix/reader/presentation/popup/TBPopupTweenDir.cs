namespace com.seldelix.reader.presentation.popup
{
	/// <summary>
	/// OnStart and OnFinish are given one of these to tell opening from closing.
	/// KOWTOW_IN/KOWTOW_OUT are the older names of Open/Close.
	/// </summary>
	public enum TBPopupTweenDir
	{
		Open,
		Close,
		KOWTOW_IN = Open,
		KOWTOW_OUT = Close
	};
}
