/*
 * Memory game metadata with card files grouped in nested lists, candidate grid sizes as Vector2
 * and card sound files, typed GAME_TYPE.MEMORY.
 */
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.epub.model.wrapper;
using com.seldelix.games.shared;

namespace com.seldelix.epub.model.games
{
	public class TBMemoryGameMetaData : TBGameMetaData
	{
		public List<List<TBEpubFile>> Cards;
		public List<Vector2> GridSize;
		public int StandardGridSize;
		public TBEpubFile OnCardPairFoundSoundFilePath;
		public TBEpubFile OnCardFlipSoundFilePath;
		public TBEpubFile OnCardFlipEndSoundFilePath;

		/// <summary>
		/// Collections start empty, not null, so parsers can append directly; StandardGridSize
		/// starts at 0.
		/// </summary>
		public TBMemoryGameMetaData() : base(GAME_TYPE.MEMORY, GAME_TYPE.MEMORY.ToString())
		{
			Cards = new List<List<TBEpubFile>>();
			StandardGridSize = 0;
			GridSize = new List<Vector2>();
		}
	}
}
