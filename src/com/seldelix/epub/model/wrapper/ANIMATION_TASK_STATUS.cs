namespace com.seldelix.epub.model.wrapper
{
	/// <summary>
	/// State of an animation task; a new task is QUEUED.
	/// </summary>
	public enum ANIMATION_TASK_STATUS
	{
		QUEUED,
		RUNNING,
		STOPPED
	}
}
