using System;
using System.Collections.Generic;
using System.Linq;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.presentation.speaker;
using com.seldelix.reader.utils.file;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>J13 (the living page), J14 (read-aloud), J15 (hints) on the sample book, and the rules under them.</summary>
	public class LivingPageTests : Frames, IDisposable
	{
		static string Book { get { return Application.streamingAssetsPath + "/ePub"; } }

		Reader reader;
		readonly List<string> loaded = new List<string>();

		readonly System.IO.StringWriter output = new System.IO.StringWriter();
		readonly System.IO.TextWriter console = Console.Out;

		public new void Dispose()
		{
			Console.SetOut(console);
			base.Dispose();
		}

		void Open(int page)
		{
			Console.SetOut(output);
			reader = Player.ReaderScene.Build();
			FrameLoop.Step();
			bool done = false;
			ReaderAPI.Instance.Bookloading.FinishedLoadingBook += () => done = true;
			ReaderAPI.Instance.Bookloading.LoadBook(Book, "Imprint");
			Assert.True(RunUntil(() => done, 20));
			reader.PageLoaded += n => loaded.Add("page " + n);
			reader.DisplayPage(page, false);
			Assert.True(RunUntil(() => loaded.Contains("page " + page), 20), output.ToString());
		}

		static GameObject Find(string name)
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.Select(t => t.gameObject).FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		static AudioSource[] Playing()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)).Cast<AudioSource>().Where(a => a.isPlaying).ToArray();
		}

		[Fact]
		public void J13_StartAnimationRunsATapStartsTheTouchAnimationAndBackgroundSoundToggles()
		{
			Open(0);
			Transform cloud = Find("cloud").transform;
			Vector3 start = cloud.localPosition;
			Assert.True(RunUntil(() => cloud.localPosition != start, 10));
			Assert.True(RunUntil(() => Playing().Any(a => a.loop), 10));

			Transform sun = Find("sun").transform;
			Quaternion before = sun.localRotation;
			UICamera.Tap(sun.Find("_TouchArea").gameObject);
			Assert.True(RunUntil(() => sun.localRotation != before, 10));

			ReaderAPI.Instance.BookFeatures.DisableBackgroundSounds();
			FrameLoop.Step();
			Assert.DoesNotContain(Playing(), a => a.loop);
			ReaderAPI.Instance.BookFeatures.EnableBackgroundSounds();
			FrameLoop.Step();
			Assert.Contains(Playing(), a => a.loop);
		}

		[Fact]
		public void J13_FreeAndScratchableObjectsAnswerAPress()
		{
			Open(1);
			FreeObject free = (FreeObject)UnityEngine.Object.FindObjectOfType(typeof(FreeObject));
			Assert.True(free.CoreObject.GetComponent<Rigidbody>().isKinematic);
			UICamera.Hold(free.DragHelper, true);
			FrameLoop.Step();
			Assert.False(free.CoreObject.GetComponent<Rigidbody>().isKinematic);
			Assert.True(free.CoreObject.GetComponent<Rigidbody>().useGravity);
			UICamera.Hold(free.DragHelper, false);

			ScratchableTexture scratch = (ScratchableTexture)UnityEngine.Object.FindObjectOfType(typeof(ScratchableTexture));
			UICamera.Hold(scratch.gameObject, true);
			FrameLoop.Run(0.2f);
			UICamera.Hold(scratch.gameObject, false);
			Texture2D mask = (Texture2D)scratch.uiTexture.material.GetTexture("_MaskTex");
			Assert.Contains(mask.GetPixels(), p => p.a == 0f);
		}

		[Fact]
		public void J14_SpeakerReadsTheClipHighlightingTheWordAtTheClipTime()
		{
			Open(0);
			ReaderAPI.Instance.BookFeatures.ActivateTextHighlighting();
			ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
			UILabel label = Find("text1").GetComponentInChildren<UILabel>();
			Assert.True(RunUntil(() => label.text.Contains("[ff0000]time[-]"), 10), label.text + "\n" + output);
			Assert.True(RunUntil(() => label.text.Contains("[ff0000]sun[-]"), 10));

			ReaderAPI.Instance.BookFeatures.PauseSpeaker();
			FrameLoop.Step();
			AudioSource speaker = TBSpeaker.Instance.GetComponent<AudioSource>();
			Assert.False(speaker.isPlaying);
			ReaderAPI.Instance.BookFeatures.StopSpeaker();
		}

		[Fact]
		public void J15_HintsAppearAfterTheWaitAndStopWhileDisabled()
		{
			Open(1);
			Assert.Null(Find("HintImage"));
			Assert.True(RunUntil(() => Find("HintImage") != null, 15));
			ReaderAPI.Instance.BookFeatures.DisableHints();
			FrameLoop.Step();
			Assert.False(TBHintManager.Instance.HintsAreEnabledAndRunning);
			ReaderAPI.Instance.BookFeatures.EnableHints();
			Assert.True(TBHintManager.Instance.HintsAreEnabled);
		}

		[Fact]
		public void AScratchSubtractsTheBrushAlphaAroundItsCentre()
		{
			Texture2D target = new Texture2D(8, 8);
			target.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray());
			Texture2D brush = new Texture2D(2, 2);
			brush.SetPixels(new[] { new Color(1, 1, 1, 1f), new Color(1, 1, 1, 0.25f), new Color(1, 1, 1, 0f), new Color(1, 1, 1, 1f) });

			DrawToTexture.MinSubtractiveSplatAlphaToTexture(target, 4, 4, brush);
			DrawToTexture.MinSubtractiveSplatAlphaToTexture(target, 4, 4, brush);

			Assert.Equal(0f, target.GetPixel(3, 3).a);
			Assert.InRange(target.GetPixel(4, 3).a, 0.45f, 0.55f);
			Assert.Equal(1f, target.GetPixel(3, 4).a);
			Assert.Equal(0f, target.GetPixel(4, 4).a);
			Assert.Equal(1f, target.GetPixel(5, 5).a);
			// a splat at the edge skips the pixels outside
			DrawToTexture.MinSubtractiveSplatAlphaToTexture(target, 0, 0, brush);
			Assert.Equal(1f, target.GetPixel(0, 1).a);
		}
	}
}
