/*
 * Forwards each playback call to a native function linked into the iOS app, which the "__Internal"
 * library name selects. Unlike the Android bridge, there is no null guard, so every call goes
 * straight to native code.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace com.next.audio{
	public class NativeAudioPlayerBridgeIOS : NativeAudioPlayerBridge
	{
		/// <summary>
		/// Player-specific callback function name, separate from the recorder bridge's.
		/// </summary>
		[DllImport("__Internal")]
		private static extern void _SetGameObjectNameForAudioPlayerBridgeCallbacks(string gameObjectName);
		
		[DllImport("__Internal")]
		private static extern void _SetInputFilePath (string filePath);

		[DllImport("__Internal")]
		private static extern void _Play();
		
		[DllImport("__Internal")]
		private static extern void _Stop();

		[DllImport("__Internal")]
		private static extern bool _IsPlaying();

		public NativeAudioPlayerBridgeIOS () {}

		public override void SetGameObjectNameForBridgeCallbacks (string gameObjectName)
		{
			_SetGameObjectNameForAudioPlayerBridgeCallbacks(gameObjectName);
		}
	
		public override void SetInputFilePath(string filePath)
		{
			_SetInputFilePath(filePath);
		}

		public override void Play()
		{
			_Play();
		}

		public override void Stop()
		{
			_Stop();
		}

		public override bool IsPlaying ()
		{
			return _IsPlaying();	
		}


	}
}
