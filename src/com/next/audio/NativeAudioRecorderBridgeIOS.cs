/*
 * Binds each recorder operation to a native function compiled into the iOS app through the
 * "__Internal" library name. It overrides every base method, including RequestRecordPermission, so
 * no call falls back to the warning. The calls have no guard and go straight to native code.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace com.next.audio{
	public class NativeAudioRecorderBridgeIOS : NativeAudioRecorderBridge
	{
		/// <summary>
		/// Recorder-specific callback function name, separate from the player bridge's.
		/// </summary>
		[DllImport("__Internal")]
		private static extern void _SetGameObjectNameForAudioRecorderBridgeCallbacks(string gameObjectName);
		
		[DllImport("__Internal")]
		private static extern void _SetOutputFilePath (string filePath);

		[DllImport("__Internal")]
		private static extern void _StartRecording ();

		[DllImport("__Internal")]
		private static extern void _StartRecordingForDuration (float durationInSecondds);

		[DllImport("__Internal")]
		private static extern void _StopRecording ();

		[DllImport("__Internal")]
		private static extern bool _IsRecording ();

		[DllImport("__Internal")]
		private static extern float _GetRecordingTimeInSeconds ();
		
		[DllImport("__Internal")]
		private static extern void _RequestRecordPermission();

		public NativeAudioRecorderBridgeIOS () {}

		public override void SetGameObjectNameForBridgeCallbacks (string gameObjectName)
		{
			_SetGameObjectNameForAudioRecorderBridgeCallbacks(gameObjectName);
		}
	
		public override void SetOutputFilePath(string filePath)
		{
			_SetOutputFilePath(filePath);
		}

		public override void StartRecording()
		{
			_StartRecording();	
		}
		
		public override void StartRecordingForDuration (float durationInSeconds)
		{
			_StartRecordingForDuration(durationInSeconds);
		}

		public override void StopRecording()
		{
			_StopRecording();
		}

		public override bool IsRecording ()
		{
			return _IsRecording();	
		}
		
		public override float GetRecordingTimeInSeconds ()
		{
			// Passes on whatever native code reports, with no -1 substitution.
			return _GetRecordingTimeInSeconds();
		}

		public override void RequestRecordPermission ()
		{
			_RequestRecordPermission();
		}
	}
}
