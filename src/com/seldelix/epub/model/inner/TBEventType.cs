namespace com.seldelix.epub.model.inner
{
	/// <summary>
	/// What starts an animation. START comes first: an animation that neither its type nor a logic
	/// link sets plays at page start. ON_START is the name the animation cores use for it.
	/// </summary>
	public enum TBEventType
	{
		START,
		TOUCH,
		ATTACH,
		ON_START = START
	}
}
