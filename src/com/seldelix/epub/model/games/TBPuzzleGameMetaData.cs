/*
 * Puzzle game metadata that keeps all piece files and returns the sorted file paths of pieces
 * whose item ID contains a given name.
 */
using System;
using System.Collections.Generic;
using com.seldelix.epub.model.wrapper;
using com.seldelix.games.shared;

namespace com.seldelix.epub.model.games
{
	public class TBPuzzleGameMetaData : TBGameMetaData
	{
		public List<TBEpubFile> allPuzzlePieces;
		public string Directory;

		public TBPuzzleGameMetaData() : base(GAME_TYPE.PUZZLE, GAME_TYPE.PUZZLE.ToString())
		{
			allPuzzlePieces = new List<TBEpubFile>();
		}

		/// <summary>
		/// Matching is a case-sensitive substring test, so "p1" also selects "p10_b"; results are
		/// sorted as plain strings.
		/// </summary>
		public List<string> GetPuzzlePiecesFilePathByName(string name)
		{
			List<string> filePaths = new List<string>();
			foreach (TBEpubFile piece in allPuzzlePieces)
			{
				if (piece.ItemID.Contains(name))
				{
					filePaths.Add(piece.ItemFilePath);
				}
			}
			filePaths.Sort();
			return filePaths;
		}
	}
}
