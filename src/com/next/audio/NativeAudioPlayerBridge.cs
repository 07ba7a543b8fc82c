/*
 * Base native-audio bridge whose virtual methods only log a warning, with IsPlaying returning
 * false, so subclasses supply the platform behaviour; a static factory chooses which
 * implementation to create.
 */
using UnityEngine;

namespace com.next.audio
{
public class NativeAudioPlayerBridge : INativeAudioPlayerBridge
{
	public static NativeAudioPlayerBridge CreateBridgeForCurrentPlatform()
	{
		// Selection follows the running player platform; the macOS editor and every unlisted
		// platform get this warning-only base class.
		RuntimePlatform platform = Application.platform;

		if (platform == RuntimePlatform.IPhonePlayer)
		{
			return new NativeAudioPlayerBridgeIOS();
		}
		else if (platform == RuntimePlatform.Android)
		{
			return new NativeAudioPlayerBridgeAndroid();
		}
		else if (platform == RuntimePlatform.OSXEditor)
		{
			return new NativeAudioPlayerBridge();
		}
		else
		{
			return new NativeAudioPlayerBridge();
		}
	}

	public virtual void SetGameObjectNameForBridgeCallbacks(string gameObjectName)
	{
		LogWarningINativeAudioPlayerComponent();
	}

	public virtual void SetInputFilePath(string filePath)
	{
		LogWarningINativeAudioPlayerComponent();
	}

	public virtual void Play()
	{
		LogWarningINativeAudioPlayerComponent();
	}
	public virtual void Stop()
	{
		LogWarningINativeAudioPlayerComponent();
	}
	public virtual bool IsPlaying()
	{
		LogWarningINativeAudioPlayerComponent();
		return false;
	}

	private void LogWarningINativeAudioPlayerComponent()
	{
		TBLog.LogWarning("INativeAudioPlayerComponent: No native component");
	}
}
}
