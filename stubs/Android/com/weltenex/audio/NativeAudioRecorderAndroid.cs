// Device stand-in for the Java class com.weltenex.audio.NativeAudioRecorderAndroid: "records" silence on the loop's clock and
// writes it as a real audio file (8 kHz 8-bit mono WAV data, whatever the file name says) of the recorded length.
using System;
using System.IO;
using UnityEngine;

namespace com.weltenex.audio
{
	public class NativeAudioRecorderAndroid
	{
		const int Rate = 8000;
		static NativeAudioRecorderAndroid instance;

		DeviceClock clock;
		string callbackObject, outputPath, recordingPath;
		bool recording;
		float startTime, maxDuration, lastLength;

		NativeAudioRecorderAndroid() { clock = DeviceClock.Create("NativeAudioRecorderAndroid", Tick); }

		/// <summary>The singleton (a new one after the frame loop was reset).</summary>
		public static NativeAudioRecorderAndroid getInstance()
		{
			if (instance == null || !instance.clock) instance = new NativeAudioRecorderAndroid();
			return instance;
		}

		float Elapsed { get { return Time.realtimeSinceStartup - startTime; } }

		public void SetGameObjectNameForBridgeCallbacks(string gameObjectName) { callbackObject = gameObjectName; }
		public void SetOutputFilePath(string filePath) { outputPath = filePath; }
		public void StartRecording() { StartRecordingForDuration(float.PositiveInfinity); }

		public void StartRecordingForDuration(float durationInSeconds)
		{
			if (recording) Finish(Elapsed);
			string dir = outputPath == null ? null : Path.GetDirectoryName(Path.GetFullPath(outputPath));
			if (dir == null || !Directory.Exists(dir) || !(durationInSeconds > 0f))
			{
				clock.Send(callbackObject, "NativeAudioRecorderDidFailStartAudioRecording", outputPath == null ? "no output file" : "cannot record to " + outputPath);
				return;
			}
			recording = true;
			recordingPath = outputPath;
			startTime = Time.realtimeSinceStartup;
			maxDuration = durationInSeconds;
			clock.Send(callbackObject, "NativeAudioRecorderDidStartAudioRecording", outputPath);
		}

		public void StopRecording()
		{
			if (!recording) return;
			Finish(Math.Min(Elapsed, maxDuration));
		}

		public float GetRecordingTimeInSeconds() { return recording ? Elapsed : lastLength; }
		public bool IsRecording() { return recording; }

		void Tick()
		{
			if (recording && Elapsed >= maxDuration) Finish(maxDuration);
		}

		// Ends the recording: writes the file and tells the callback object.
		void Finish(float seconds)
		{
			recording = false;
			lastLength = seconds;
			WriteSilence(recordingPath, (int)Math.Round(seconds * Rate));
			clock.Send(callbackObject, "NativeAudioRecorderStoppedRecording", recordingPath);
		}

		static void WriteSilence(string path, int samples)
		{
			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36 + samples); w.Write("WAVE".ToCharArray());
				w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
				w.Write(Rate); w.Write(Rate); w.Write((short)1); w.Write((short)8);
				w.Write("data".ToCharArray()); w.Write(samples);
				byte[] silence = new byte[samples];
				for (int i = 0; i < samples; i++) silence[i] = 128;
				w.Write(silence);
				if ((samples & 1) != 0) w.Write((byte)0);
			}
		}
	}
}
