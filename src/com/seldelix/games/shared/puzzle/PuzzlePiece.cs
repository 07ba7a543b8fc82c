/*
 * Finds the first snap spot within SnapDistance of the piece, measured in x and y only. It removes
 * that spot from the list so each spot is used once, and returns null when no spot is close
 * enough.
 */
namespace com.seldelix.games.shared.puzzle
{
    using System.Collections.Generic;
    using UnityEngine;

    public class PuzzlePiece : MonoBehaviour
    {
        public float SnapDistance;

        public List<Transform> SnapLocations = new List<Transform>();

		public Transform CheckForCorrectPosition()
		{
            for (int i = 0; i < SnapLocations.Count; i++)
            {
                var t = SnapLocations[i];
			    if(Vector2.Distance(transform.position,t.position)<=SnapDistance)
			    {
				    SnapLocations.Remove(t);
				    return t;
			    }
			}
			return null;
		}
    }
}
