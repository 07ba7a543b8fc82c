/*
 * Drives the start frame. Its book button applies the chosen settings to the reader and raises
 * LoadBook. Its settings button must be held for LongPressDurationInSeconds to open the settings
 * panel, while a shorter press shows a hint cloud that the OK button dismisses. Show and Hide
 * switch between frame and book by toggling the button handlers and fading the background.
 * Settings toggles are filled from the reader's state when the panel opens and are written back
 * only when the book button is pressed.
 */
using UnityEngine;
using Finn;
using System.Collections;
using com.next.utils;
using com.next.backendcommunication;
using com.seldelix.reader.api;
using com.seldelix.reader.core;

namespace Finn
{
	public class FinnFrame : MonoBehaviour
	{
		public UIButton SettingsButton;
        public UIButton BookButton;
        public UIButton OKButton;
		public UITexture Background;
		public UISprite Cloud;
		public UISprite BookEntrySprite;
		public SettingsContainer Settings;
		public LanguageButton LanguageButton;
		public UIToggle SoundButton;
		public UIToggle TextButton;
		
		public float LongPressDurationInSeconds = 3;
		/// <summary>
		/// True while a press is being timed. Releasing the button clears it, and the timer
		/// coroutine reads it to choose between the cloud and the settings.
		/// </summary>
		private bool longPressTimerStarted = false;
		private bool isShowingBook = false;
		
		public event System.Action LoadBook;
		
		private static float animationDuration = 0.3f;
		/// <summary>
		/// Guards RegisterButtonClicks, which is called from OnEnable, Show and the settings close
		/// handler; without it, += would subscribe the same handlers repeatedly.
		/// </summary>
		private bool _buttonClicksRegistered = false;		

		void OnEnable()
		{
			Cloud.alpha = 0;
			Reachability.Instance.Enabled = true;

            UIEventListener.Get(Settings.CloseButton.gameObject).onClick += OnSettingsCloseButtonClick;

            SetDefaultLanguage();
			RegisterButtonClicks();
        }
		
		void OnDisable()
		{
            UIEventListener.Get(Settings.CloseButton.gameObject).onClick -= OnSettingsCloseButtonClick;
            DeregisterButtonClicks();
		}

		public void Show()
		{
			isShowingBook = false;
			RegisterButtonClicks();
			BookEntrySprite.alpha = 1;
			TweenAlpha.Begin(Background.gameObject, animationDuration, 1);
		}
		
		public void Hide()
		{
			isShowingBook = true;
			DeregisterButtonClicks();
			HideCloud();
			BookEntrySprite.alpha = 0;
			TweenAlpha.Begin(Background.gameObject, animationDuration, 0);
		}		
		
		void RegisterButtonClicks()
		{
			if (!_buttonClicksRegistered)
			{
				_buttonClicksRegistered = true;
				
				UIEventListener.Get(BookButton.gameObject).onClick += HandleBookButtonClick;
				UIEventListener.Get(SettingsButton.gameObject).onPress += HandleSettingsButtonPressed;
			}
		}

		/// <summary>
		/// Removal is unconditional, and -= on a handler that is not subscribed leaves the delegate
		/// unchanged, so repeated calls have no further effect.
		/// </summary>
		void DeregisterButtonClicks()
		{
			UIEventListener.Get(BookButton.gameObject).onClick -= HandleBookButtonClick;
			UIEventListener.Get(SettingsButton.gameObject).onPress -= HandleSettingsButtonPressed;
			_buttonClicksRegistered = false;
		}

        void OnSettingsCloseButtonClick(GameObject sender)
        {
			longPressTimerStarted = false;

			Debug.Log(Reader.Instance.CurrentBookDetails.BookFullPath);
			Debug.Log(Reader.Instance.CurrentBookDetails.BookTitle);

			// ShowSettings removed the button handlers, so closing the settings restores them.
			RegisterButtonClicks();
			DisconnectSettingsButtonWithReaderAPI();
        }
		
		void HandleBookButtonClick(GameObject sender)
		{
            // wurden Einstellungen geaendert?
			ApplySoundChangesToReader();
			ApplyTextSpeakerChangesToReader();
			ApplyLanguageChangesToReader();

            LoadBook.Invoke();
        }
		
		void HandleOKButtonClick(GameObject sender)
		{
            HideCloud();
        }
		
		/// <summary>
		/// Presses are ignored while the book is showing. A press starts the timer, and a release,
		/// or a second press while timing, clears the flag.
		/// </summary>
		void HandleSettingsButtonPressed(GameObject sender, bool pressed)
		{
			if (!isShowingBook)
			{
				if (pressed && !longPressTimerStarted)
				{
					longPressTimerStarted = true;
					StartCoroutine(Co_LongPressTimer());
				}
				else
				{
					longPressTimerStarted = false;
				}
			}
		}
		
		/// <summary>
		/// Only German and Chinese are mapped; every other system language falls back to "en".
		/// The frame's labels and the book button read NGUI's Localization, so LocalizationX
		/// follows it, as LanguageButton does.
		/// </summary>
		void SetDefaultLanguage()
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.German:
					Localization.language = "de";
					break;
				
				case SystemLanguage.Chinese:
					Localization.language = "cn";
					break;
				
				default:
					Localization.language = "en";
					break;
			}
			LocalizationX.instance.currentLanguage = Localization.language;
		}

		void ShowCloud()
		{
			TweenAlpha.Begin(Cloud.gameObject, animationDuration, 1f);
			UIEventListener.Get(OKButton.gameObject).onClick += HandleOKButtonClick;
		}
		
		void HideCloud()
		{
			TweenAlpha.Begin(Cloud.gameObject, animationDuration, 0f);
			UIEventListener.Get(OKButton.gameObject).onClick -= HandleOKButtonClick;
		}
		
		IEnumerator Co_LongPressTimer()
		{
			float startTime = Time.time;
			
			// Polls once per frame, and a flag cleared before the duration ends means a short
			// press, which shows the cloud. With the default 3 seconds, releasing after 1 second
			// shows the cloud, while holding for 3 seconds opens the settings.
			while (Time.time - startTime < LongPressDurationInSeconds)
			{
				if (!longPressTimerStarted)
				{
					ShowCloud();
					yield break;
				}
				yield return null;
			}
			
			if (longPressTimerStarted)
			{
				ShowSettings();
			}
			else
			{
				ShowCloud();
			}
		}
		
		void ShowSettings()
		{
			Debug.Log("show settings");
			HideCloud();
			BookEntrySprite.alpha = 0;
			// Subscribed here and removed in HandleOnPanelHidden, so each opening restores the
			// book sprite once when the panel hides.
			Settings.OnPanelHidden += HandleOnPanelHidden;
			DeregisterButtonClicks();
			
			SetButtonStatesAccordingToCurrentReaderState();
			ConnectSettingsButtonsToReaderAPI();
			
			Settings.Show();
		}

		void HandleOnPanelHidden()
		{
			Settings.OnPanelHidden -= HandleOnPanelHidden; 
			BookEntrySprite.alpha = 1;
		}
		
		void ConnectSettingsButtonsToReaderAPI()
		{
        }
		
		void DisconnectSettingsButtonWithReaderAPI()
		{
		}

        void SetButtonStatesAccordingToCurrentReaderState()
        {
            // Only the languages the current book offers are selectable, and the selection starts
            // at LocalizationX's current language.
            LanguageButton.SetSupportedLanguages(ReaderAPI.Instance.BookFeatures.LanguagesAvailableInBook);
			LanguageButton.SetSelectedLanguage(LocalizationX.instance.currentLanguage);
            TextButton.value = Reader.Instance.SpeakerEnabled;
            SoundButton.value = Reader.Instance.BackgroundSoundsEnabled;
		}

		void ApplySoundChangesToReader()
        {
            Debug.Log("on sound toggle state change");
            // Writes the toggle state both to the book's live features and to the reader
            // configuration.
            if (SoundButton.value)
            {
                ReaderAPI.Instance.BookFeatures.EnableBackgroundSounds();
                ReaderAPI.Instance.Configuration.BackgroundSoundsEnabled = true;
            }
            else
            {
                ReaderAPI.Instance.BookFeatures.DisableBackgroundSounds();
                ReaderAPI.Instance.Configuration.BackgroundSoundsEnabled = false;
            }
        }

        void ApplyTextSpeakerChangesToReader()
        {
            Debug.Log("on text toggle state change");
            if (TextButton.value)
            {
                ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
                ReaderAPI.Instance.Configuration.SpeakerEnabled = true;
            }
            else
            {
                ReaderAPI.Instance.BookFeatures.StopSpeaker();
                ReaderAPI.Instance.Configuration.SpeakerEnabled = false;
            }
        }

        void ApplyLanguageChangesToReader()
        {
			// The key comes from the LanguageButton selection prepared when the settings opened.
			var languagecode = LanguageButton.GetSelectedLanguageKey();
			Debug.Log("ApplyLanguageChangesToReader: " + languagecode);
			ReaderAPI.Instance.BookFeatures.ChangeLanguageToLanguageWithCode(languagecode);
		}
	}
}
