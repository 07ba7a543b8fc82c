/*
 * Forwards playback calls to a Java singleton fetched through getInstance, calling Java methods
 * that have the same names as the C# overrides. When the constructor got no instance, each command
 * is skipped and IsPlaying reports false.
 */
using UnityEngine;

namespace com.next.audio
{
	public class NativeAudioPlayerBridgeAndroid : NativeAudioPlayerBridge
	{
		private AndroidJavaObject nativeAudioPlayerAndroid;

		public NativeAudioPlayerBridgeAndroid()
		{
			// The class handle is needed only to fetch the instance, so it is disposed at once
			// while the returned object stays in the field.
			using (AndroidJavaClass ajc = new AndroidJavaClass("com.weltenex.audio.NativeAudioPlayerAndroid"))
			{
				nativeAudioPlayerAndroid = ajc.CallStatic<AndroidJavaObject>("getInstance");
			}
		}

		public override void Play ()
		{
			if (null != nativeAudioPlayerAndroid)
			{
				nativeAudioPlayerAndroid.Call("Play");
			}
		}

		public override void Stop ()
		{
			if (null != nativeAudioPlayerAndroid)
			{
				nativeAudioPlayerAndroid.Call("Stop");
			}
		}

		public override bool IsPlaying ()
		{
			if (null != nativeAudioPlayerAndroid)
			{
				return nativeAudioPlayerAndroid.Call<bool>("IsPlaying");
			}
			
			return false;
		}

		public override void SetInputFilePath (string filePath)
		{
			if (null != nativeAudioPlayerAndroid)
			{
				nativeAudioPlayerAndroid.Call("SetInputFilePath", filePath);
			}
		}

		public override void SetGameObjectNameForBridgeCallbacks (string gameObjectName)
		{
			if (null != nativeAudioPlayerAndroid)
			{
				nativeAudioPlayerAndroid.Call("SetGameObjectNameForBridgeCallbacks", gameObjectName);
			}
		}
	}
}
