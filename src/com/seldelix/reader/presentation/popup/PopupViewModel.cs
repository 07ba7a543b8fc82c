using com.seldelix.reader.utils;
using System;
using UnityEngine;

namespace com.seldelix.reader.presentation.popup
{
	/// <summary>
	/// Convenience Factory. Can be used to create Popups with only 2 buttons. First for confirmation, second for rejection
	/// </summary>
	public static class PopupViewModelFactory
	{
		public static PopupViewModel CreatePopupViewModel(LocaData title, LocaData text, LocaKey confirmationText, LocaKey rejectionText, Action onConfirmation, Action onRejection)
		{
			// No title or content prefab is passed, so the constructor loads the default ones;
			// text therefore must not be null.
			return new PopupViewModel(title, null, text, null, confirmationText, rejectionText, onConfirmation, onRejection);
		}

		/// <summary>
		/// Creates just a popup with an OK button. Popup will be closed, after OK button is pressed.
		/// </summary>
		public static PopupViewModel CreatePopupViewModelOK(LocaData title, LocaData text)
		{
			// A null rejection text means no reject button is shown.
			return CreatePopupViewModel(title, text, ReaderLoca.POPUP_DEFAULT_CONFIRMATION_TEXT, null, null, null);
		}

		/// <summary>
		/// Creates just a popup with an OK button. Popup will be closed, after OK button is pressed.
		/// </summary>
		public static PopupViewModel CreatePopupViewModelOK(LocaData title, LocaData text, Action onConfirmation)
		{
			return CreatePopupViewModel(title, text, ReaderLoca.POPUP_DEFAULT_CONFIRMATION_TEXT, null, onConfirmation, null);
		}


		/// <summary>
		/// Creates a popup which has a  OK and a Cancel button. Both buttons close the popup after a click
		/// </summary>
		public static PopupViewModel CreatePopupViewModelOKAndCancel(LocaData title, LocaData text, Action onConfirmation, Action onRejection)
		{
			return CreatePopupViewModel(title, text, ReaderLoca.POPUP_DEFAULT_CONFIRMATION_TEXT, ReaderLoca.POPUP_DEFAULT_REJECTION_TEXT, onConfirmation, onRejection);
		}

		/// <summary>
		/// Creates a popup which has a Yes and a No button. Both buttons close the popup after a click
		/// </summary>
		public static PopupViewModel CreatePopupViewModelYesAndNo(LocaData title, LocaData text, Action onConfirmation, Action onRejection)
		{
			return CreatePopupViewModel(title, text, ReaderLoca.POPUP_YES, ReaderLoca.POPUP_NO, onConfirmation, onRejection);
		}
	}

	/// <summary>
	/// Represents a popup window which can have 2 content windows (title+content) and up to three buttons.
	/// </summary>
	[Serializable]
	public class PopupViewModel
	{
		public event Action OnRejection;
		public event Action OnConfirmation;
		/// <summary>
		/// These are Resources paths and are loaded with Resources.Load.
		/// </summary>
		public const string DEFAULT_TITLE_PREFAB_PATH = "Prefabs/Popup/PopupDefaultTitle";
		public const string DEFAULT_CONTENT_PREFAB_PATH = "Prefabs/Popup/PopupDefaultContent";

		public readonly LocaData Title;
		public readonly GameObject TitlePrefab;
		public readonly LocaData Text;
		public readonly GameObject ContentPrefab;
		public readonly LocaKey RejectionText;
		public readonly LocaKey ConfirmationText;

		public LocaKey Subtitle1Text = null;
		public LocaKey Subtitle2Text = null;

		public Action OnSubtitle1 = null;
		public Action OnSubtitle2 = null;

		public bool IsDraggable = false;
		public BackgroundColor TopBackground;
		public BackgroundColor BottomBackground = BackgroundColor.Blue;

		/// <summary>
		/// Only values above 0 are applied, and they set the background width; 0 keeps the prefab's
		/// width.
		/// </summary>
		public int Width = 0;							// Negative values will not take effect
		public bool HasShadow = false;

		/// <summary>
		/// When false, the owner must call ClosePopup itself after Confirm or Reject.
		/// </summary>
		public bool ClosePopupOnConfirmAndReject = true;

		public PopupViewModel(LocaData title, GameObject titlePrefab, LocaData text, GameObject contentPrefab, LocaKey confirmationText, LocaKey rejectionText, Action onConfirmation, Action onRejection)
		{
			Title = title;
			if (titlePrefab != null)
			{
				TitlePrefab = titlePrefab;
			}
			else if (title != null)
			{
				// The default title prefab is loaded only when there is a title; no title and no
				// prefab means the popup has no title area.
				TitlePrefab = Resources.Load(DEFAULT_TITLE_PREFAB_PATH) as GameObject;
			}
			else
			{
				// no title present
				TitlePrefab = null;
			}

			if (contentPrefab != null)
			{
				TBLog.LogInfo("Popup: Loading custom content prefab");
				ContentPrefab = contentPrefab;
			}
			else
			{
				// no custom prefab provided => load constructor with text parameter for using the default prefab
				TBLog.LogInfo("Popup: No custom prefab provided => Using default content prefab");

				if (text == null)
				{
					// A custom content prefab may go without text, but the default one needs text
					// to show.
					throw new ArgumentNullException("text", "Popup: Text must be provided, when using default content prefab");
				}

				Text = text;
				ContentPrefab = Resources.Load(DEFAULT_CONTENT_PREFAB_PATH) as GameObject;
			}

			RejectionText = rejectionText;
			ConfirmationText = confirmationText;

			// Adding a null delegate is allowed; Confirm and Reject check for null before
			// invoking.
			this.OnConfirmation += onConfirmation;
			this.OnRejection += onRejection;
		}

		public void Confirm()
		{
			if (OnConfirmation != null)
			{
				OnConfirmation();
			}
		}

		public void Reject()
		{
			if (OnRejection != null)
			{
				OnRejection();
			}
		}

		public void Subtitle1Clicked()
		{
			if (OnSubtitle1 != null) { OnSubtitle1(); }
		}

		public void Subtitle2Clicked()
		{
			if (OnSubtitle2 != null) { OnSubtitle2(); }
		}
	}
}
