/*
 * Relays game sessions between the Reader and API clients. StartGame passes this object to Reader
 * as the game listener. Load, error, close and finish callbacks therefore come back through the
 * explicit IGameListener methods and are passed on to the public events. On a close, Reader is
 * told to close the game first, and subscribers are notified after that.
 */
using System;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.epub.model;
using com.seldelix.games.shared;
using com.seldelix.reader.core;

namespace com.seldelix.reader.api
{
	public class GameAPI : IGameListener 
	{

		public GameAPI ()
		{

		}

		/// <summary>
		/// Each add removes the handler first, so it is registered at most once.
		/// </summary>
		public event Action<GameInfo> GameFinishedLoading {add {gameFinishedLoading -= value; gameFinishedLoading += value;} remove {gameFinishedLoading -= value;}}
		public event Action<GameInfo, string> GameErrorLoading {add {gameErrorLoading -= value; gameErrorLoading += value;} remove {gameErrorLoading -= value;}}
		public event Action<GameInfo> GameClosed {add {gameClosed -= value; gameClosed += value; } remove {gameClosed -= value; }}
		public event Action<GameInfo, GameScoreInfo> GameFinished {add {gameFinished -= value; gameFinished += value; }  remove {gameFinished -= value;}}

		private event Action<GameInfo> gameFinishedLoading;
		private event Action<GameInfo, string> gameErrorLoading;
		private event Action<GameInfo> gameClosed;
		private event Action<GameInfo, GameScoreInfo> gameFinished;
		
		void IGameListener.OnGameFinishedLoading(GameInfo gameInfo)
		{
			if(gameFinishedLoading != null) gameFinishedLoading(gameInfo);
		}
		
		void IGameListener.OnGameLoadingError(GameInfo gameInfo, string errorString)
		{
			if(gameErrorLoading != null) gameErrorLoading(gameInfo, errorString);
		}
		void IGameListener.OnGameClosed(GameInfo gameInfo)
		{
			Reader.Instance.CloseGame(gameInfo);
			if (gameClosed != null) gameClosed(gameInfo);
		}
		
		void IGameListener.OnGameFinished(GameInfo gameInfo, GameScoreInfo scoreInfo)
		{
			if (gameFinished != null) gameFinished(gameInfo, scoreInfo);			
		}

		/// <summary>
		/// Fetched from Reader again on each access. The game checks below copy it to a local so
		/// they call it once and treat a null list as no games.
		/// </summary>
		public List<GameInfo> AvailableGames {get {return Reader.Instance.GetAvailableGames();}}

		public bool BookHasGames {
			get {
				List<GameInfo> tmpGames = AvailableGames;
				if(tmpGames != null) return tmpGames.Count > 0; 
				return false;
			}
		}

		public bool BookHasMultipleGames {
			get {
				List<GameInfo> tmpGames = AvailableGames;
				if(tmpGames != null) return tmpGames.Count > 1; 
				return false;
			}
		}

		public void StartGame (GameInfo gameInfo)
		{
			Reader.Instance.StartGame (gameInfo, this);
		}

	}


}
