/*
 * Wraps native audio recorder and player bridges to record and replay one clip per scene, under a
 * recording time budget shared by all clips in one directory. Callers first configure the
 * directory, scene number and maximum time, then use the public methods. These act only when the
 * current status allows it, and they return whether the wanted state holds afterward. Each status
 * assignment is posted through NotificationCenter as OnAudioRecorderStatusChanged, and the native
 * side reports back through the name-matched callback methods, which can also set Stopped. Time
 * used is estimated from file sizes on disk and a fixed bitrate.
 */
using System;
using UnityEngine;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.presentation.popup;
using com.seldelix.reader.utils;
using com.next.audio;
using com.next.notifications;
using com.next.utils;

namespace com.seldelix.reader.presentation.audiorecorder
{
	public class TBAudioRecorder : MonoSingleton<TBAudioRecorder>
	{
		public enum Status
		{
			Stopped,
			Playing,
			Recording
		}
		
		#region Variables
		
		private NativeAudioRecorderBridge nativeAudioRecorder;
		private NativeAudioPlayerBridge nativeAudioPlayer;

		private Status currentStatus;
		
		// Properties
		
		private string recordedAudioDirectory { get; set; }
		private int currentSceneNumber{ get; set; }
		private float maxRecordTimeInSeconds{ get; set; }
		
		public Status CurrentStatus
		{
			get
			{
				return currentStatus;
			}
			set
			{
				// Each assignment posts a notification even when the value does not change, so
				// observers refresh on every call.
				currentStatus = value;
                MonoSingleton<NotificationCenter>.Instance.PostNotification(this, "OnAudioRecorderStatusChanged", currentStatus);
			}
		}
		
		#endregion
		
		/// <summary>
		/// Creates both bridges; the null checks keep a repeated call from replacing existing
		/// bridges.
		/// </summary>
		protected override void Init()
		{
			initAudioRecorder();
			initAudioPlayer();
		}
		
		private void initAudioRecorder()
		{
			if (nativeAudioRecorder == null)
			{
				nativeAudioRecorder = NativeAudioRecorderBridge.CreateBridgeForCurrentPlatform();
				// The bridge is given this object's name to address its callbacks. The methods in
				// the Bridge Callbacks region are not called from this class, so they must keep
				// their names.
				nativeAudioRecorder.SetGameObjectNameForBridgeCallbacks(gameObject.name);
			}
		}
		
		private void initAudioPlayer()
		{
			if (nativeAudioPlayer == null)
			{
				nativeAudioPlayer = NativeAudioPlayerBridge.CreateBridgeForCurrentPlatform();
				nativeAudioPlayer.SetGameObjectNameForBridgeCallbacks(gameObject.name);
			}
		}
		
		#region Play & Record Actions
		
		private void Play()
		{
			nativeAudioPlayer.SetInputFilePath(getRecorededAudioFilePath());
			nativeAudioPlayer.Play();
			
			// The status is set right after the native call without waiting for the start
			// callback; a failed start is only logged.
			CurrentStatus = Status.Playing;
		}
		
		private void StopPlaying()
		{
			nativeAudioPlayer.Stop();
			
			CurrentStatus = Status.Stopped;
		}
		
		private void Record()
		{
			nativeAudioRecorder.SetOutputFilePath(getRecorededAudioFilePath());
			// Recording is limited to the remaining budget computed from the files on disk.
			nativeAudioRecorder.StartRecordingForDuration(getAvailableRecordTimeInSeconds());
			
			CurrentStatus = Status.Recording;
		}
		
		private void StopRecording()
		{
			nativeAudioRecorder.StopRecording();
			
			CurrentStatus = Status.Stopped;
		}

		private void Delete()
		{
			// File.Delete does not throw for a missing file, but it throws ArgumentNullException
			// for a null path, which happens when no directory was configured.
			System.IO.File.Delete(getRecorededAudioFilePath());
		}

		#endregion
		#region Private Methods
		
		private string getRecorededAudioFilePath()
		{
            if (recordedAudioDirectory != null)
            {
                // One file per scene: directory "/rec" and scene 3 give "/rec/3.m4a", so recording
                // again for the same scene overwrites the clip.
                return recordedAudioDirectory + System.IO.Path.AltDirectorySeparatorChar + currentSceneNumber + ".m4a";
            }
            return null;
		}
		
		private float getMaxRecordTimeInSeconds()
		{
			return maxRecordTimeInSeconds;
		}
		
		private float getTotalUsedRecordTimeInSeconds()
		{
			return convertSizeInBytesToTimeInSeconds(getRecordedAudioDirectorySizeInBytes());
		}
		
		private float getCurrentClipTimeInSeconds()
		{
			return convertSizeInBytesToTimeInSeconds(getCurrentClipSizeInBytes());
		}
		
		private float getAvailableRecordTimeInSeconds()
		{
			// The current scene's clip is added back because recording replaces it. With a maximum
			// of 60, all clips at 50 and this scene's clip at 20, the result is 60 - 50 + 20 = 30
			// seconds.
			return getMaxRecordTimeInSeconds() - getTotalUsedRecordTimeInSeconds() + getCurrentClipTimeInSeconds();
		}
		
		private float getCurrentUsedRecordTimeInSeconds()
		{
			if (IsAudioRecorderRecording())
			{
				return getTotalUsedRecordTimeInSeconds() - getCurrentClipTimeInSeconds() + getCurrentClipTimeInSeconds();
			}
			else
			{
				return getTotalUsedRecordTimeInSeconds();
			}
		}
		
		private float getUsedRecordTimeInPercent()
		{
			// Returns a fraction where 1 means the whole budget is used. With a maximum of zero,
			// the float division yields Infinity or NaN rather than throwing.
			return getCurrentUsedRecordTimeInSeconds() / getMaxRecordTimeInSeconds();
		}
		
		private long getRecordedAudioDirectorySizeInBytes()
		{
            if (recordedAudioDirectory != null)
            {
                // Sums every .m4a in the directory, so the clips of all scenes draw on one budget;
                // GetFiles throws if the directory does not exist.
                string[] files = System.IO.Directory.GetFiles(recordedAudioDirectory, "*.m4a");
                
                long size = 0;
                foreach (string recordedAudio in files)
                {
                    size += getSizeOfFile(recordedAudio);
                }
                return size;
            }
            return 0;
		}
		
		private long getCurrentClipSizeInBytes()
		{
			if (hasRecordedAudio())
			{
				return getSizeOfFile(getRecorededAudioFilePath());
			}
            else
            {
                return 0;
            }
		}

		private float convertSizeInBytesToTimeInSeconds(long sizeInBytes)
		{
			// Converts bytes to bits, then divides by the bits-per-second rate. For example, 16000
			// bytes is 128000 bits, which at an illustrative 64000 bits per second gives 2
			// seconds.
			long sizeInBits = sizeInBytes * 8;
			
			float timeInSeconds = sizeInBits / TBConst.RECORDED_AUDIO_BITRATE;
			
			return timeInSeconds;
		}

		private bool hasRecordedAudio()
		{
			// A null path means no directory is configured, which counts as having no clip.
			return getRecorededAudioFilePath() != null && System.IO.File.Exists(getRecorededAudioFilePath());
		}
		
		private long getSizeOfFile(string path)
		{
			System.IO.FileInfo recordedAudioFile = new System.IO.FileInfo(path);
			return recordedAudioFile.Length;
		}
		
		#endregion Private Methods
		
		#region Bridge Callbacks

        void NativeAudioRecorderDidStartAudioRecording(string str)
        {
            TBLog.LogInfo("NativeAudioRecorderDidStartAudioRecording: " + str);
        }

        void NativeAudioRecorderDidFailStartAudioRecording(string str)
        {
            TBLog.LogInfo("NativeAudioRecorderDidFailStartAudioRecording: " + str);
        }

        void NativeAudioRecorderStoppedRecording(string str)
        {
            TBLog.LogInfo("NativeAudioRecorderStoppedRecording: " + str);
            // A stop reported by the native side also returns the status to Stopped, so observers
            // learn of it.
            CurrentStatus = Status.Stopped;
        }

        void NativeAudioRecorderHasRecordPermission(string response)
        {
			TBLog.LogInfo("NativeAudioRecorderHasRecordPermission: " + response);
			// Boolean.Parse accepts "true" or "false" in any letter case and throws
			// FormatException for anything else.
			Boolean hasRecordPermission = Boolean.Parse(response);
			
            MonoSingleton<NotificationCenter>.Instance.PostNotification(this, "OnAudioRecordPermissionChanged", hasRecordPermission);
        }

        void NativeAudioPlayerDidStartAudioPlaying(string str)
        {
            TBLog.LogInfo("NativeAudioPlayerDidStartAudioPlaying: " + str);
        }

        void NativeAudioPlayerDidFailStartAudioPlaying(string str)
        {
            TBLog.LogInfo("NativeAudioPlayerDidFailStartAudioPlaying: " + str);
        }

        void NativeAudioPlayerStoppedPlaying(string str)
        {
            TBLog.LogInfo("NativeAudioPlayerStoppedPlaying: " + str);
            CurrentStatus = Status.Stopped;
        }
		
		#endregion
		
		#region Public Methods
		
		public void ConfigureRecordedAudioDirectory(string directory)
		{
			this.recordedAudioDirectory = directory;
		}
		
		public void ConfigureCurrentSceneNumber(int sceneNumber)
		{
			this.currentSceneNumber = sceneNumber;
		}
		
		public void ConfigureMaxRecordTimeInSeconds(float timeInSeconds)
		{
			this.maxRecordTimeInSeconds = timeInSeconds;
		}
		
		public Boolean PlayRecordedAudio()
		{
			// Playback starts only from Stopped. Otherwise the status is left as it is, and the
			// result tells whether it is Playing.
			if (CurrentStatus != Status.Playing && CurrentStatus != Status.Recording)
			{
				Play();
			}
			return (CurrentStatus == Status.Playing);	// Reuturn YES/TRUE if audio is now playing
		}
		
		public Boolean StopPlayingRecordedAudio()
		{
			if (CurrentStatus == Status.Playing)
			{
				StopPlaying();
			}
			return (CurrentStatus == Status.Stopped);	// Reuturn YES/TRUE if audio playing is stopped
		}
		
		public Boolean IsAudioRecorderPlaying()
		{
			return (CurrentStatus == Status.Playing);
		}
		
		public Boolean RecordAudio()
		{
			if (CurrentStatus != Status.Playing && CurrentStatus != Status.Recording)
			{
				Record();
			}
			return (CurrentStatus == Status.Recording);	// Reuturn YES/TRUE if audio recording is now running
		}
		
		public Boolean StopRecordingAudio()
		{
			if (CurrentStatus == Status.Recording)
			{
				StopRecording();
			}
			return (CurrentStatus == Status.Stopped);	// Reuturn YES/TRUE if audio recording is stopped
		}
		
		public Boolean IsAudioRecorderRecording()
		{
			return (CurrentStatus == Status.Recording);
		}

		public Boolean DeleteRecordedAudio()
		{
			// The file is kept while playing or recording. The result is true whenever no clip
			// exists afterward, including when none existed before.
			if (CurrentStatus != Status.Playing && CurrentStatus != Status.Recording)
			{
				Delete();
			}
			return (!hasRecordedAudio());
		}

		public Boolean IsAudioRecorderStopped()
		{
			return (CurrentStatus == Status.Stopped);
		}

		public Boolean HasRecordedAudio()
		{
			return hasRecordedAudio();
		}
		
		public float UsedRecordingTimeInPercent()
		{
			return getUsedRecordTimeInPercent();
		}
		
		public float AvailableRecordingTimeInSeconds()
		{
			return getAvailableRecordTimeInSeconds();
		}
		
		public void RequestRecordPermission()
		{
			nativeAudioRecorder.RequestRecordPermission(); 
		}
		#endregion
		
	}
}
