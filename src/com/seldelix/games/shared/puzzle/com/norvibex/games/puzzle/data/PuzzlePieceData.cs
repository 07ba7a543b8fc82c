/*
 * Saved state of one piece: its position, its name and its remaining snap spots as plain
 * positions.
 */
namespace com.seldelix.games.shared.puzzle.com.norvibex.games.puzzle.data
{
    using UnityEngine;
    using System.Collections.Generic;

    public class PuzzlePieceData
    {
		public Vector3 Position;
		public List<Vector3> SnapLocations;
        public string Name;
    }
}
