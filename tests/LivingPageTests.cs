using System;
using System.Collections.Generic;
using System.Linq;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.presentation.speaker;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The living page, read-aloud and hints on the sample book, and the rules under them.</summary>
	public class LivingPageTests : Frames
	{
		Reader reader;
		readonly List<string> loaded = new List<string>();

		void Open(int page, string book = null)
		{
			reader = LoadBook(book ?? Book, "Imprint");
			reader.PageLoaded += n => loaded.Add("page " + n);
			reader.DisplayPage(page, false);
			Assert.True(RunUntil(() => loaded.Contains("page " + page), 20), Output.ToString());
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
		public void StartAnimationRunsATapStartsTheTouchAnimationAndBackgroundSoundToggles()
		{
			Open(0);
			Transform cloud = Find("cloud").transform;
			Vector3 start = cloud.localPosition;
			Assert.True(RunUntil(() => cloud.localPosition != start, 10));
			// cloud_drift: 100 px right in each 0.2 s frame, twice, then back; the cloud moves as far in each step until it turns
			var steps = new List<float>();
			for (float x = cloud.localPosition.x; steps.Count < 2 || steps[steps.Count - 1] > 0f; x = cloud.localPosition.x) {
				FrameLoop.Step();
				steps.Add(cloud.localPosition.x - x);
			}
			Assert.True(steps.Count > 6, string.Join(" ", steps));
			Assert.All(steps.Take(steps.Count - 2), step => Assert.Equal(100f * FrameLoop.StepSeconds / 0.2f, step, 0.1f));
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
		public void StartAnimationsRunWhenTheSceneIsPausedAndResumedBeforeTheyLoaded()
		{
			reader = LoadBook(Book, "Imprint");
			reader.DisplayPage(0, false, false);
			// home and back while the page's animations still load: both starts set the scene up
			reader.StartScene();
			reader.PauseScene();
			reader.ResumeScene();
			Assert.True(RunUntil(() => Find("cloud") != null, 20));
			Transform cloud = Find("cloud").transform;
			Vector3 start = cloud.localPosition;
			Assert.True(RunUntil(() => cloud.localPosition != start, 10));
		}

		[Fact]
		public void AnAttachedObjectFollowsTheFingerAlongItsPathAFreedObjectFallsAndBouncesToRestAndAScratchClearsTheMask()
		{
			Open(1);
			// page2.xml: apple_attach's second frame lies 144 px right and 20 px down the page from its first; a finger
			// that goes down on the apple and moves that far brings it there, and no farther
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(AttachedObject)) != null));
			FrameLoop.Step();
			GameObject apple = ((AttachedObject)UnityEngine.Object.FindObjectOfType(typeof(AttachedObject))).gameObject;
			Transform path = apple.transform.parent;
			Vector3 second = path.localPosition + new Vector3(144, -20, 0);
			Input.SetMouse(Vector3.zero, true);
			UICamera.Hold(apple, true);
			Camera camera = UICamera.currentCamera;
			Vector2 finger = camera.WorldToScreenPoint(path.parent.TransformPoint(second)) - camera.WorldToScreenPoint(path.position);
			for (int i = 1; i <= 5; i++) {
				UICamera.Drag(apple, finger / 5);
				FrameLoop.Step();
			}
			UICamera.Hold(apple, false);
			Input.SetMouse(Vector3.zero, false);
			Assert.Equal(second.x, path.localPosition.x, 0.5f);
			Assert.Equal(second.y, path.localPosition.y, 0.5f);

			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(FreeObject)) != null));
			FrameLoop.Step();
			FreeObject free = (FreeObject)UnityEngine.Object.FindObjectOfType(typeof(FreeObject));
			Rigidbody body = free.CoreObject.GetComponent<Rigidbody>();
			Assert.True(body.isKinematic);
			UICamera.Hold(free.DragHelper, true);
			Assert.False(body.isKinematic);
			Assert.True(body.useGravity);
			Vector3 start = body.transform.position;
			UICamera.Drag(free.DragHelper, new Vector2(150, 0));
			Assert.True(RunUntil(() => body.transform.position.x > start.x + 0.2f), body.transform.position + " " + start);
			UICamera.Hold(free.DragHelper, false);
			float floor = UnityEngine.Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>()
				.Where(c => c.name.StartsWith("TopBottomWall")).Min(c => c.bounds.max.y);
			bool fell = false, bounced = false;
			Assert.True(RunUntil(() => {
				bounced |= fell && body.velocity.y > 0f;
				fell |= body.velocity.y < -1f;
				return bounced && body.velocity == Vector3.zero;
			}), body.transform.position + " " + body.velocity);
			Assert.InRange(body.GetComponent<Collider>().bounds.min.y, floor - 0.01f, start.y);

			ScratchableTexture scratch = (ScratchableTexture)UnityEngine.Object.FindObjectOfType(typeof(ScratchableTexture));
			UICamera.Hold(scratch.gameObject, true);
			for (int i = 0; i < 10; i++) {
				UICamera.Drag(scratch.gameObject, new Vector2(12, 0));
				FrameLoop.Step();
			}
			UICamera.Hold(scratch.gameObject, false);
			Texture2D mask = (Texture2D)scratch.uiTexture.material.GetTexture("_MaskTex");
			Assert.Contains(mask.GetPixels(), p => p.a == 0f);
		}

		/// <summary>The word the label shows in the highlight colour (whose range takes the space before it), or null.</summary>
		static string Highlighted(UILabel label)
		{
			int start = label.text.IndexOf("[ff0000]");
			return start < 0 ? null : label.text.Substring(start + 8, label.text.IndexOf("[-]", start) - start - 8).Trim();
		}

		[Fact]
		public void TheSpeakerReadsHighlightingWordByWordPausesAndTurnsThePageAtTheEnd()
		{
			// page 1: "time" 1.2-1.8 s, "sun" 3.6-4.2 s of audio/page1.mp3; a word is highlighted from the start of its
			// window in the clip until the next word or the clip's end
			Open(0, CopyOfBook(oebps => System.IO.File.WriteAllText(oebps + "toc.ncx", System.IO.File.ReadAllText(oebps + "toc.ncx")
				.Replace("</head>", "<meta name=\"oskar:auto-forward-audio\" content=\"true\"/></head>"))));
			ReaderAPI.Instance.BookFeatures.ActivateTextHighlighting();
			ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
			UILabel label = Find("text1").GetComponentInChildren<UILabel>();
			AudioSource speaker = TBSpeaker.Instance.GetComponent<AudioSource>();
			Func<float, string> word = time => time < 1.2f ? null : time < 3.6f ? "time" : "sun";
			var seen = new List<string>();
			Func<Func<bool>, bool> read = until => RunUntil(() => {
				if (speaker.isPlaying) {
					// the speaker may read the clock before the source advances it in the frame
					Assert.Contains(Highlighted(label), new[] { word(speaker.time), word(speaker.time - FrameLoop.StepSeconds) });
					seen.Add(Highlighted(label));
				}
				return until();
			});
			Assert.True(read(() => Highlighted(label) == "time"), label.text);

			ReaderAPI.Instance.BookFeatures.PauseSpeaker();
			FrameLoop.Step();
			float paused = speaker.time;
			FrameLoop.Run(1f);
			Assert.False(speaker.isPlaying);
			Assert.Equal(paused, speaker.time);
			ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
			Assert.True(RunUntil(() => speaker.isPlaying));
			Assert.True(read(() => !speaker.isPlaying));
			Assert.Contains("sun", seen);
			Assert.True(RunUntil(() => Highlighted(label) == null));
			Assert.True(RunUntil(() => loaded.Contains("page 1"), 20));
		}

		[Fact]
		public void HintsAppearAfterTheWaitAndStopWhileDisabled()
		{
			Open(1);
			float shown = Time.time;
			// a hint grows from scale 0 on its sprite
			Func<bool> hintShows = () => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.Any(t => t.name == "HintImage" && t.localScale.x > 0f);
			Assert.True(RunUntil(hintShows, 15));
			// logic.lxml: hint_initial_wait="5"
			Assert.True(Time.time - shown >= 5f, (Time.time - shown).ToString());
			Func<int> hintCount = () => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Count(t => t.name == "HintImage");
			int hints = hintCount();
			ReaderAPI.Instance.BookFeatures.DisableHints();
			FrameLoop.Step();
			Assert.False(TBHintManager.Instance.HintsAreEnabledAndRunning);
			FrameLoop.Run(10f);
			Assert.False(hintShows());
			ReaderAPI.Instance.BookFeatures.EnableHints();
			Assert.True(RunUntil(hintShows, 15));
			// enabled again, the sprites get their hints anew, one each
			Assert.Equal(hints, hintCount());
		}

		/// <summary>A copy of the sample book in the test's folder; the edit changes its files.</summary>
		string CopyOfBook(Action<string> edit)
		{
			string copy = CopyOfBook("ePub");
			edit(copy + "/OEBPS/");
			return copy;
		}

		string BookWithPage1Animations(string animations)
		{
			return CopyOfBook(oebps => System.IO.File.WriteAllText(oebps + "anim/page1.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
				+ "<scene id=\"page1\" img=\"images/bg1.png\" frameRate=\"0.05\" width=\"1024\" height=\"768\" mask=\"false\"><animations>" + animations + "</animations></scene>"));
		}

		static string Animation(string attributes, string obj, string repeat, string rate, string relative, params string[] frames)
		{
			return "<animation " + attributes + "><object id=\"" + obj + "\" img=\"images/" + obj + ".png\" anchor_x=\"0.5\" anchor_y=\"0.5\"><steps repeat=\"" + repeat
				+ "\"><frames rate=\"" + rate + "\" relative=\"" + relative + "\">" + string.Concat(frames.Select(f => "<frame " + f + "/>")) + "</frames></steps></object></animation>";
		}

		[Fact]
		public void AFrameCarriesOverTheValuesItLeavesOut()
		{
			// sun_spin: p, r, s, a; then r="180"; then r="360" s="2 2"; then s="1 1": the first frame's position and
			// alpha hold throughout, and the scale is 1 (never the 0 of a missing value) until it grows to 2.
			Open(0);
			Transform sun = Find("sun").transform;
			UITexture texture = sun.GetComponentInChildren<UITexture>();
			Assert.True(RunUntil(() => sun.Find("_TouchArea") != null));
			UICamera.Tap(sun.Find("_TouchArea").gameObject);
			Assert.True(RunUntil(() => sun.localEulerAngles.z != 0f));
			Vector3 position = sun.localPosition;
			bool grew = false, held = true;
			Assert.True(RunUntil(() => {
				held &= sun.localPosition == position && texture.alpha == 1f && sun.localScale.x >= 1f;
				grew |= sun.localScale.x > 1.9f;
				return grew && sun.localScale.x == 1f;
			}));
			Assert.True(held);
		}

		[Fact]
		public void ARelativeAnimationMovesFromTheRunningAbsoluteFrameWhichThenKeepsItsOffset()
		{
			// cloud_drift steps the cloud 100 px right every 0.2 s, forever; a touch on the cloud runs cloud_hop, which
			// lifts it 100 px from wherever the drift has it.
			Open(0, BookWithPage1Animations(
				Animation("id=\"cloud_drift\" type=\"start\"", "cloud", "0", "0.2", "0", "p=\"179 196\" r=\"0\" s=\"1 1\" a=\"1\"", "p=\"279 296\"", "p=\"379 396\"")
				+ Animation("id=\"cloud_hop\" type=\"touch\" onObject=\"cloud\"", "cloud", "1", "0.1", "1", "p=\"179 196\" r=\"0\" s=\"1 1\" a=\"1\"", "p=\"179 96\"", "p=\"179 96\"")));
			Transform cloud = Find("cloud").transform;
			Assert.True(RunUntil(() => cloud.Find("_TouchArea") != null));
			// the drift runs down a line, 200 page px wide and high: the hop's 100 px up are half its height
			var drift = new List<Vector3>();
			Assert.True(RunUntil(() => { drift.Add(cloud.localPosition); return drift.Count == 30; }));
			Vector3 left = drift.OrderBy(p => p.x).First(), right = drift.OrderBy(p => p.x).Last();
			float lift = (left.y - right.y) / 2f;
			Func<float, float> line = x => left.y + (x - left.x) * (right.y - left.y) / (right.x - left.x);

			UICamera.Tap(cloud.Find("_TouchArea").gameObject);
			FrameLoop.Run(0.4f);
			for (int i = 0; i < 30; i++) {
				FrameLoop.Step();
				Assert.Equal(line(cloud.localPosition.x) + lift, cloud.localPosition.y, 0);
			}
		}
	}
}
