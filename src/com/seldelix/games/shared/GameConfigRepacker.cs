/*
 * Turns parsed game metadata into ready game configs. Each of the four public factories returns
 * null for null metadata. Otherwise it builds its config type, calls fillConfigWithStandardInfo to
 * set the shared fields and create a scaled UI panel under the given parent, then adds its
 * game-specific data. The memory factory also flattens card file groups into path lists and loads
 * its card back and sounds from Resources. Every non-null call adds a new panel to the parent, so
 * repeated calls give separate panels.
 */
using System.Collections.Generic;
using com.seldelix.epub.model.games;
using com.seldelix.epub.model.wrapper;
using com.seldelix.games.shared.doodle;
using com.seldelix.games.shared.match;
using com.seldelix.games.shared.memory;
using com.seldelix.games.shared.puzzle;
using com.next.utils;
using com.seldelix.reader.utils;
using UnityEngine;

namespace com.seldelix.games.shared
{
	public class GameConfigRepacker
	{
		public GameConfigRepacker ()
		{
		}

		
		/// <summary>
		/// CardPaths keeps the grouping of Cards, one inner list per group. The Resources.Load
		/// results are cast with as, so a missing or wrongly typed asset leaves that field null.
		/// </summary>
		public static MemoryConfig getMemoryConfigFromGameMetaData (TBMemoryGameMetaData memoryGameMetaData, GameObject parent, Rect viewPort,float scaleFactor, IGameListener gameListener, bool gamesHaveScoreBoard)
		{
			MemoryConfig memotyConfig=null;
			if(memoryGameMetaData!=null)
			{
				memotyConfig=new MemoryConfig();
				fillConfigWithStandardInfo(memotyConfig,memoryGameMetaData,parent,viewPort, scaleFactor, gameListener, gamesHaveScoreBoard);
				memotyConfig.CardPaths=getCardFilePaths(memoryGameMetaData.Cards);
				memotyConfig.GridLayout=memoryGameMetaData.GridSize;
                memotyConfig.CardBack=Resources.Load(TBFileUtils.DEFAULT_MEMORY_CARD_BACKGROUND) as Texture2D;
                memotyConfig.SoundCardflipStart = Resources.Load(TBFileUtils.DEFAULT_MEMORY_ON_CARD_FLIP_OPEN_SOUND) as AudioClip;
                memotyConfig.SoundCardflipEnd = Resources.Load(TBFileUtils.DEFAULT_MEMORY_ON_CARD_FLIP_CLOSE_SOUND) as AudioClip;
                memotyConfig.SoundFindCardPair = Resources.Load(TBFileUtils.DEFAULT_MEMORY_ON_CARD_PAIR_FOUND_SOUND) as AudioClip;
                memotyConfig.GameFinishedSound =Resources.Load(TBFileUtils.DEFAULT_MEMORY_ON_GAME_FINISHED_SOUND) as AudioClip;
			}
			return memotyConfig;
		}
		
		public static PuzzleConfig getPuzzleConfigFromGameMetaData(TBPuzzleGameMetaData puzzleGameMetaData, GameObject parent, Rect viewPort,float scaleFactor, IGameListener gameListener, bool gamesHaveScoreBoard)
		{
            PuzzleConfig puzzleConfig = null;
			if(puzzleGameMetaData!=null)
			{
				puzzleConfig=new PuzzleConfig();
                fillConfigWithStandardInfo(puzzleConfig, puzzleGameMetaData, parent, viewPort, scaleFactor, gameListener, gamesHaveScoreBoard);
                puzzleConfig.Directory = puzzleGameMetaData.Directory;
                // Piece files are looked up by the fixed names Puzzle12 and Puzzle24, one lookup
                // for each size.
                puzzleConfig.PuzzlePiecesFilePath12 = puzzleGameMetaData.GetPuzzlePiecesFilePathByName("Puzzle12");
                puzzleConfig.PuzzlePiecesFilePath24 = puzzleGameMetaData.GetPuzzlePiecesFilePathByName("Puzzle24");
			}
			return puzzleConfig;
		}
		

		public static PaintConfig getPaintConfigFromGameMetaData(TBDoodleGameMetaData doodleGameMetaData, GameObject parent, Rect viewPort,float scaleFactor, IGameListener gameListener, bool gamesHaveScoreBoard)
		{
            PaintConfig paintConfig = null;
			if(doodleGameMetaData!=null)
			{
				paintConfig=new PaintConfig();
                fillConfigWithStandardInfo(paintConfig, doodleGameMetaData, parent, viewPort, scaleFactor, gameListener, gamesHaveScoreBoard);
                paintConfig.PaintImageFilePath = doodleGameMetaData.pathToDoodleImage;


			}
			return paintConfig;
		}
		
		/// <summary>
		/// Only the shared fields are set here; no match-specific data is read from the metadata.
		/// </summary>
		public static MatchConfig getMatchConfigFromGameMetaData(TBMatchGameMetaData matchGameMetaData, GameObject parent, Rect viewPort,float scaleFactor,IGameListener gameListener, bool gamesHaveScoreBoard)
		{
            MatchConfig matchConfig = null;
			if(matchGameMetaData!=null)
			{
				matchConfig=new MatchConfig();
                fillConfigWithStandardInfo(matchConfig, matchGameMetaData, parent, viewPort, scaleFactor, gameListener, gamesHaveScoreBoard);
			}
			return matchConfig;
		}
		
	
        /// <summary>
        /// gameMeta.GameInfo must be set, because its GameName names the panel. RescaledGameUI is
        /// true only when the panel is shrunk: a scaleFactor of 0.75 gives true, while 1 or 1.5
        /// give false. The safe zone comes from TBConst, not from GamesConst.
        /// </summary>
        private static void fillConfigWithStandardInfo(GameConfig config, TBGameMetaData gameMeta, GameObject parent, Rect viewPort, float scaleFactor, IGameListener gameListener, bool gamesHaveScoreBoard)
        {
			config.GameInfo=gameMeta.GameInfo;
            config.GameListener = gameListener;
			config.GamePanel=createUIPanelWithParent(parent,gameMeta.GameInfo.GameName,scaleFactor);
            config.GamePanel.depth = TBConst.GAMES_DEPTH;
            config.RescaledGameUI = scaleFactor < 1;

            config.GameZPosition = GamesConst.GAMES_OVERLAY_Z_POSITION;
            config.GameSafeZone = TBConst.DEFAULT_LANDSCAPE_SCENE_SIZE;
            config.GameViewPort = viewPort;
            config.GameHasScoreboard = gamesHaveScoreBoard;
		}

        #region private methods

        /// <summary>
        /// Copies file paths group by group, keeping both the group order and the order inside each
        /// group. cardFiles and each group must be non-null, since foreach over null throws.
        /// </summary>
        private static List<List<string>> getCardFilePaths(List<List<TBEpubFile>> cardFiles)
        {
            List<List<string>> cardPaths = new List<List<string>>();
            foreach (List<TBEpubFile> cards in cardFiles)
            {
                List<string> currentGroup = new List<string>();
                foreach (TBEpubFile file in cards)
                {
                    currentGroup.Add(file.ItemFilePath);
                }
                cardPaths.Add(currentGroup);
            }
            return cardPaths;
        }

        private static UIPanel createUIPanelWithParent(GameObject parent, string panelName, float scaleFactor)
        {
            // The panel is placed at the parent's local origin and scaled on x and y only, with z
            // kept at 1.
            var panel = NGUITools.AddChild<UIPanel>(parent);
            panel.name = panelName;
            panel.cachedTransform.localPosition = new Vector3(0,0,0);
            panel.depth = TBConst.GAMES_DEPTH;
            panel.cachedTransform.localScale=new Vector3(scaleFactor,scaleFactor,1);
            return panel;
        }

        private static bool isHDScreen()
        {
            float screenSize = (Screen.width * Screen.height) / 1000000.0f;
            if (screenSize > 1.5f)
                return true;
            return false;
        }



        #endregion
		
	}
}
