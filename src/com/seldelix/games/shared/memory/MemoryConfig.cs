/*
 * Holds the settings and state shared with MemoryBoard. GridLayoutIndex 0 or 1 selects the entry
 * in GridLayout and CardPaths, and PlayerRecordTime16 and PlayerRecordTime30 hold the saved best
 * times for those two layouts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace com.seldelix.games.shared.memory
{
	public class MemoryConfig : GameConfig
	{

		public int GridLayoutIndex;
		
		public Point2D BoardSize;

		public Texture2D CardBack;
		
		/// <summary>
		/// Zero means no record has been stored yet.
		/// </summary>
		public float PlayerRecordTime16;
		
		public float PlayerRecordTime30;
		
		public AudioClip SoundFindCardPair;
		
		public AudioClip SoundCardflipStart;
		public AudioClip SoundCardflipEnd;
		
		public List<List<string>> CardPaths = new List<List<string>> ();
		
		public List<Vector2> GridLayout = new List<Vector2> ();

		public int PointsForCoverAPair = 100;

		public MemoryConfig ()
		{
			CardPaths = new List<List<string>> ();
			GridLayoutIndex = 0;
			GridLayout = new List<Vector2> ();
			PointsForCoverAPair = 100;
			PlayerRecordTime16 = 0f;
			PlayerRecordTime30 = 0f;
		}
	}

}
