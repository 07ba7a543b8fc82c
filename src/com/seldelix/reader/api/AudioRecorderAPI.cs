/*
 * Exposes the audio recorder to callers as one plain object. Opening and closing the recorder UI
 * goes through Reader.Instance, while recording, playback, deletion and the state queries all
 * forward to the TBAudioRecorder that MonoSingleton returns. The class keeps no state of its own,
 * so each property reads the recorder's state at the moment it is called.
 */
using com.next.utils;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.audiorecorder;

namespace com.seldelix.reader.api
{
  public class AudioRecorderAPI
  {
    public AudioRecorderAPI()
    {
      
    }

    #region api

    public void OpenAudioRecorderUI()
    {
      Reader.Instance.OpenAudioRecorder();
    }

    public void CloseAudioRecorderUI()
    {
      Reader.Instance.CloseAudioRecorder();
    }

    public void RecordAudio()
    {
      MonoSingleton<TBAudioRecorder>.Instance.RecordAudio();
    }

    public void StopRecordingAudio()
    {
      MonoSingleton<TBAudioRecorder>.Instance.StopRecordingAudio();
    }

    public void PlayRecordedAudio()
    {
      MonoSingleton<TBAudioRecorder>.Instance.PlayRecordedAudio();
    }

    public void StopPlayingRecordedAudio()
    {
      MonoSingleton<TBAudioRecorder>.Instance.StopPlayingRecordedAudio();
    }

    public void DeleteRecordedAudio()
    {
      MonoSingleton<TBAudioRecorder>.Instance.DeleteRecordedAudio();
    }

    public bool IsAudioRecorderRecording
    {
      get { return MonoSingleton<TBAudioRecorder>.Instance.IsAudioRecorderRecording(); }
    }

    public bool IsAudioRecorderPlaying
    {
      get { return MonoSingleton<TBAudioRecorder>.Instance.IsAudioRecorderPlaying(); }
    }

    public bool IsAudioRecorderStopped
    {
      get { return MonoSingleton<TBAudioRecorder>.Instance.IsAudioRecorderStopped(); }
    }

    /// <summary>
    /// No scene is passed in; the answer comes from whatever recording the singleton currently
    /// reports.
    /// </summary>
    public bool HasRecordedAudioForCurrentScene
    {
      get { return MonoSingleton<TBAudioRecorder>.Instance.HasRecordedAudio(); }
    }
    #endregion
  }
}
