/*
 * Facade over the reader's book features: speaker, hints, background sounds, text highlighting and
 * language. Commands and accessors forward to the Reader, TBSpeaker and TBHintManager singletons
 * and keep no state of their own, so each call reads the live value. The language-change event is
 * subscribed directly on Reader.Instance, so the Reader must exist when a handler is added.
 */
using System;
using com.seldelix.reader.core;
using com.seldelix.reader.presentation.speaker;
using com.seldelix.reader.presentation.animation;
using UnityEngine;

namespace com.seldelix.reader.api
{
	public class BookFeaturesAPI {

		public event Action ReaderWillChangeLanguage {
			// Removing before adding keeps a handler registered at most once. Removing an absent
			// handler does nothing, so subscribing the same handler twice leaves a single
			// subscription.
			add {
				Reader.Instance.ReaderWillChangeLanguage -= value;
				Reader.Instance.ReaderWillChangeLanguage += value;
			}
			remove {
				Reader.Instance.ReaderWillChangeLanguage -= value;
			}
		}

		// Speaker
		public void StartSpeaker(bool shouldRestartClips)
		{ 
			TBSpeaker.Instance.Play(shouldRestartClips);
		}
		public void PauseSpeaker()
		{ 
			TBSpeaker.Instance.Pause();
		}
		public void StopSpeaker()
		{ 
			TBSpeaker.Instance.Stop();
		}

		// Hints
		public void EnableHints()
		{
			// Hints are toggled on the hint manager directly rather than through Reader.
			TBHintManager.Instance.HintsDisabled = false;
		}
		public void DisableHints()
		{
			TBHintManager.Instance.HintsDisabled = true;
		}

		// SFX / Background Sounds
		public void EnableBackgroundSounds()
		{
			Reader.Instance.EnableBackgroundSounds();
		}
		public void DisableBackgroundSounds()
		{
			Reader.Instance.DisableBackgroundSounds();
		}

		// Text Highlighting
		public void ActivateTextHighlighting()
		{
			Reader.Instance.IsTextHighlightingActive = true;
		}
		public void DeactivateTextHighlighting()
		{
			Reader.Instance.IsTextHighlightingActive = false;
		}

		// Language (Translations)
			public const string CHINESE_LANGUAGE_CODE = "CN";
			/// <summary>
			/// Code strings for the language calls; GERMAN_LANGUAGE_CODE is the one
			/// CheckLanguageCode reports as the default.
			/// </summary>
			public const string DANISH_LANGUAGE_CODE = "DA";
			public const string DUTCH_LANGUAGE_CODE = "NL";
			public const string ENGLISH_LANGUAGE_CODE = "EN";
			public const string FINNISH_LANGUAGE_CODE = "FI";
			public const string FRENCH_LANGUAGE_CODE = "FR"; 
			public const string GERMAN_LANGUAGE_CODE = "DE";
			public const string NORWEGIAN_LANGUAGE_CODE = "NO";
			public const string SPANISH_LANGUAGE_CODE = "ES";
			public const string SWEDISH_LANGUAGE_CODE = "SV";
			public const string ITALIAN_LANGUAGE_CODE = "IT";
			public const string MALTESE_LANGUAGE_CODE = "MT";

		/// <summary>
		/// Only a null code does anything. It logs an error, the default German code, and each
		/// language the book offers, or an error when that list is null, followed by the active
		/// language. Those values are read through ReaderAPI.Instance, which creates the API
		/// singleton if it does not exist yet. A non-null code passes through with no effect.
		/// </summary>
		public static void CheckLanguageCode(string languageCode)
		{
			if(languageCode == null)
			{
				TBLog.LogError("BookFeaturesAPI: Language code is null!");
				TBLog.LogInfo("Default Language: " + BookFeaturesAPI.GERMAN_LANGUAGE_CODE);
				
				if(ReaderAPI.Instance.BookFeatures.LanguagesAvailableInBook != null)
				{
					foreach(String language in ReaderAPI.Instance.BookFeatures.LanguagesAvailableInBook)
					{
						TBLog.LogInfo("Language available: " + language);
					}
				}
				else
				{
					TBLog.LogError("BookFeaturesAPI: No languages available!");
				}
				
				TBLog.LogInfo("Active Language: " + ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage);
				languageCode = BookFeaturesAPI.GERMAN_LANGUAGE_CODE;
				
			}
		}

		public void ChangeLanguageToLanguageWithCode(string code)
		{
			// Forwards the code as given; CheckLanguageCode is not called on this path.
			Reader.Instance.ChangeLanguageToLanguageWithCode(code);
		}

		// Accessors - Speaker
		public bool BookHasSpeaker {get {return Reader.Instance.BookHasSpeaker;}}
		// Accessors - Hints
		public bool BookHasHints {get {return Reader.Instance.BookHasHints;}}
		// Accessors - SFX / Background Sounds
		public bool BookHasBackgroundSounds {get {return Reader.Instance.BookHasBackgroundSoundsOrIsLegacyBook;}}
		// Accessors - Text Highlighting
		public bool BookHasTextHighlighting {get {return Reader.Instance.BookHasTextHighlighting;}}
		// Accessors - Language (Translations)
		public bool BookHasMutlipleLanguages {get {return Reader.Instance.BookHasMultipleLanguages;}}

		public string[] LanguagesAvailableInBook {get {return Reader.Instance.LanguagesAvailableInBook;}}
		public string CurrentlyActiveLanguage {get {return Reader.Instance.CurrentlyActiveLanguage;}}

		public bool IsSpeakerActive {get{return Reader.Instance.IsSpeakerActive;}}
		public bool AreHintsActive {get{return Reader.Instance.AreHintsActive;}}
		public bool AreBackgroundSoundsActive {get{return Reader.Instance.AreBackgroundSoundsActive;}}
		public bool IsTextHighlightingActive {get{return Reader.Instance.IsTextHighlightingActive;}}

	}
}
