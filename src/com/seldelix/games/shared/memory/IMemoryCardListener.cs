namespace com.seldelix.games.shared.memory
{
	/// <summary>
	/// Told by a MemoryCard when it is tapped and when its turn animation has ended.
	/// </summary>
	public interface IMemoryCardListener
	{
		void onCardClicked (MemoryCard card);
		void onCardFliped (MemoryCard card);
	}
}
