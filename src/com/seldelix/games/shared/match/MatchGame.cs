/*
 * Loads the match game. LoadUI adds the MatchBoard prefab from Resources under the config's game
 * panel, gives it this config and then calls back. StartGame only reports to the listener that
 * loading has finished.
 */
using UnityEngine;

using com.next.utils;
using System;

using com.seldelix.games;

namespace com.seldelix.games.shared.match
{
 public class MatchGame : Game
 {
 
	[HideInInspector]
	public UIPanel 					ParentPanel;

 	
 	MatchBoard           	match;


        public MatchConfig Config
        {
            get 
            {
			
                // The cast throws if the stored config is not a MatchConfig.
                return (MatchConfig) gameConfig;
			}
            set
            {
				
                gameConfig = value;
			}
        }

 


        public override void StartGame ()
        {
		
				Config.GameListener.OnGameFinishedLoading(Config.GameInfo);
            
        }
        
        public override void LoadUI(Action onFinishedLoading)
        {
		
			GameObject go = (GameObject)Resources.Load("Prefabs/Games/MatchBoard");
			
			GameObject tmpGo = NGUITools.AddChild(Config.GamePanel.gameObject,go);
			match = tmpGo.GetComponent<MatchBoard>();
			
			match.Config = Config;
		
			onFinishedLoading();
        }
}
}
