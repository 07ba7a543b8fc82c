using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.next.threading;
using com.next.utils;
using com.seldelix.epub.model.games;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.parsing;
using com.seldelix.games.shared;
using com.seldelix.games.shared.memory;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>J23/J24: the games started as PicturebookReader starts them (repacked config from the sample book,
	/// a game component on the reader panel, PrepareForScreenshot, StartGame), played by taps.</summary>
	public class GamesTests : Frames, IGameListener
	{
		readonly List<string> events = new List<string>();
		GameScoreInfo score;
		ExtendedBookDetails book;
		GameObject readerPanel;

		public void OnGameFinishedLoading(GameInfo info) { events.Add("loaded " + info.GameName); }
		public void OnGameLoadingError(GameInfo info, string error) { events.Add("error " + error); }
		public void OnGameFinished(GameInfo info, GameScoreInfo s) { score = s; events.Add("finished " + info.GameName); }
		public void OnGameClosed(GameInfo info) { events.Add("closed " + info.GameName); }

		public GamesTests()
		{
			// The memory record file's path is fixed at the first use, as persistentDataPath is on a device.
			typeof(MemoryPlayerSaver).GetField("_prefsPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
				.SetValue(null, Temp + "/PlayerPrefs.pp");
			FileStreamHelper.Instance.Check();
			NMDispatcher.Instance.Initialize();
			bool done = false;
			TBEpubManager.Instance.ParseBookDetailsInBackground(new TBBookDetailsParseTask(Application.streamingAssetsPath + "/ePub",
				t => { book = ((TBBookDetailsParseTask)t).BookDetails; done = true; }, e => done = true));
			Assert.True(RunUntil(() => done, 10));
			Assert.NotNull(book);
			readerPanel = new GameObject("Reader");
			readerPanel.AddComponent<UIPanel>();
		}

		T Start<T, C>(C config) where T : Game where C : GameConfig
		{
			T game = readerPanel.AddComponent<T>();
			typeof(T).GetProperty("Config").SetValue(game, config);
			GameObject loaded = null;
			game.PrepareForScreenshot(go => loaded = go);
			Assert.True(RunUntil(() => loaded != null));
			game.StartGame();
			return game;
		}

		MemoryGame StartMemory()
		{
			MemoryConfig config = GameConfigRepacker.getMemoryConfigFromGameMetaData(book.BookReaderConfig.getGameConfig<TBMemoryGameMetaData>(),
				readerPanel, new Rect(0, 0, 1024, 768), 1f, this, true);
			MemoryGame game = Start<MemoryGame, MemoryConfig>(config);
			// The board reports loaded once its cards are dealt, after the game's own report.
			Assert.True(RunUntil(() => events.Count(e => e.StartsWith("loaded")) == 2));
			Assert.True(RunUntil(() => Cards().All(c => c.CardClickable)));
			return game;
		}

		static List<MemoryCard> Cards() { return Object.FindObjectsOfType<MemoryCard>().Where(c => c != null).ToList(); }

		[Fact]
		public void J23_MemoryIsPlayedToTheEndByTappingPairs()
		{
			StartMemory();
			Assert.Equal(16, Cards().Count);
			while (Cards().Count > 0) {
				int n = Cards()[0].CardNumber;
				foreach (MemoryCard c in Cards().Where(c => c.CardNumber == n).ToList()) {
					UICamera.Tap(c.gameObject);
					Assert.True(RunUntil(() => c.CardClickable));
				}
				Assert.True(RunUntil(() => Cards().All(c => c.CardNumber != n)));
			}
			Assert.True(RunUntil(() => score != null));
			Assert.Equal(800, score.Score);
			Assert.Contains("finished MEMORY", events);
			MemoryBoard board = Object.FindObjectOfType<MemoryBoard>();
			UICamera.Tap(board.CloseButton.gameObject);
			Assert.Contains("closed MEMORY", events);
		}

		[Fact]
		public void J23_AWrongPairTurnsBack()
		{
			StartMemory();
			MemoryCard a = Cards()[0];
			MemoryCard b = Cards().First(c => c.CardNumber != a.CardNumber);
			UICamera.Tap(a.gameObject);
			UICamera.Tap(b.gameObject);
			Assert.True(RunUntil(() => a.Cardfacing && b.Cardfacing));
			Assert.True(RunUntil(() => !a.Cardfacing && !b.Cardfacing && a.CardClickable && b.CardClickable));
			Assert.Equal(16, Cards().Count);
		}

	}
}
