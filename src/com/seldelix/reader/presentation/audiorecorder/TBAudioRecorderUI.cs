/*
 * Drives the recorder popup's buttons and progress slider from TBAudioRecorder's state. Start
 * wires the button clicks, subscribes to the recorder's status and permission notifications, asks
 * for microphone permission on iOS and paints the UI once. After that, each status notification
 * repaints the UI, and Update refreshes the slider while recording. Recording over an existing
 * clip and deleting both ask for confirmation in a popup first, and closing unsubscribes, stops
 * recording and hands control back to Reader.
 */
using System;
using UnityEngine;
using com.seldelix.epub;
using com.seldelix.reader.core;
using com.next.notifications;
using com.next.utils;
using com.seldelix.reader.presentation.popup;

namespace com.seldelix.reader.presentation.audiorecorder
{
	public class TBAudioRecorderUI : UIContent
	{
		#region Variables
		
		public UISelectableImageButton RecordStopButton;
		public UISelectableImageButton PlayStopButton;
		public UISelectableImageButton DeleteButton;

		public UISlider ProgressSlider;
		
		private float updateTimer;
		/// <summary>
		/// Starts true on platforms other than iOS. On iOS it stays false until the permission
		/// notification reports true, and while it is false the record button is disabled.
		/// </summary>
		private Boolean hasRecordPermission;
		
		#endregion
				
		/// <summary>
		/// Observers are added before the permission request, so the answer's notification has a
		/// listener.
		/// </summary>
		void Start()
		{
			addEventListener();
			addObservers();
			requestRecordPermission();

			// init ui
			UpdateUI();
		}
		
		#region Init Methods
		
		private void addEventListener()
		{
			UIEventListener.Get(RecordStopButton.gameObject).onClick += (go) => { onRecordStopButtonClicked(); };
			UIEventListener.Get(PlayStopButton.gameObject).onClick += (go) => { onPlayStopButtonClicked(); };
			UIEventListener.Get(DeleteButton.gameObject).onClick += (go) => { onDeleteButtonClicked(); };
			// The popup's reject button (READER_AUDIO_RECORDER_CLOSE) is this window's close button.
			UIEventListener.Get(NGUITools.FindInParents<TBMultiPopupViewController>(gameObject).RejectContainer).onClick += (go) => { onCloseButtonClicked(); };
		}

		private void requestRecordPermission()
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
	            hasRecordPermission = false;
				TBAudioRecorder.Instance.RequestRecordPermission();
			}
			else
			{
				hasRecordPermission = true;
			}
		}

		private void addObservers()
		{
			// Each name matches a public handler method below, and this class never calls those
			// handlers itself.
			MonoSingleton<NotificationCenter>.Instance.AddObserver(this, "OnAudioRecorderStatusChanged");
			MonoSingleton<NotificationCenter>.Instance.AddObserver(this, "OnAudioRecordPermissionChanged");
		}
		
		private void removeObservers()
		{
			MonoSingleton<NotificationCenter>.Instance.RemoveObserver(this, "OnAudioRecorderStatusChanged");
			MonoSingleton<NotificationCenter>.Instance.RemoveObserver(this, "OnAudioRecordPermissionChanged");	
		}
		
		#endregion
		
		#region Observer
		
		public void OnAudioRecorderStatusChanged(com.next.notifications.Notification notification)
		{
			UpdateUI();
		}
		
		public void OnAudioRecordPermissionChanged(com.next.notifications.Notification notification)
		{
			// Payloads that are not a boxed bool are ignored. A denial leaves the record button
			// disabled and queues an explanatory popup.
			if (notification.Data is Boolean)
			{	
				Boolean hasPermission = (Boolean)notification.Data;
				if (hasPermission)
				{
					hasRecordPermission = true;
					UpdateUI();
				}
				else
				{
					PopupViewModel viewModel = PopupViewModelFactory.CreatePopupViewModelOK(new LocaData(ReaderLoca.POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TITLE), new LocaData(ReaderLoca.POPUP_AUDIORECORDER_RECORD_PERMISSION_DENIED_TEXT));
					TBPopupManager.Instance.QueuePopup(viewModel, Reader.Instance.ReaderPanel.gameObject);
				}
			}
		}
		
		#endregion
		#region Update UI
		
		void Update()
		{
			if (TBAudioRecorder.Instance.IsAudioRecorderRecording())
			{
				// Accumulates frame time and refreshes the slider about twice a second while
				// recording; the timer keeps its leftover value when recording stops.
				updateTimer += Time.deltaTime;
				if (updateTimer > 0.5f)
				{
					updateProgressSlider();
					updateTimer = 0;
				}
			}
		}

		public void UpdateUI()
		{
			updateProgressSlider();
			updateButtonStatus();
		}
		
		private Boolean isRecrodingTimeLeft()
		{
			// we take 0.995% as clip size can vary depending on how long rec is already running
			// when rec time is almost over clip size can vary "a lot" but still its to small to record another clip
			return TBAudioRecorder.Instance.UsedRecordingTimeInPercent() < 0.995f;
		}
		
		#endregion
		#region UIEvents
		
		private void onRecordStopButtonClicked()
		{
			if (TBAudioRecorder.Instance.IsAudioRecorderRecording())
			{
				TBAudioRecorder.Instance.StopRecordingAudio();
			}
			else
			{
				RecordClip();
			}
		}
		
		private void onPlayStopButtonClicked()
		{
			if (TBAudioRecorder.Instance.IsAudioRecorderPlaying())
			{
				TBAudioRecorder.Instance.StopPlayingRecordedAudio();
			}
			else
	        {
	            TBAudioRecorder.Instance.PlayRecordedAudio();
	        }
		}

		private void onDeleteButtonClicked()
		{
			DeleteClip();
		}
		
		private void onCloseButtonClicked()
		{
			// Observers are removed first, so the status notification posted by StopRecordingAudio
			// does not repaint a closing window; stopping when not recording changes nothing.
			removeObservers();
			TBAudioRecorder.Instance.StopRecordingAudio();
			Reader.Instance.CloseAudioRecorder();
		}
		
		#endregion
		
		private void RecordClip()
		{
			// An existing clip would be overwritten, since each scene has one file, so the user
			// confirms first: OK calls OnRecord, and cancel does nothing.
			if (TBAudioRecorder.Instance.HasRecordedAudio())
			{
				PopupViewModel viewModel = PopupViewModelFactory.CreatePopupViewModelOKAndCancel(new LocaData(ReaderLoca.POPUP_AUDIORECORDER_OVERWRITE_TITLE), new LocaData(ReaderLoca.POPUP_AUDIORECORDER_OVERWRITE_TEXT), OnRecord, OnOverwriteRecordingCanceled);
				TBPopupManager.Instance.QueuePopup(viewModel, Reader.Instance.ReaderRoot.gameObject);
			}
			else
			{
				OnRecord();
			}
		}
		
		public void OnRecord()
		{
			TBAudioRecorder.Instance.RecordAudio();
		}
		
		public void OnOverwriteRecordingCanceled()
		{
			// do nothing
		}
		
		private void DeleteClip()
		{
			// Without a clip there is nothing to delete, and no popup appears.
			if (TBAudioRecorder.Instance.HasRecordedAudio())
			{
				PopupViewModel viewModel = PopupViewModelFactory.CreatePopupViewModelOKAndCancel(new LocaData(ReaderLoca.POPUP_AUDIORECORDER_DELETE_TITLE), new LocaData(ReaderLoca.POPUP_AUDIORECORDER_DELETE_TEXT), OnDelete, OnDeleteCanceled);
				TBPopupManager.Instance.QueuePopup(viewModel, Reader.Instance.ReaderRoot.gameObject);
			}
		}
		
		public void OnDelete()
		{
			TBAudioRecorder.Instance.DeleteRecordedAudio();
			Reader.Instance.OnAudioRecorderRecordingDeleted();

			// Deleting does not change the recorder status, so no notification arrives and the UI
			// must be repainted here.
			UpdateUI();
		}
		
		public void OnDeleteCanceled()
		{
			// do nothing
		}

		#region Update GUI Stuff
		
		private void updateButtonStatus()
		{
			if (TBAudioRecorder.Instance.IsAudioRecorderPlaying())
			{
				updateButtonStatusForStatePlaying();
			}
			else if (TBAudioRecorder.Instance.IsAudioRecorderStopped())
			{
				updateButtonStatusForStateStopped();
			}
			else
			{
				updateButtonStatusForStateRecording();
			}

            // This check runs after the per-state settings, so a missing permission overrides
            // them.
            if (!hasRecordPermission)
            {
				enableButton(RecordStopButton, false);
            }
		}
		
		private void updateButtonStatusForStatePlaying()
		{
			PlayStopButton.IsSelected = true;
			RecordStopButton.IsSelected = false;	
			
			enableButton(PlayStopButton, true);
			enableButton(RecordStopButton, false);
			enableButton(DeleteButton, false);
		}
		
		private void updateButtonStatusForStateStopped()
		{
			PlayStopButton.IsSelected = false;
			RecordStopButton.IsSelected = false;
			
			enableButton(PlayStopButton, TBAudioRecorder.Instance.HasRecordedAudio());
			enableButton(DeleteButton, TBAudioRecorder.Instance.HasRecordedAudio());

			// An existing clip keeps recording possible even near the limit, because recording
			// over it returns its time to the budget.
			enableButton(RecordStopButton, isRecrodingTimeLeft() || TBAudioRecorder.Instance.HasRecordedAudio());
		}
		
		private void updateButtonStatusForStateRecording()
		{
			PlayStopButton.IsSelected = false;
			RecordStopButton.IsSelected = true;

			enableButton(PlayStopButton, false);
			enableButton(RecordStopButton, true);
			enableButton(DeleteButton, false);
		}
		
		private void enableButton(UISelectableImageButton button, Boolean enabled)
		{
			UISprite sprite = button.GetComponentInChildren<UISprite>();
			BoxCollider boxCollider = button.GetComponent<BoxCollider>();
			
			// If either component is missing, the button is left unchanged.
			if (sprite != null && boxCollider != null)
			{
				if (enabled)
				{
					sprite.alpha = 1f;
					boxCollider.enabled = true;
				}
				else
				{
					sprite.alpha = 0.25f;
					boxCollider.enabled = false;
				}
			}
		}
		
		private void updateProgressSlider()
		{
			// The used fraction, from 0 to 1, is used directly as the slider value.
			ProgressSlider.value = TBAudioRecorder.Instance.UsedRecordingTimeInPercent();
		}
		
		#endregion
	}
}
