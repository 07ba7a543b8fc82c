// Device stand-in for the Java class com.weltenex.audio.NativeAudioPlayerAndroid: plays a file silently on the loop's clock,
// for the duration read from the file, and reports start, failure and end to the callback object.
using UnityEngine;

namespace com.weltenex.audio
{
	public class NativeAudioPlayerAndroid
	{
		static NativeAudioPlayerAndroid instance;

		DeviceClock clock;
		string callbackObject, inputPath;
		bool playing;
		float startTime, duration;

		NativeAudioPlayerAndroid() { clock = DeviceClock.Create("NativeAudioPlayerAndroid", Tick); }

		/// <summary>The singleton (a new one after the frame loop was reset).</summary>
		public static NativeAudioPlayerAndroid getInstance()
		{
			if (instance == null || !instance.clock) instance = new NativeAudioPlayerAndroid();
			return instance;
		}

		public void SetGameObjectNameForBridgeCallbacks(string gameObjectName) { callbackObject = gameObjectName; }
		public void SetInputFilePath(string filePath) { inputPath = filePath; }
		public bool IsPlaying() { return playing; }

		public void Play()
		{
			WWW file = new WWW(inputPath);
			if (inputPath == null || file.error != null)
			{
				clock.Send(callbackObject, "NativeAudioPlayerDidFailStartAudioPlaying", file.error ?? "no input file");
				return;
			}
			duration = file.audioClip.length;
			startTime = Time.realtimeSinceStartup;
			playing = true;
			clock.Send(callbackObject, "NativeAudioPlayerDidStartAudioPlaying", inputPath);
		}

		public void Stop()
		{
			if (!playing) return;
			playing = false;
			clock.Send(callbackObject, "NativeAudioPlayerStoppedPlaying", inputPath);
		}

		void Tick()
		{
			if (playing && Time.realtimeSinceStartup - startTime >= duration) Stop();
		}
	}
}
