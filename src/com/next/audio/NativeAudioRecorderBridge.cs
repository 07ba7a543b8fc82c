/*
 * Acts both as the base for platform recorder bridges and as the fallback when no native recorder
 * exists. Here each virtual method only logs a warning and returns a neutral value.
 * CreateBridgeForCurrentPlatform returns the iOS or Android subclass, and returns this base class
 * on the macOS editor and on every other platform.
 */
namespace com.next.audio
{
	public class NativeAudioRecorderBridge : INativeAudioRecorderBridge
	{
		public NativeAudioRecorderBridge ()
		{
		}

		public static NativeAudioRecorderBridge CreateBridgeForCurrentPlatform()
		{
			switch (UnityEngine.Application.platform)
			{
				case UnityEngine.RuntimePlatform.IPhonePlayer:
					return new NativeAudioRecorderBridgeIOS();
					
				case UnityEngine.RuntimePlatform.Android:
					return new NativeAudioRecorderBridgeAndroid();
					
				// Listed on its own, but it gives the same result as the default below.
				case UnityEngine.RuntimePlatform.OSXEditor:
					return new NativeAudioRecorderBridge();
			}
			
			return new NativeAudioRecorderBridge ();
		}

		public virtual void StartRecording()
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}

		public virtual void StartRecordingForDuration (float durationInSeconds)
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}
		
		public virtual void StopRecording()
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}
		
		public virtual float GetRecordingTimeInSeconds ()
		{
			DebugLogWarningNativeAudioRecorderComponent();
			// -1 means no recording time is available. The Android subclass returns the same value
			// when its Java object is missing.
			return -1f;
		}
		
		public virtual bool IsRecording ()
		{
			DebugLogWarningNativeAudioRecorderComponent();
			return false;
		}
				
		public virtual void SetOutputFilePath (string filePath)
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}
			
		public virtual void SetGameObjectNameForBridgeCallbacks (string gameObjectName)
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}
		
		public virtual void RequestRecordPermission ()
		{
			DebugLogWarningNativeAudioRecorderComponent();
		}

		private void DebugLogWarningNativeAudioRecorderComponent ()
		{
			TBLog.LogWarning("NativeAudioRecorderComponent: No native component");
		}
	}
}
