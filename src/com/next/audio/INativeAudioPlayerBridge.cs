namespace com.next.audio
{
	/// <summary>
	/// What a platform's audio player bridge offers.
	/// </summary>
	public interface INativeAudioPlayerBridge
	{
		void SetGameObjectNameForBridgeCallbacks(string gameObjectName);
		void SetInputFilePath(string filePath);
		void Play();
		void Stop();
		bool IsPlaying();
	}
}
