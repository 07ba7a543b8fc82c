
/*
 * Holds the parsed save file: the two record times and the saved score.
 */
using UnityEngine;

namespace com.seldelix.games.shared.memory
{
	public class MemoryPlayerPrefs
	{
	
		public float GameTime16;
	
		public float GameTime30;
	
		public int GameScore;
	}
}
