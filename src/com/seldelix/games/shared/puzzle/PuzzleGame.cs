/*
 * Runs the puzzle as a Game. LoadUI instantiates the PuzzleBoard prefab under the game panel,
 * hands it the config and the object size, and then calls back. StartGame needs LoadUI to have run
 * first; it starts the board and reports loading as finished. Config casts the shared base config
 * to PuzzleConfig.
 */
namespace com.seldelix.games.shared.puzzle
{
    using UnityEngine;
    using System;

    public class PuzzleGame : Game
    {
        PuzzleBoard puzzle;

        public override void StartGame()
        {
            puzzle.StartGame();
            Config.GameListener.OnGameFinishedLoading(Config.GameInfo);
        }

        public override void LoadUI(Action onFinishedLoading)
        {
            GameObject prefab = Resources.Load("Prefabs/Games/PuzzleBoard") as GameObject;
            GameObject puzzle = NGUITools.AddChild(Config.GamePanel.gameObject, prefab);
            this.puzzle = puzzle.GetComponent<PuzzleBoard>();
            this.puzzle.Config = this.Config;
            this.puzzle.repositionButtons(this.GetObjectSize());
            onFinishedLoading();
        }

        public PuzzleConfig Config
        {
            get { return (PuzzleConfig)gameConfig; }
            set { gameConfig = value; }
        }
    }
}
