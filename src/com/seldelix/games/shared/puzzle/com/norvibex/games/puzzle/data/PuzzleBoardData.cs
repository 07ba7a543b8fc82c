/*
 * Saved state of a whole board: time, score, puzzle type, its chunks and the number of pieces
 * left.
 */
namespace com.seldelix.games.shared.puzzle.com.norvibex.games.puzzle.data
{
    using UnityEngine;

    public class PuzzleBoardData
    {
		public float Time;
		public int Score;
	    public PuzzleType PType;
	    public PuzzleChunkData[] Chunks;
        public int PiecesLeft;
    }
}
