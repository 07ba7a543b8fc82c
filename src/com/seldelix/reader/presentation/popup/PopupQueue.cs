namespace com.seldelix.reader.presentation.popup
{
	/// <summary>
	/// Direct popups show as soon as they can; Managed ones wait for TBPopupManager.ManagedPopupsAllowed.
	/// </summary>
	public enum PopupQueue
	{
		Direct,
		Managed
	}
}
