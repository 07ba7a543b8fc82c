/*
 * Saved state of one chunk: its position, its name and the pieces it holds.
 */
namespace com.seldelix.games.shared.puzzle.com.norvibex.games.puzzle.data
{
    using UnityEngine;
    using System.Collections.Generic;

    public class PuzzleChunkData
    {
	    public Vector3 Position;
		public List<PuzzlePieceData> Pieces;
        public string Name;	
    }
}
