using UnityEngine;
using System.Xml.Serialization;
namespace GoogleFuSample{
	// A monster, while in game.
	public class MonsterSample : MonoBehaviour {
		/// <summary>
		/// Each instance holds its own stats row.
		/// </summary>
		public CharacterStatsSampleRow MonsterStats;
	}
	// An item, while in game.
	public class ItemSample : MonoBehaviour {
		public ItemsSampleRow CarriedItem;	
	}
}
