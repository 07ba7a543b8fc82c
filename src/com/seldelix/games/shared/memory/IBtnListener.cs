namespace com.seldelix.games.shared.memory
{
	/// <summary>
	/// Told by a MemoryButton when it is pressed.
	/// </summary>
	public interface IBtnListener
	{
		void onButtonClicked (MemoryButton button);
	}
}
