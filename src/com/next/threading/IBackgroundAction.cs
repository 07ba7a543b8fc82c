namespace com.next.threading
{
	/// <summary>
	/// Work that BackgroundActionManager runs off the main thread.
	/// </summary>
	public interface IBackgroundAction
	{
		void Execute();
	}
}
