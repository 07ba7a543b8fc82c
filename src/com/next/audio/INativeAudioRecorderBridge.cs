namespace com.next.audio
{
	/// <summary>
	/// What a platform's audio recorder bridge offers.
	/// </summary>
	public interface INativeAudioRecorderBridge
	{
		void StartRecording();
		void StartRecordingForDuration(float duration);
		void StopRecording();
		float GetRecordingTimeInSeconds();
		bool IsRecording();
		void SetOutputFilePath(string filePath);
		void SetGameObjectNameForBridgeCallbacks(string gameObjectName);
		void RequestRecordPermission();
	}
}
