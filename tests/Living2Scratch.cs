using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.speaker;
using com.seldelix.epub.model.inner;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class Living2Scratch : Frames
	{
		[Fact]
		public void Diag()
		{
			var reader = Player.ReaderScene.Build();
			FrameLoop.Step();
			bool done = false;
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook += () => done = true;
			ReaderAPI.Instance.Bookloading.LoadBook(Application.streamingAssetsPath + "/ePub", "Imprint");
			Assert.True(RunUntil(() => done, 20));
			var loaded = new List<int>();
			reader.PageLoaded += n => loaded.Add(n);
			reader.DisplayPage(0, false);
			Assert.True(RunUntil(() => loaded.Contains(0), 20));
			ReaderAPI.Instance.BookFeatures.ActivateTextHighlighting();
			ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
			var sp = TBSpeaker.Instance;
			var f = BindingFlags.NonPublic | BindingFlags.Instance;
			for (int i = 0; i < 200; i++) {
				FrameLoop.Step(); System.Threading.Thread.Sleep(2);
				if (i % 10 != 0) continue;
				var labels = (System.Collections.IDictionary)typeof(TBSpeaker).GetField("labels", f).GetValue(sp);
				var th = (System.Collections.IList)typeof(TBSpeaker).GetField("textHighlightItems", f).GetValue(sp);
				var cur = (TBSpeakerSoundItem)typeof(TBSpeaker).GetField("currentClip", f).GetValue(sp);
				var a = sp.GetComponent<AudioSource>();
				Console.Error.WriteLine("DIAG " + i + " hl=" + sp.IsTextHighlightingEnabled + " en=" + sp.SpeakerEnabled + " labels=" + (labels == null ? "null" : string.Join(",", labels.Keys.Cast<object>())) + " th=" + th.Count + " " + string.Join(";", th.Cast<TBSpeakerSoundItem>().Select(x => x.TextPath + "|" + x.AudioPath + "|" + x.ClipBegin + "-" + x.ClipEnd)) + " cur=" + (cur == null ? "null" : cur.AudioPath) + " clip=" + (a.clip == null ? "null" : a.clip.length.ToString()) + " t=" + a.time + " play=" + a.isPlaying);
			}
		}
	}
}
