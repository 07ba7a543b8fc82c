/*
 * Exposes the reader's feature switches as read-write properties that get and set the matching
 * Reader.Instance values directly. The class keeps no state, so a value set here is visible
 * through Reader at once. ResetConfigurationToBookDefaults leaves restoring the book's defaults to
 * Reader.
 */
using com.seldelix.epub.model;
using com.seldelix.reader.core;

namespace com.seldelix.reader.api
{
	public class ConfigurationAPI {

		public ConfigurationAPI(){}

		public void ResetConfigurationToBookDefaults(){
			Reader.Instance.ResetConfigurationToBookDefaults();
		}

		/// <summary>
		/// Every getter reads Reader.Instance on each access, so the Reader must exist before any
		/// of these properties is used.
		/// </summary>
		public bool SpeakerEnabled{
			get{return Reader.Instance.SpeakerEnabled;}
			set{Reader.Instance.SpeakerEnabled = value;}
		}
		public bool HintsEnabled{
			get{return Reader.Instance.HintsEnabled;}
			set{Reader.Instance.HintsEnabled = value;}
		}
		public bool BackgroundSoundsEnabled{
			get{return Reader.Instance.BackgroundSoundsEnabled;}
			set{Reader.Instance.BackgroundSoundsEnabled = value;}
		}
		public bool TextHighlightingEnabled{
			get{return Reader.Instance.TextHighlightingEnabled;}
			set{Reader.Instance.TextHighlightingEnabled = value;}
		}
		/// <summary>
		/// Maps to the singular MultipleLanguageEnabled on Reader.
		/// </summary>
		public bool MultipleLanguagesEnabled{
			get{return Reader.Instance.MultipleLanguageEnabled;}
			set{Reader.Instance.MultipleLanguageEnabled = value;}
		}

		public bool GamesEnabled{
			get{return Reader.Instance.GamesEnabled;}
			set{Reader.Instance.GamesEnabled = value;}
		}
		
		/// <summary>
		/// Maps to Reader's HintsUIDisplayed; the names differ but both refer to the same flag.
		/// </summary>
		public bool DisplayHintsUI{
			get{return Reader.Instance.HintsUIDisplayed;}
			set{Reader.Instance.HintsUIDisplayed = value;}
		}
		public bool AudioRecorderEnabled{
			get{return Reader.Instance.AudioRecorderEnabled;}
			set{Reader.Instance.AudioRecorderEnabled = value;}
		}
		public bool ScreenshotNavigationEnabled{
			get{return Reader.Instance.ScreenshotNavigationEnabled;}
			set{Reader.Instance.ScreenshotNavigationEnabled = value;}
		}
		public bool TOCEnabled{
			get{return Reader.Instance.TOCEnabled;}
			set{Reader.Instance.TOCEnabled = value;}
		}
		public bool DefaultControlPanelEnabled{
			get{return Reader.Instance.DefaultControlPanelEnabled;}
			set{Reader.Instance.DefaultControlPanelEnabled = value;}
		}
		public bool ImprintSharingOptionsEnabled{
			get{return Reader.Instance.ImprintSharingOptionsEnabled;}
			set{Reader.Instance.ImprintSharingOptionsEnabled = value;}
		}
		public bool HideImprintTitle{
			get{return Reader.Instance.HideImprintTitle;}
			set{Reader.Instance.HideImprintTitle = value;}
		}
		public bool ShowDebugUI{
			get{return Reader.Instance.ShowDebugUI;}
			set{Reader.Instance.ShowDebugUI = value;}
		}

	}
}
