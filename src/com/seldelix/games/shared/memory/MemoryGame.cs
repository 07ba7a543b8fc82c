/*
 * LoadUI creates the MemoryBoard prefab under the game panel, hands it the config (which hides the
 * score widgets if needed), places its buttons and calls back. StartGame must come after LoadUI,
 * since memoryBoard is set there; it reports loading done right away, and the board reports it
 * again once its cards are ready.
 */
using UnityEngine;

namespace com.seldelix.games.shared.memory
{
	public class MemoryGame :Game
	{
		MemoryBoard memoryBoard;
		public override void StartGame ()
		{
			memoryBoard.StartGame ();
			Config.GameListener.OnGameFinishedLoading (Config.GameInfo);
		}      
      
		public MemoryConfig Config {
			get{ return (MemoryConfig) gameConfig; }
			set{ gameConfig = value; }
		}

		public override void LoadUI (System.Action onFinishedLoading)
		{
			Object memoryBoardRes = Resources.Load ("Prefabs/Games/MemoryBoard");
			GameObject memoryBoardGO = memoryBoardRes as GameObject;
			GameObject goMemoryBoard = NGUITools.AddChild(Config.GamePanel.gameObject, memoryBoardGO);
			memoryBoard = goMemoryBoard.GetComponent<MemoryBoard> ();
			memoryBoard.MemoryConfig = Config;
			memoryBoard.repositionButtons(GetObjectSize ());
			onFinishedLoading ();
		}
	}
}
