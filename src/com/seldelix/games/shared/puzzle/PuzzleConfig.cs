/*
 * Settings for the two puzzle sizes, extending GameConfig: grid counts (4 × 3 = 12 and 6 × 4 = 24
 * pieces by default), piece spacing on each axis, and a list of piece file paths for each size.
 */
namespace com.seldelix.games.shared.puzzle
{
    using UnityEngine;
    using System.Collections.Generic;

    public class PuzzleConfig : GameConfig
    {
        public string Directory;
        public int Puzzle12_xCount = 4;
        public int Puzzle12_yCount = 3;
        public int Puzzle24_xCount = 6;
        public int Puzzle24_yCount = 4;
        public List<string> PuzzlePiecesFilePath12 = new List<string>();
        public List<string> PuzzlePiecesFilePath24 = new List<string>();
        public int Puzzle12_xSpace = 210;
        public int Puzzle12_ySpace = 180;
        public int Puzzle24_ySpace = 135;
        public int Puzzle24_xSpace = 140;
    }
}
