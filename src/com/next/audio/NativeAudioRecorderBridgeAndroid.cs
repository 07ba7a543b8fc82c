/*
 * Forwards recorder calls to a Java singleton fetched through getInstance, calling Java methods
 * named like the C# overrides. Each call checks the instance first. With no instance, commands do
 * nothing, IsRecording reports false and the recording time is -1. RequestRecordPermission is not
 * overridden, so on Android it runs the base class version and logs the warning.
 */
using UnityEngine;

namespace com.next.audio
{
	public class NativeAudioRecorderBridgeAndroid : NativeAudioRecorderBridge
	{
		private AndroidJavaObject nativeAudioRecorderAndroid;

		public NativeAudioRecorderBridgeAndroid()
		{
			// The class handle is disposed right after getInstance, and only the returned object
			// is kept.
			using (AndroidJavaClass ajc = new AndroidJavaClass("com.weltenex.audio.NativeAudioRecorderAndroid"))
			{
				nativeAudioRecorderAndroid = ajc.CallStatic<AndroidJavaObject>("getInstance");
			}
		}

		public override void StartRecording()
		{
			if (null != nativeAudioRecorderAndroid)
			{
				nativeAudioRecorderAndroid.Call("StartRecording");
			}
		}
		
		public override void StartRecordingForDuration (float durationInSeconds)
		{
			if (null != nativeAudioRecorderAndroid)
			{
				// The duration goes to the Java method as a float argument.
				nativeAudioRecorderAndroid.Call("StartRecordingForDuration", durationInSeconds);
			}
		}
		
		public override void StopRecording()
		{
			if (null != nativeAudioRecorderAndroid)
			{
				nativeAudioRecorderAndroid.Call("StopRecording");
			}
		}
		
		public override float GetRecordingTimeInSeconds ()
		{
			if (null != nativeAudioRecorderAndroid)
			{
				return nativeAudioRecorderAndroid.Call<float>("GetRecordingTimeInSeconds");
			}
			
			// Same -1 value as the base class when there is no Java object.
			return -1f;
		}
		
		public override bool IsRecording ()
		{
			if (null != nativeAudioRecorderAndroid)
			{				
				return nativeAudioRecorderAndroid.Call<bool>("IsRecording");
			}
			
			return false;
		}
		
		public override void SetOutputFilePath (string filePath)
		{
			if (null != nativeAudioRecorderAndroid)
			{
				nativeAudioRecorderAndroid.Call("SetOutputFilePath", filePath);
			}
		}
		
		public override void SetGameObjectNameForBridgeCallbacks (string gameObjectName)
		{
			if (null != nativeAudioRecorderAndroid)
			{
				nativeAudioRecorderAndroid.Call("SetGameObjectNameForBridgeCallbacks", gameObjectName);
			}
		}
	}
}
