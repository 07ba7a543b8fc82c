// Stand-in for the GoogleFu-generated sample rows that GoogleFuSample's components hold (no member is used).
using System;

namespace GoogleFuSample
{
	[Serializable]
	public class CharacterStatsSampleRow
	{
	}

	[Serializable]
	public class ItemsSampleRow
	{
	}
}
