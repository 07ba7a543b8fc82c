/*
 * Drives the reader's top control panel and the page, open-panel and recording-playback buttons
 * that sit on the reader view. Start computes every widget position from the viewport, decides
 * from Reader.Instance which feature buttons the book shows, and registers click handlers that
 * call Reader and ReaderAPI. Opening slides the panel down with a position tween and fades its
 * buttons in. Closing first closes any open language, games or navigation sub-panel, then slides
 * the panel back and fires OnCloseAnimationFinished once. The isSubControlPanelAnimationRunning
 * flag and the button colliders keep clicks out while sub-panels animate.
 */
using UnityEngine;
using System.Collections.Generic;
using com.seldelix.reader.utils;
using com.seldelix.reader.core;
using com.seldelix.reader.api;
using com.seldelix.games.shared;
using com.seldelix.reader.presentation.navigation;
using System;

namespace com.seldelix.reader.presentation.controlpanel {
	public class TBControlPanel : MonoBehaviour {

		public UIPanel MainPanel;
		public GameObject ControlPanel;
		public UISprite ControlPanelBackground;
		public UISprite ControlPanelBackgroundBottom;
		public UIButton ButtonToggleSpeaker;
		public UIButton ButtonToggleTextHighlighting;
		public UIButton ButtonToggleSound;
		public UIButton ButtonAudioRecorder;
		public UIButton ButtonGames;
		public UIButton ButtonScreenshotNav;
		public UIButton ButtonChangeLanguage;
		public UIButton ButtonToggleHints;
		public UIButton ButtonReaderHome;
		public UIButton ButtonNextPage;
		public UIButton ButtonPrevPage;
		public UIButton ButtonOpenControlPanel;
		public UIButton ButtonAudioRecorderPlay;
		/// <summary>
		/// Full-screen catcher that is active only while the panel is open; a click on it closes
		/// the panel.
		/// </summary>
		public GameObject InactiveArea;

		/// <summary>
		/// All positions below are local coordinates centred on the viewport, so x runs from
		/// -width/2 to width/2 and y from -height/2 to height/2.
		/// </summary>
		private Rect viewPort;
		/// <summary>
		/// Only blocks opening; a locked panel that is already open can still be closed.
		/// </summary>
		private bool isControlPanelLocked = false;
		/// <summary>
		/// When set, the next show animation fades every button except home to a quarter alpha and
		/// disables its collider.
		/// </summary>
		private bool shouldEnableHomeButtonOnly = false;
		/// <summary>
		/// Set while a sub-panel opens or closes and cleared by its finished callbacks;
		/// CloseControlPanelAnimated compares it with IsControlPanelOpen.
		/// </summary>
		private bool isSubControlPanelAnimationRunning = false;
		/// <summary>
		/// Duration in seconds of the play button's move and fade tweens, stored by the
		/// Start*AudioRecorderPlayButtonTweens methods before the tweens are built.
		/// </summary>
		private float textbladeDuration = 0f;

		/// <summary>
		/// At most one of the language, games and navigation panels is expected to be non-null;
		/// each is set to null as soon as its close animation starts.
		/// </summary>
		private SubControlPanel languageSubControlPanel;
		private SubControlPanel gamesSubControlPanel;
		private NavigationPanel navigationPanel;
		private SubControlPanel fontSizeSubControlPanel;
		private TBSlider fontsizeSlider;

		public bool IsControlPanelOpen { get; set; }

		/// <summary>
		/// Invoked once with OnCloseAnimationFinishedObject when the slide-up finishes, after which
		/// both fields are cleared, so callers must set them again for every close.
		/// </summary>
		public Action<System.Object> OnCloseAnimationFinished;
		public System.Object OnCloseAnimationFinishedObject;

		/// <summary>
		/// Filled in setup order: screenshot nav, speaker, highlighting, sound, hints, recorder,
		/// games, language, home. That order is the left-to-right layout order, and home is placed
		/// apart at the right edge. The games button is left out when the book has no games.
		/// </summary>
		private List<UIButton> controlPanelButtons = new List<UIButton> ();

		private static string MEMORY_ICON = "Reader_UI_Memogame";
		private static string PUZZLE_ICON = "Reader_UI_Puzzle";
		private static string PAINT_ICON = "Reader_UI_Malspiel";
		private static string GAMES_ICON = "Reader_UI_Spiele";
		private static string PLAY_ICON = "Reader_UI_Play";
		private static string STOP_ICON = "Reader_UI_Stop";
		private static string PLAY_TEXT_BLADE_ICON = "Reader_UI_Play_Textblade";
		private static string STOP_TEXT_BLADE_ICON = "Reader_UI_Stop_Textblade";

		private static string ARROW_ICON = "Reader_UI_Pfeil_rechts";
		/// <summary>
		/// Channels are given as 0–255 values divided by 255; the textblade arrow uses the default
		/// pressed colour as its normal colour.
		/// </summary>
		private static Color ARROW_ICON_COLOR = new Color(227f/255f, 238f/255f, 245f/255f);
		private static Color ARROW_ICON_PRESSED_COLOR = new Color(105f/255f, 169f/255f, 208f/255f);
		private static Color ARROW_ICON_TEXTBLADE_COLOR = ARROW_ICON_PRESSED_COLOR;
		private static Color ARROW_ICON_TEXTBLADE_PRESSED_COLOR = new Color(2f/255f, 126f/255f, 184f/255f);

		private static string CHINESE_LANGUAGE_ICON = "Reader_UI_Chinese";
		private static string DANISH_LANGUAGE_ICON = "Reader_UI_Danish";
		private static string DUTCH_LANGUAGE_ICON = "Reader_UI_Dutch";
		private static string ENGLISH_LANGUAGE_ICON = "Reader_UI_English";
		private static string FINNISH_LANGUAGE_ICON =  "Reader_UI_Finnish";
		private static string FRENCH_LANGUAGE_ICON = "Reader_UI_French";
		private static string GERMAN_LANGUAGE_ICON = "Reader_UI_German";
		private static string NORWEGIAN_LANGUAGE_ICON = "Reader_UI_Norwegian";
		private static string SPANISH_LANGUAGE_ICON = "Reader_UI_Spanish";
		private static string SWEDISH_LANGUAGE_ICON = "Reader_UI_Swedish";
		private static string ITALIAN_LANGUAGE_ICON = "Reader_UI_Italian";
		private static string MALTESE_LANGUAGE_ICON = "Reader_UI_Maltese";
		private static string UNSUPPORTED_LANGUAGE_ICON = "Reader_UI_UnsupportedLanguage";

		/// <summary>
		/// Order matters: the viewport must be known before any position is computed. Feature
		/// visibility is set before setup so inactive buttons are skipped by the hide tween.
		/// Positions come after setup because they iterate controlPanelButtons, which setup fills.
		/// </summary>
		void Start() {
			if (Reader.Instance != null) {
				UpdateViewPort (Reader.Instance.ReaderViewPort);
			} else {
				UpdateViewPort(TBConst.DEFAULT_VIEW_PORT);
			}

			MainPanel.depth = TBConst.CONTROL_PANEL_DEPTH;
			updateButtonsNotEnabledOrNotSupportedByBook();
			setupControlPanel();
			setupButtonsOutsideControlPanel();
			updateControlPanelPositionAndSizeInternal();
			setupInactiveArea();
		}

		/// <summary>
		/// Layout is recomputed with the current textblade state so the play button lands in the
		/// matching spot.
		/// </summary>
		private void updateControlPanelPositionAndSizeInternal() {
			if (Reader.Instance.PicturebookReader != null) {
				UpdateControlPanelPositionAndSize (Reader.Instance.PicturebookReader.IsTextbladeOpen());
			} else {
				UpdateControlPanelPositionAndSize (false);
			}
		}

		/// <summary>
		/// Re-reads feature flags and toggle states from Reader.Instance; called on every open so a
		/// book or setting change since the last open shows up.
		/// </summary>
		public void RefreshUI() {
			TBLog.LogInfo("RefreshUI");
			updateButtonsNotEnabledOrNotSupportedByBook();
			updateControlPanelPositionAndSizeInternal();
			updateToggleSpeakerButtonSelectedState();
			updateToggleHintsButtonSelectedState();
			updateToggleSoundButtonSelectedState();
			updateToggleTextHighlightingButtonSelectedState();
		}

		/// <summary>
		/// RefreshUI runs before the tween is built because it resets the panel to its hidden
		/// position, which the tween uses as its start. The open button is disabled until the close
		/// animation completes.
		/// </summary>
		public void OpenControlPanelAnimated() {
			TBLog.LogInfo("OpenControlPanelAnimated: isOpen: " + IsControlPanelOpen + " IsLocked: " + isControlPanelLocked);
			if (!IsControlPanelOpen && !isControlPanelLocked) {
				TBLog.LogInfo("OpenControlPanelAnimated");
				RefreshUI();
				IsControlPanelOpen = true;
				ButtonOpenControlPanel.isEnabled = false;
				enableAllControlPanelButtons(true);
				InactiveArea.SetActive(true);
				var tween = createControlPanelTweenPosition();
				tween.Play(true);
				showControlPanelButtonsAnimated();
				hideOpenControlPanelButton();
			}
		}
		
		/// <summary>
		/// Proceeds when the panel is open and no sub-panel is animating, or when it is marked
		/// closed while a sub-panel animation is still running; an open panel mid sub-panel
		/// animation is left alone. If a sub-panel is showing, closeControlPanel is handed to it as
		/// its close callback, so the main panel slides up only after the sub-panel has finished
		/// closing. Sub-panels are checked in the order language, games, navigation.
		/// </summary>
		public void CloseControlPanelAnimated() {
			if (IsControlPanelOpen != isSubControlPanelAnimationRunning) {
				TBLog.LogInfo("CloseControlPanelAnimated");
				IsControlPanelOpen = false;
				InactiveArea.SetActive(false);

				if (languageSubControlPanel != null) {
					languageSubControlPanel.OnCloseAnimationFinised(closeControlPanel);

					closeLanguageSubControlPanel();
				} else if (gamesSubControlPanel != null) {
					gamesSubControlPanel.OnCloseAnimationFinised(closeControlPanel);

					closeGamesSubControlPanel();
				} else if (navigationPanel != null) {
					navigationPanel.OnCloseAnimationFinised(closeControlPanel);

					closeNavigationPanel();
				} else {
					closeControlPanel();
				}
			}	
		}
			
		/// <summary>
		/// Only stores the rectangle; nothing moves until UpdateControlPanelPositionAndSize or
		/// RefreshUI runs.
		/// </summary>
		public void UpdateViewPort(Rect viewPort) {
			this.viewPort = viewPort;
		}

		public void LockControlPanel() {
			isControlPanelLocked = true;
		}

		public void UnlockControlPanel() {
			isControlPanelLocked = false;
		}

		/// <summary>
		/// Places the hidden panel, stretches its backgrounds to the viewport width, lays out the
		/// buttons and snaps the play button without animation.
		/// </summary>
		public void UpdateControlPanelPositionAndSize(bool isTextbladeOpen) {
			updateControlPanelPosition();
			updateControlPanelBackgroundPositionAndSize();
			updateControlPanelButtonPositions();
			updateOpenControlPanelButtonPosition();
			updateNextPageButtonPosition();
			updatePreviousPageButtonPosition();
			RefreshAudioRecorderPlayButtonPosition(isTextbladeOpen);
		}

		public void RefreshNavigationButtonType(bool isTextbladeOpen) {
			if (isTextbladeOpen) {
				SetButtonsToTextbladeType();
			} else {
				SetButtonsToDefaultType();
			}

		}

		public void SetButtonsToDefaultType() {
			setAudioRecorderPlayButtonSpritesToDefaultSprites();
			setPageNavButtonSpritesToToDefaultSprites();
		}

		public void SetButtonsToTextbladeType() {
			setAudioRecorderPlayButtonSpritesToTextbladeSprites();
			setPageNavButtonSpritesToTextbladeSprites();
		}

		/// <summary>
		/// Stores the duration first because the tween builders read textbladeDuration when they
		/// configure the tweens.
		/// </summary>
		public void StartDefaultAudioRecorderPlayButtonTweens(float duration) {
			textbladeDuration = duration;
			moveAudioRecorderPlayButtonToDefaultPosition();
		}

		public void StartTextbladeAudioRecorderPlayButtonTweens(float duration) {
			textbladeDuration = duration;
			moveAudioRecorderPlayButtonToTextbladePosition();
		}

		/// <summary>
		/// When true, the play button uses the alternative positions even while the previous-page
		/// button is hidden.
		/// </summary>
		public bool ForceAlternativePlayButtonPosition { get; set; }

		public void SetNextPageButtonActive(bool active) {
			ButtonNextPage.gameObject.SetActive(active);
		}

		public void SetPrevPageButtonActive(bool active) {
			ButtonPrevPage.gameObject.SetActive(active);
		}

		public void SetAudioRecorderPlayButtonActive(bool active) {
			ButtonAudioRecorderPlay.gameObject.SetActive(active);
		}

		/// <summary>
		/// Selected shows the button's selectedSprite, which the sprite setters below set to a stop
		/// icon.
		/// </summary>
		public void SetAudioRecorederPlayButtonToPlayingState() {
			var button = ButtonAudioRecorderPlay.GetComponent<UIButton>();
			button.IsSelected = true;
			enableButtonStyled(button, true);
		}

		public void SetAudioRecorderPlayButtonToStoppedState() {
			var button = ButtonAudioRecorderPlay.GetComponent<UIButton>();
			button.IsSelected = false;
			enableButtonStyled(button, true);
		}

		/// <summary>
		/// Recording shows the play sprite, dimmed to a quarter alpha and with its collider off so
		/// it cannot be pressed.
		/// </summary>
		public void SetAudioRecorderPlayButtonToRecordingState() {
			var button = ButtonAudioRecorderPlay.GetComponent<UIButton>();
			button.IsSelected = false;
			enableButtonStyled(button, false);
		}

		/// <summary>
		/// Running tweens are disabled first; otherwise a tween still in progress would overwrite
		/// the position set here on its next update.
		/// </summary>
		public void RefreshAudioRecorderPlayButtonPosition(bool isTextbladeOpen) {
			DisableButtonTweens(ButtonAudioRecorderPlay.gameObject);

			if (isTextbladeOpen) {
				ButtonAudioRecorderPlay.gameObject.transform.localPosition = audioRecorderPlayButtonTextbladePosition;
			} else {
				ButtonAudioRecorderPlay.gameObject.transform.localPosition = audioRecorderPlayButtonPosition;
			}
		}

		private Vector3 audioRecorderPlayButtonPosition {
			get {
				if (shouldUseAlternativePosition) {
					return audioRecorderPlayButtonAlternativePosition;
				} else {
					return audioRecorderPlayButtonDefaultPosition;
				}
			}
		}
		
		private Vector3 audioRecorderPlayButtonTextbladePosition {
			get {
				if (shouldUseAlternativePosition) {
					return audioRecorderPlayButtonTextbladeAlternativePosition;
				} else {
					return audioRecorderPlayButtonTextbladeDefaultPosition;
				}
			}
		}

		/// <summary>
		/// The previous-page button occupies the bottom-left slot, so while it is active in the
		/// hierarchy the play button moves aside.
		/// </summary>
		private bool shouldUseAlternativePosition {
			get {
				return NGUITools.GetActive(ButtonPrevPage.gameObject) || ForceAlternativePlayButtonPosition;
			}
		}

		/// <summary>
		/// One button width further right than the default, next to the previous-page button.
		/// Example with a 1024×768 viewport, 80×80 buttons and a vertical margin of 10: x = -512 +
		/// 80 + 40 = -392, y = -384 + 10 + 40 = -334.
		/// </summary>
		private Vector3 audioRecorderPlayButtonAlternativePosition {
			get {
				var x = -viewPort.width/2 + TBConst.buttonSize.x + TBConst.buttonSize.x/2;
				var y = -viewPort.height/2 + TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y/2;
				return new Vector3(x, y, 0);
			}
		}
		
		private Vector3 audioRecorderPlayButtonDefaultPosition {
			get {
				var x = -viewPort.width/2 + TBConst.buttonSize.x/2;
				var y = -viewPort.height/2 + TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y/2;
				return new Vector3(x, y, 0);
			}
		}
		
		/// <summary>
		/// Same x as the default but stacked one button height higher, above the previous-page
		/// button.
		/// </summary>
		private Vector3 audioRecorderPlayButtonTextbladeAlternativePosition {
			get {
				var x = -viewPort.width/2 + TBConst.buttonSize.x/2;
				var y = -viewPort.height/2 + TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y + TBConst.buttonSize.y/2;
				return new Vector3(x, y, 0);
			}
		}
		
		/// <summary>
		/// Same formula as audioRecorderPlayButtonDefaultPosition, so with the textblade open and
		/// no previous-page button the play button does not move.
		/// </summary>
		private Vector3 audioRecorderPlayButtonTextbladeDefaultPosition {
			get {
				var x = -viewPort.width/2 + TBConst.buttonSize.x/2;
				var y = -viewPort.height/2 + TBConst.buttonMarginToViewPort.y + TBConst.buttonSize.y/2;
				return new Vector3(x, y, 0);
			}
		}

		/// <summary>
		/// Takes effect the next time the buttons are shown or hidden, because
		/// toggleControlPanelButtonsAnimated reads it.
		/// </summary>
		public void ShouldEnableHomeButtonOnly(bool enable) {
			shouldEnableHomeButtonOnly = enable;
		}

		private void setupControlPanel() {
			setupControlPanelButtons();
			// Starts the buttons faded out, so the panel is invisible until the first open.
			hideControlPanelButtonsAnimated();
		}

		private void setupButtonsOutsideControlPanel() {
			setupNextPageButton();
			setupPreviousPageButton();
			setupOpenControlPanelButton();
			setupAudioRecorderPlayButton();
		}

		/// <summary>
		/// Each feature button is shown only when the reader has the feature enabled and the
		/// current book supports it. Hints also need HintsUIDisplayed, while the audio recorder and
		/// screenshot navigation depend on their enabled flag alone. With no Reader.Instance every
		/// button keeps its current state.
		/// </summary>
		private void updateButtonsNotEnabledOrNotSupportedByBook() {
			if (!Reader.Instance) {
				TBLog.LogError ("Reader.Instance not yet ready.");
				return;
			}

			if (Reader.Instance.SpeakerEnabled == false || Reader.Instance.BookHasSpeaker == false) {
				ButtonToggleSpeaker.gameObject.SetActive (false);
			} else {
				ButtonToggleSpeaker.gameObject.SetActive (true);
			}

			if (Reader.Instance.HintsEnabled == false || Reader.Instance.BookHasHints == false || Reader.Instance.HintsUIDisplayed == false) {
				ButtonToggleHints.gameObject.SetActive (false);
			} else {
				ButtonToggleHints.gameObject.SetActive (true);
			}

			if (Reader.Instance.TextHighlightingEnabled == false || Reader.Instance.BookHasTextHighlighting == false) {
				ButtonToggleTextHighlighting.gameObject.SetActive (false);
			} else {
				ButtonToggleTextHighlighting.gameObject.SetActive (true);
			}

			if (Reader.Instance.BackgroundSoundsEnabled == false || Reader.Instance.BookHasBackgroundSoundsOrIsLegacyBook == false) {
				ButtonToggleSound.gameObject.SetActive (false);
			} else {
				ButtonToggleSound.gameObject.SetActive (true);
			}

			if (Reader.Instance.AudioRecorderEnabled == false) {
				ButtonAudioRecorder.gameObject.SetActive (false);
			} else {
				ButtonAudioRecorder.gameObject.SetActive (true);
			}

			if (Reader.Instance.GamesEnabled == false || Reader.Instance.BookHasGames == false) {
				ButtonGames.gameObject.SetActive (false);
			} else {
				ButtonGames.gameObject.SetActive (true);
			}

			if (Reader.Instance.ScreenshotNavigationEnabled == false) {
				ButtonScreenshotNav.gameObject.SetActive (false);
			} else {
				ButtonScreenshotNav.gameObject.SetActive (true);
			}

			if (Reader.Instance.MultipleLanguageEnabled == false || Reader.Instance.BookHasMultipleLanguages == false) {
				ButtonChangeLanguage.gameObject.SetActive (false);
			} else {
				ButtonChangeLanguage.gameObject.SetActive (true);
			}		
		}

		/// <summary>
		/// Reuses the panel's TweenPosition when present. The tween goes from the current y down by
		/// one background height over 0.5 s with ease-in-out. Play(true) slides the panel into view
		/// and Play(false) runs the same tween back.
		/// </summary>
		private TweenPosition createControlPanelTweenPosition() {
			var tween = ControlPanel.GetComponent<TweenPosition>();
			if (tween == null) {
				tween = ControlPanel.AddComponent<TweenPosition>();
			}

			tween.from = new Vector3(0, ControlPanel.gameObject.transform.localPosition.y, 0);
			tween.to = new Vector3(0,
			                           ControlPanel.gameObject.transform.localPosition.y - ControlPanelBackground.height,
			                           0);
			tween.duration = 0.5f;
			tween.animationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
			return tween;
		}

		/// <summary>
		/// Used for closing so the existing from/to pair of the last open is reversed rather than
		/// rebuilt from the panel's now-lowered position.
		/// </summary>
		private TweenPosition getControlPanelTweenPosition() {
			var tween = ControlPanel.GetComponent<TweenPosition>();
			if ( tween == null ) {
				tween = createControlPanelTweenPosition();
			}
			return tween;
		}

		/// <summary>
		/// Puts the panel just above the top edge. Example: viewport height 768, background 100,
		/// bottom strip 20 gives y = 384 + 50 + 10 = 444; the open tween then moves it down 100 to
		/// 344.
		/// </summary>
		private void updateControlPanelPosition() {
			var x = 0f;
			var y = viewPort.height/2 +
				ControlPanelBackground.height/2 +
					ControlPanelBackgroundBottom.height/2;
			ControlPanel.gameObject.transform.localPosition = new Vector3(x, y, ControlPanel.gameObject.transform.localPosition.z);
		}
		
		/// <summary>
		/// The bottom strip hangs half a background height below the background's centre, on the
		/// background's own z layer.
		/// </summary>
		private void updateControlPanelBackgroundPositionAndSize() {
			var width = (int)viewPort.width;
			ControlPanelBackground.width = width;
			ControlPanelBackground.transform.localPosition = new Vector3(0, 0, ControlPanelBackgroundBottom.transform.localPosition.z);
			ControlPanelBackgroundBottom.width = width;
			ControlPanelBackgroundBottom.transform.localPosition = new Vector3(0, -(ControlPanelBackground.height/2), ControlPanelBackgroundBottom.transform.localPosition.z);
		}

		private void setupControlPanelButtons() {
			setupScreenshopNavButton();
			setupToggleSpeakerButton();
			setupToggleTextHighlightingButton();
			setupToggleSoundButton();
			setupHintsButton();
			setupAudioRecorderButton();
			setupGamesButton();
			setupChangeLanguageButton();
			setupReaderHomeButton();
		}

		/// <summary>
		/// Inactive buttons are skipped without using up a slot, so hidden features leave no gaps.
		/// Home is pinned to the right edge and does not advance the index. Example with
		/// margin-to-viewport 10, button width 80, spacing 20 and width 1024: the first button sits
		/// at 10 + 40 + 0 − 512 = −462, the second at −362.
		/// </summary>
		private void updateControlPanelButtonPositions() {
			var index = 0;
			foreach (var button in controlPanelButtons) {
				if (button.gameObject.activeInHierarchy == false) {
					continue;
				}

				float x = 0.0F;

				if (button.Equals (ButtonReaderHome)) {
					x = viewPort.width/2 - (TBConst.buttonMarginToViewPort.x + TBConst.buttonSize.x / 2);
				} else {
					x = TBConst.buttonMarginToViewPort.x + TBConst.buttonSize.x/2 + index * (TBConst.buttonMargin.x + TBConst.buttonSize.x) - viewPort.width/2;
					index++;
				}

				button.gameObject.transform.localPosition = new Vector3(x, 0, 0);
			}
		}

		/// <summary>
		/// Top-left corner of the viewport; the −1 and +1 push the sprite one unit past the left
		/// and top edges.
		/// </summary>
		private void updateOpenControlPanelButtonPosition() {
			var sprite = ButtonOpenControlPanel.gameObject.GetComponentInChildren<UISprite>();
			if (sprite != null) {
				var x = -(viewPort.width/2) + sprite.width/2 - 1;
				var y = viewPort.height/2 - sprite.height/2 + 1;
				ButtonOpenControlPanel.gameObject.transform.localPosition = new Vector3(x, y, 0);
			}
		}

		/// <summary>
		/// Bottom-right corner, flush with the right edge and raised by the vertical margin.
		/// </summary>
		private void updateNextPageButtonPosition() {
			var sprite = ButtonNextPage.gameObject.GetComponentInChildren<UISprite>();
			if (sprite != null) {
				var x = viewPort.width/2 - (sprite.width/2);
				var y = -(viewPort.height/2) + (sprite.height/2) + TBConst.buttonMarginToViewPort.y;
				ButtonNextPage.gameObject.transform.localPosition = new Vector3(x, y, 0);
			}
		}

		private void updatePreviousPageButtonPosition() {
			var sprite = ButtonPrevPage.gameObject.GetComponentInChildren<UISprite>();
			if (sprite != null) {
				var x = -(viewPort.width/2) + (sprite.width/2);
				var y = -(viewPort.height/2) + (sprite.height/2) + TBConst.buttonMarginToViewPort.y;
				ButtonPrevPage.gameObject.transform.localPosition = new Vector3(x, y, 0);
			}
		}

		private void setupToggleSpeakerButton() {
			controlPanelButtons.Add(ButtonToggleSpeaker);
			updateToggleSpeakerButtonSelectedState();
			registerToggleSpeakerButtonEventListener();
		}

		private void registerToggleSpeakerButtonEventListener() {
			// Starts or pauses the speaker through ReaderAPI depending on the reader's current
			// state, and mirrors the result in the button's selected state.
			UIEventListener.Get(ButtonToggleSpeaker.gameObject).onClick += delegate(GameObject go) {
				var button = ButtonToggleSpeaker.GetComponent<UIButton>();

				if (Reader.Instance) {
					if (!Reader.Instance.IsSpeakerActive) {
						ReaderAPI.Instance.BookFeatures.StartSpeaker (true);
						button.IsSelected = true;
					} else {
						ReaderAPI.Instance.BookFeatures.PauseSpeaker ();
						button.IsSelected = false;
					}
				} else {
					button.IsSelected = false;
				}
			};
		}

		private void setupToggleTextHighlightingButton() {
			controlPanelButtons.Add(ButtonToggleTextHighlighting);
			updateToggleTextHighlightingButtonSelectedState();
			registerToggleTextHighlightingButtonEventListener();
		}

		private void registerToggleTextHighlightingButtonEventListener() {
			UIEventListener.Get(ButtonToggleTextHighlighting.gameObject).onClick += ButtonToggleTextHighlighting_OnClick;
		}

		/// <summary>
		/// Unlike speaker and sound, this writes the reader's property directly instead of going
		/// through ReaderAPI.
		/// </summary>
		private void ButtonToggleTextHighlighting_OnClick(GameObject go) {
			var button = ButtonToggleTextHighlighting.GetComponent<UIButton>();

			if (Reader.Instance) {
				if (!Reader.Instance.IsTextHighlightingActive) {
					Reader.Instance.IsTextHighlightingActive = true;
					button.IsSelected = true;
				} else {
					Reader.Instance.IsTextHighlightingActive = false;
					button.IsSelected = false;
				}
			} else {
				button.IsSelected = false;
			}
		}

		private void setupToggleSoundButton() {
			controlPanelButtons.Add(ButtonToggleSound);
			updateToggleSoundButtonSelectedState();
			registerToggleSoundButtonEventListener();
		}
	
		private void registerToggleSoundButtonEventListener() {
			UIEventListener.Get(ButtonToggleSound.gameObject).onClick += delegate(GameObject go) {
				var button = ButtonToggleSound.GetComponent<UIButton>();

				if (Reader.Instance) {
					if (!Reader.Instance.AreBackgroundSoundsActive) {
						ReaderAPI.Instance.BookFeatures.EnableBackgroundSounds();
						button.IsSelected = true;
					} else {
						ReaderAPI.Instance.BookFeatures.DisableBackgroundSounds();
						button.IsSelected = false;
					}
				} else {
					button.IsSelected = false;
				}
			};
		}

		/// <summary>
		/// No selected state is synced here; the button only opens the recorder.
		/// </summary>
		private void setupAudioRecorderButton() {
			controlPanelButtons.Add(ButtonAudioRecorder);
			registerAudioRecorderButtonEventListener();
		}

		private void registerAudioRecorderButtonEventListener() {
			UIEventListener.Get(ButtonAudioRecorder.gameObject).onClick += delegate(GameObject go) {
				Reader.Instance.OpenAudioRecorder();
			};
		}

		/// <summary>
		/// Zero games hides the button and keeps it out of the layout list. One game shows that
		/// game's own icon and keeps the pressed state. Several games use the generic games icon
		/// and open a sub-panel. A null list registers nothing and leaves the button as
		/// updateButtonsNotEnabledOrNotSupportedByBook set it.
		/// </summary>
		private void setupGamesButton() {
			var gameInfos = ReaderAPI.Instance.Games.AvailableGames;
			if (gameInfos != null) {
				if (gameInfos.Count == 0) {
					ButtonGames.gameObject.SetActive(false);
				} else if (gameInfos.Count == 1) {
					ButtonGames.KeepPressedState = true;
					setButtonSprites(ButtonGames, getIconNameForGameType(gameInfos[0].GameType));
					controlPanelButtons.Add(ButtonGames);
					registerGamesButtonEventListener();
				} else {
					setButtonSprites(ButtonGames, GAMES_ICON);
					controlPanelButtons.Add(ButtonGames);
					registerGamesButtonEventListener();
				}
			}
		}

		private void registerGamesButtonEventListener() {
			// Reads the game list again at click time. One game starts directly and closes the
			// panel, several toggle the sub-panel, an empty list only logs, and a null list just
			// closes the panel.
			UIEventListener.Get(ButtonGames.gameObject).onClick += delegate(GameObject go) {
				var gameInfos = Reader.Instance.GetAvailableGames();
				if (gameInfos != null) {
					if (gameInfos.Count == 1) {
						ReaderAPI.Instance.Games.StartGame(gameInfos[0]);
						CloseControlPanelAnimated();
					} else if (gameInfos.Count > 1) {
						toggleGamesSubControlPanel(gameInfos);
					} else {
						TBLog.LogWarning("Cannot start Game. No games defined!");
					}
				} else {
					CloseControlPanelAnimated();
				}
			};
		}

		private void setupScreenshopNavButton() {
			controlPanelButtons.Add(ButtonScreenshotNav);
			registerScreenshotNavButtonEventListener();
		}

		private void registerScreenshotNavButtonEventListener() {
			UIEventListener.Get(ButtonScreenshotNav.gameObject).onClick += delegate(GameObject go) {
				toggleNavigationPanel();
			};
		}

		private void setupHintsButton() {
			controlPanelButtons.Add(ButtonToggleHints);
			updateToggleHintsButtonSelectedState();
			registerHintsButtonEventListener();
		}

		private void registerHintsButtonEventListener() {
			UIEventListener.Get(ButtonToggleHints.gameObject).onClick += delegate(GameObject go) {
				var button = ButtonToggleHints.GetComponent<UIButton>();

				if (Reader.Instance) {
					if (Reader.Instance.AreHintsActive) {
						ReaderAPI.Instance.BookFeatures.DisableHints();
						button.IsSelected = false;
					} else {
						ReaderAPI.Instance.BookFeatures.EnableHints();
						button.IsSelected = true;
					}
				} else {
					button.IsSelected = true;
				}
			};
		}

		private void setupChangeLanguageButton() {
			controlPanelButtons.Add(ButtonChangeLanguage);
			registerChangeLanguageButtonEventListener();
		}

		private void registerChangeLanguageButtonEventListener() {
			UIEventListener.Get(ButtonChangeLanguage.gameObject).onClick += delegate(GameObject go) {
				toggleLanguageSubControlPanel();
			};
		}

		private void setupReaderHomeButton() {
			controlPanelButtons.Add(ButtonReaderHome);
			registerReaderHomeButtonEventListener();
		}

		private void registerReaderHomeButtonEventListener() {
			// Reader.Instance is read when the listener is registered, so it must exist when Start
			// runs.
			UIEventListener.Get(ButtonReaderHome.gameObject).onClick += Reader.Instance.onClick_ControlPanelButtonReaderHomeButton;
		}

		/// <summary>
		/// Reuses any TweenAlpha on the button, which the dimming tween shares. The Linear curve
		/// starts at time 0.667 and is clamped to 0 before it, so over 0.5 s the button stays at
		/// fromAlpha for about 0.33 s and then fades to toAlpha in the last third.
		/// </summary>
		private TweenAlpha createControlPanelButtonTweenAlpha(GameObject button, float fromAlpha, float toAlpha) {
			var tween = button.GetComponent<TweenAlpha>();
			if (tween == null) {
				tween = button.AddComponent<TweenAlpha>();
			}

			tween.from = fromAlpha;
			tween.to = toAlpha;
			tween.duration = 0.5f;
			tween.animationCurve = AnimationCurve.Linear(0.667f, 0.0f, 1f, 1f);
			return tween;
		}

		private void setupNextPageButton() {
			if (ButtonNextPage != null) {
				UIEventListener.Get(ButtonNextPage.gameObject).onClick += OnNextPageButtonClicked;
			}
		}

		private void setupPreviousPageButton() {
			if (ButtonPrevPage != null) {
				UIEventListener.Get(ButtonPrevPage.gameObject).onClick += OnPrevPageButtonClicked;
			}
		}

		/// <summary>
		/// The button stays selected with its collider off until the reader reports a page
		/// transition, which blocks repeat taps. If DisplayNextPage returns false no transition
		/// will come, so the button is released at once.
		/// </summary>
		private void OnNextPageButtonClicked(GameObject buttonGO) {
			if (Reader.Instance) {
				var button = ButtonNextPage;
				button.IsSelected = true;
				button.collider.enabled = false;
				Reader.Instance.PageTransitionDidStart += DeselectNextPageButton;
				if (!Reader.Instance.DisplayNextPage(true)) {
					DeselectNextPageButton();
				}
			}
		}

		private void OnPrevPageButtonClicked(GameObject buttonGO) {
			if (Reader.Instance) {
				var button = ButtonPrevPage;
				button.IsSelected = true;
				button.collider.enabled = false;
				Reader.Instance.PageTransitionDidStart += DeselectPrevPageButton;
				if (!Reader.Instance.DisplayPreviousPage(true)) {
					DeselectPrevPageButton();
				}
			}
		}

		/// <summary>
		/// Unsubscribes itself first so it runs only once per click.
		/// </summary>
		private void DeselectPrevPageButton() {
			Reader.Instance.PageTransitionDidStart -= DeselectPrevPageButton;
			ButtonPrevPage.collider.enabled = true;
			ButtonPrevPage.IsSelected = false;
		}

		private void DeselectNextPageButton() {
			Reader.Instance.PageTransitionDidStart -= DeselectNextPageButton;
			ButtonNextPage.collider.enabled = true;
			ButtonNextPage.IsSelected = false;
		}

		private void setupOpenControlPanelButton() {
			if (ButtonOpenControlPanel != null) {
				registerOpenControlPanelButtonEventListener();
			}
		}

		private void registerOpenControlPanelButtonEventListener() {
			UIEventListener.Get(ButtonOpenControlPanel.gameObject).onClick += delegate(GameObject go) {
				OpenControlPanelAnimated();
			};
		}

		/// <summary>
		/// Settings are applied only when the component is created; Play(true) fades the open
		/// button in and Play(false) fades it out.
		/// </summary>
		private TweenAlpha getOrCreateOpenControlPanelButtonTweenAlpha() {
			var tween = ButtonOpenControlPanel.GetComponent<TweenAlpha>();
			if ( tween == null ) {
				tween = ButtonOpenControlPanel.gameObject.AddComponent<TweenAlpha>();
				tween.from = 0f;
				tween.to = 1f;
				tween.duration = 0.5f;
			}
			return tween;
		}

		/// <summary>
		/// Runs from the button's current position to toPosition over textbladeDuration, with a
		/// step curve so the position changes at mid-duration rather than gliding.
		/// </summary>
		private TweenPosition getOrCreateAudioRecorderPlayTweenPosition(Vector3 toPosition) {
			var tween = ButtonAudioRecorderPlay.GetComponent<TweenPosition>();
			if ( tween == null ) {
				tween = ButtonAudioRecorderPlay.gameObject.AddComponent<TweenPosition>();
			}

			tween.from = ButtonAudioRecorderPlay.gameObject.transform.localPosition;
			tween.to = toPosition;
			tween.duration = textbladeDuration;
			tween.animationCurve = getAnimationCurveToChangePositionOnHalfDuration();
			return tween;
		}

		private void DisableButtonTweens(GameObject go) {
			var tweens = go.GetComponents<UITweener>();
			foreach (var tween in tweens) {
				tween.enabled = false;
			}
		}

		/// <summary>
		/// Holds 0 until 0.49 and 1 from 0.51 with flat tangents, so the move happens almost
		/// instantly halfway through the tween.
		/// </summary>
		private AnimationCurve getAnimationCurveToChangePositionOnHalfDuration() {
			var result = new AnimationCurve();
			
			var keyFrame1 = new Keyframe(0, 0);
			keyFrame1.inTangent = 0;
			keyFrame1.outTangent = 0;
			result.AddKey(keyFrame1);

			var keyFrame2 = new Keyframe(0.49f, 0);
			keyFrame2.inTangent = 0;
			keyFrame2.outTangent = 0;
			result.AddKey(keyFrame2);

			var keyFrame3 = new Keyframe(0.51f, 1f);
			keyFrame3.inTangent = 0;
			keyFrame3.outTangent = 0;
			result.AddKey(keyFrame3);

			var keyFrame4 = new Keyframe(1f, 1f);
			keyFrame4.inTangent = 0;
			keyFrame4.outTangent = 0;
			result.AddKey(keyFrame4);

			return result;
		}

		/// <summary>
		/// The curve maps time to alpha 1, then 0 at the half, then 1 again; paired with the
		/// position step, the button fades out, jumps while invisible and fades back in.
		/// </summary>
		private TweenAlpha getOrCreateAudioRecorderPlayTweenAlpha() {
			var tween = NGUITools.AddMissingComponent<TweenAlpha>(ButtonAudioRecorderPlay.gameObject);
			tween.from = 0f;
			tween.to = 1f;
			tween.duration = textbladeDuration;
			tween.animationCurve = getAnimationCurveToHideOnHalfDuration();
			return tween;
		}

		private AnimationCurve getAnimationCurveToHideOnHalfDuration() {
			var result = new AnimationCurve();
			
			var keyFrame1 = new Keyframe(0, 1);
			result.AddKey(keyFrame1);

			var keyFrame2 = new Keyframe(0.5f, 0);
			result.AddKey(keyFrame2);

			var keyFrame3 = new Keyframe(1f, 1f);
			result.AddKey(keyFrame3);

			return result;
		}

		/// <summary>
		/// Start runs only when the panel is first switched on, after the first page may have shown
		/// the play button, so it follows the current page's recording here too.
		/// </summary>
		private void setupAudioRecorderPlayButton() {
			// Visibility follows whether the current scene has a recording.
			ButtonAudioRecorderPlay.gameObject.SetActive(ReaderAPI.Instance.AudioRecorder.HasRecordedAudioForCurrentScene);
			registerAudioRecorderPlayButtonEventListener();
		}

		private void registerAudioRecorderPlayButtonEventListener() {
			UIEventListener.Get(ButtonAudioRecorderPlay.gameObject).onClick += delegate(GameObject go) {
				if (Reader.Instance) {
					Reader.Instance.OnAudioRecorderPlayButtonPressed();
				}
			};
		}

		private void setupInactiveArea() {
			registerInactiveAreaEventListener();
		}

		private void registerInactiveAreaEventListener() {
			if (InactiveArea != null) {
				UIEventListener.Get(InactiveArea.gameObject).onClick += delegate(GameObject go) {
					CloseControlPanelAnimated();
				};	
			}
		}

		/// <summary>
		/// A non-null navigationPanel means it is showing, so a second click on the button closes
		/// it.
		/// </summary>
		private void toggleNavigationPanel() {
			if (navigationPanel == null) {
				openNavigationPanel();
			} else {
				closeNavigationPanel();
			}
		}

		/// <summary>
		/// Sets the animation flag before building the panel; it is cleared by
		/// onNavigationPanelOpenAnimationFinished. The close callback is registered here, though
		/// CloseControlPanelAnimated may register closeControlPanel as well.
		/// </summary>
		private void openNavigationPanel() {
			if (Reader.Instance) {
				isSubControlPanelAnimationRunning = true;
				var panel = createNavigationPanel();
				panel.OnOpenAnimationFinished(onNavigationPanelOpenAnimationFinished);
				panel.OnCloseAnimationFinised(onNavigationPanelCloseAnimationFinished);
				panel.OnNavigationItemSelected(onNavigationItemSelected);
				prepareControlPanelForShowingSubControlPanelFromButton(ButtonScreenshotNav);
				panel.OpenAnimated(viewPort);
			}
		}

		/// <summary>
		/// Loads the prefab, adds it as a child of this object and seeds it with the screenshot
		/// folder, page counts, current page and language from the reader.
		/// </summary>
		private NavigationPanel createNavigationPanel() {
			GameObject prefab = Resources.Load("Prefabs/NavigationPanel/TBNavigationPanel") as GameObject;
			navigationPanel = NGUITools.AddChild(this.gameObject, prefab).GetComponent<NavigationPanel>();
			navigationPanel.SetScreenshotPath(Reader.Instance.PicturebookReader.GetScreenshotsDirectory());
			navigationPanel.SetNumberOfPages (Reader.Instance.NumberOfPages, Reader.Instance.HasImprint);
			navigationPanel.SetNumberOfCurrentPage (Reader.Instance.NumberOfCurrentPage);
			navigationPanel.SetLanguage(Reader.Instance.CurrentlyActiveLanguage);
			return navigationPanel;
		}

		/// <summary>
		/// The field is cleared right away, so a later toggle opens a new panel even while this one
		/// is still animating closed. Dimmed buttons are faded back to full alpha; colliders come
		/// back in the close-finished callback.
		/// </summary>
		private void closeNavigationPanel() {
			var panel = navigationPanel;

			if (panel != null && panel.gameObject != null) {
				isSubControlPanelAnimationRunning = true;
				enableAllControlPanelButtons(false);
				fadeAllControllPanelButtonsWithoutButton(true, ButtonScreenshotNav);
				panel.CloseAnimated();
				navigationPanel = null;
			}
		}

		/// <summary>
		/// Only the source button regains its collider, so the panel can be toggled closed while
		/// the other buttons stay disabled.
		/// </summary>
		private void onNavigationPanelOpenAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableControlPanelButton(ButtonScreenshotNav, true);
		}
		
		private void onNavigationPanelCloseAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableAllControlPanelButtons(true);
			ControlPanelBackgroundBottom.gameObject.SetActive(true);
		}

		private void onNavigationItemSelected(int position) {
			Reader.Instance.DisplayPage (position, true);
		}

		private void toggleLanguageSubControlPanel() {
			if (languageSubControlPanel == null) {
				openLanguageSubControlPanel();
			} else {
				closeLanguageSubControlPanel();
			}
		}

		/// <summary>
		/// Same sequence as the navigation panel: set the flag, create the sub-panel under the
		/// language button, register callbacks, add one button per book language, dim the rest and
		/// animate in.
		/// </summary>
		private void openLanguageSubControlPanel() {
			isSubControlPanelAnimationRunning = true;
			languageSubControlPanel = createSubControlPanelForButton(ButtonChangeLanguage);
			languageSubControlPanel.OnOpenAnimationFinised(onLanguageSubControlPanelOpenAnimationFinished);
			languageSubControlPanel.OnCloseAnimationFinised(onLanguageSubControlPanelCloseAnimationFinished);
			addLanguageButtons();
			prepareControlPanelForShowingSubControlPanelFromButton(ButtonChangeLanguage);
			languageSubControlPanel.ShowAnimated();
		}

		/// <summary>
		/// All tint colours are white so the button colours do not tint the icons. The active
		/// language starts selected and with its UIButton component disabled, so it cannot be
		/// chosen again.
		/// </summary>
		private void addLanguageButtons() {
			if (Reader.Instance) {
				var langCodes = Reader.Instance.LanguagesAvailableInBook;
				foreach (var langCode in langCodes) {
					var icon = getSpriteNameForLanguageCode(langCode);
					var iconSelected = getSelectedSpriteNameForLanguageCode(langCode);
					var button = languageSubControlPanel.AddButton(icon, iconSelected, langCode, onLanguageButtonClickedWithCode);
					button.KeepPressedState = true;
					button.defaultColor = Color.white;
					button.hover = Color.white;
					button.selected = Color.white;
					button.disabledColor = Color.white;
					button.tweenTarget.GetComponent<UIWidget>().color = Color.white;

					if (Reader.Instance.CurrentlyActiveLanguage == langCode) {
						button.IsSelected = true;
						button.enabled = false;
					} else {
						button.IsSelected = false;
						button.enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Codes are matched exactly as written; any other code, including lower case, gets the
		/// unsupported-language icon.
		/// </summary>
		private string getSpriteNameForLanguageCode(string languageCode) {
			switch (languageCode) {
			case "CN":
				return CHINESE_LANGUAGE_ICON;
			case "DA":
				return  DANISH_LANGUAGE_ICON;
			case "NL":
				return  DUTCH_LANGUAGE_ICON;
			case "EN":
				return  ENGLISH_LANGUAGE_ICON;
			case "FI":
				return  FINNISH_LANGUAGE_ICON;
			case "FR":
				return  FRENCH_LANGUAGE_ICON;
			case "DE":
				return  GERMAN_LANGUAGE_ICON;
			case "NO":
				return  NORWEGIAN_LANGUAGE_ICON;
			case "ES":
				return  SPANISH_LANGUAGE_ICON;
			case "SV":
				return  SWEDISH_LANGUAGE_ICON;
			case "IT":
				return ITALIAN_LANGUAGE_ICON;
			case "MT":
				return MALTESE_LANGUAGE_ICON;
			default:
				return UNSUPPORTED_LANGUAGE_ICON;
			}
		}

		/// <summary>
		/// Example: "DE" gives "Reader_UI_German_selected"; an unknown code gives the unsupported
		/// icon name plus "_selected".
		/// </summary>
		private string getSelectedSpriteNameForLanguageCode(string languageCode) {
			return getSpriteNameForLanguageCode(languageCode) + "_selected";
		}

		private void closeLanguageSubControlPanel() {
			isSubControlPanelAnimationRunning = true;
			enableAllControlPanelButtons(false);
			fadeAllControllPanelButtonsWithoutButton(true, ButtonChangeLanguage);
			languageSubControlPanel.CloseAnimated();
			languageSubControlPanel = null;
		}

		private void onLanguageSubControlPanelOpenAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableControlPanelButton(ButtonChangeLanguage, true);
		}
		
		private void onLanguageSubControlPanelCloseAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableAllControlPanelButtons(true);
			ControlPanelBackgroundBottom.gameObject.SetActive(true);
		}

		/// <summary>
		/// Non-string payloads are ignored. All buttons are deselected before marking the clicked
		/// one, and the reader then switches language and reloads the page.
		/// </summary>
		private void onLanguageButtonClickedWithCode(UIButton button, System.Object codeObject) {
			if (codeObject is string) {
				languageSubControlPanel.SetAllButtonsSelected(false);
				button.IsSelected = true;
				Reader.Instance.PicturebookReader.ChangeLanguageAndReloadPage((string) codeObject);
			}
		}

		private void toggleGamesSubControlPanel(List<GameInfo> gameInfos) {
			if (gamesSubControlPanel == null) {
				openGamesSubControlPanel(gameInfos);
			} else {
				closeGamesSubControlPanel();
			}
		}

		private void openGamesSubControlPanel(List<GameInfo> gameInfos) {
			isSubControlPanelAnimationRunning = true;
			gamesSubControlPanel = createSubControlPanelForButton(ButtonGames);
			gamesSubControlPanel.OnOpenAnimationFinised(onGamesSubControlPanelOpenAnimationFinished);
			gamesSubControlPanel.OnCloseAnimationFinised(onGamesSubControlPanelCloseAnimationFinished);
			foreach (var gameInfo in gameInfos) {
				AddButtonIcon(gameInfo);
			}
			prepareControlPanelForShowingSubControlPanelFromButton(ButtonGames);
			gamesSubControlPanel.ShowAnimated();
		}


		/// <summary>
		/// Normal and pressed icons are the same sprite; the button keeps its pressed state after a
		/// click.
		/// </summary>
		private void AddButtonIcon(GameInfo gameInfo) {
			var icon = getIconNameForGameType(gameInfo.GameType);
			var button = gamesSubControlPanel.AddButton(icon, icon, gameInfo, GamesButtonClickedWithCode);
			button.KeepPressedState = true;
		}

		private string getIconNameForGameType(GAME_TYPE gameType) {
			switch (gameType) {
			case GAME_TYPE.MEMORY:
				return MEMORY_ICON;
			case GAME_TYPE.PUZZLE:
				return PUZZLE_ICON;
			case GAME_TYPE.DOODLE:
				return PAINT_ICON;
			default:
				return GAMES_ICON;
			}
		}

		private void closeGamesSubControlPanel() {
			isSubControlPanelAnimationRunning = true;
			enableAllControlPanelButtons(false);
			fadeAllControllPanelButtonsWithoutButton(true, ButtonGames);
			gamesSubControlPanel.CloseAnimated();
			gamesSubControlPanel = null;
		}

		/// <summary>
		/// The panel is closed before the game is started, and the game starts only if a reader
		/// exists.
		/// </summary>
		private void GamesButtonClickedWithCode(UIButton button, System.Object gameInfoObject) {
			if (gameInfoObject is GameInfo) {
				var gameInfo = (GameInfo) gameInfoObject;
				CloseControlPanelAnimated();

				if (Reader.Instance) {
					ReaderAPI.Instance.Games.StartGame(gameInfo);
				}
			}
		}

		private void onGamesSubControlPanelOpenAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableControlPanelButton(ButtonGames, true);
		}

		private void onGamesSubControlPanelCloseAnimationFinished() {
			isSubControlPanelAnimationRunning = false;
			enableAllControlPanelButtons(true);
			ControlPanelBackgroundBottom.gameObject.SetActive(true);
		}

		/// <summary>
		/// The sub-panel's arrow points at the source button's x, rounded to whole units.
		/// </summary>
		private SubControlPanel createSubControlPanelForButton(UIButton button) {
			GameObject prefab = Resources.Load("Prefabs/TBReaderSubControlPanel") as GameObject;
			var go = NGUITools.AddChild(this.gameObject, prefab);
			var panel = go.GetComponent<SubControlPanel>();

			panel.InitWithArrowPositionAndViewPort(Mathf.RoundToInt(button.transform.localPosition.x), viewPort);
			return panel;
		}
		
		/// <summary>
		/// Dims every other active button, disables all colliders and hides the bottom strip so the
		/// sub-panel appears attached to the panel.
		/// </summary>
		private void prepareControlPanelForShowingSubControlPanelFromButton(UIButton button) {
			fadeAllControllPanelButtonsWithoutButton(false, button);
			enableAllControlPanelButtons(false);
			ControlPanelBackgroundBottom.gameObject.SetActive(false);
		}

		/// <summary>
		/// Play(false) runs from 1 down to 0.25 to dim, Play(true) from 0.25 up to 1 to restore;
		/// the excluded button is left untouched.
		/// </summary>
		private void fadeAllControllPanelButtonsWithoutButton(bool enable, UIButton excludedButton) {
			foreach (var button in controlPanelButtons) {
				if (button.gameObject.activeInHierarchy == false) {
					continue;
				}

				if (button.Equals (excludedButton) == false) {
					var tween = createControlPanelButtonTweenAlphaForDisabling(button.gameObject);
					tween.Play(enable);
				}
			}
		}

		/// <summary>
		/// Overwrites the from/to of the TweenAlpha shared with the show/hide tween, which rebuilds
		/// it with its own values each time it is used.
		/// </summary>
		private TweenAlpha createControlPanelButtonTweenAlphaForDisabling(GameObject button) {
			var tween = button.GetComponent<TweenAlpha>();
			if (tween == null) {
				tween = button.AddComponent<TweenAlpha>();
			}
			tween.from = 0.25f;
			tween.to = 1f;
			tween.duration = 0.5f;
			tween.animationCurve = AnimationCurve.Linear(0f, 0.0f, 1f, 1f);
			
			return tween;
		}

		private void enableAllControlPanelButtons(bool enable) {
			enableAllControlPanelButtonsWithoutButton(enable, null);
		}

		/// <summary>
		/// With a null second argument, as every call in this class passes it, every active listed
		/// button gets the collider state.
		/// </summary>
		private void enableAllControlPanelButtonsWithoutButton(bool enable, UIButton excludedButton ) {
			foreach (var button in controlPanelButtons) {
				if (button.gameObject.activeInHierarchy == false) {
					continue;
				}

				if (excludedButton == null || excludedButton.Equals(button)) {
					enableControlPanelButton(button, enable);
				}
			}
		}

		/// <summary>
		/// Enabling is done through the collider only, so the button's look stays unchanged.
		/// </summary>
		private void enableControlPanelButton(UIButton button, bool enable) {
			button.collider.enabled = enable;
		}

		/// <summary>
		/// The finished handler is added as one-shot, so it runs for this close only and repeated
		/// closes do not stack callbacks.
		/// </summary>
		private void closeControlPanel() {
			isSubControlPanelAnimationRunning = false;
			enableAllControlPanelButtons(false);
			ControlPanelBackgroundBottom.gameObject.SetActive(true);
			var tween = getControlPanelTweenPosition();
			EventDelegate.Add(tween.onFinished, controlPanelClosedAnimated, true);
			tween.Play(false);
			showOpenControlPanelButton();
			hideControlPanelButtonsAnimated();
		}

		/// <summary>
		/// Pressed states are released only after the slide-up, so selected-looking buttons do not
		/// flicker during the animation.
		/// </summary>
		private void controlPanelClosedAnimated() {
			releaseButtonPressedStates();
			ButtonOpenControlPanel.isEnabled = true;

			if (OnCloseAnimationFinished != null) {
				OnCloseAnimationFinished (OnCloseAnimationFinishedObject);
				OnCloseAnimationFinished = null;
				OnCloseAnimationFinishedObject = null;
			}
		}

		private void updateToggleSpeakerButtonSelectedState() {
			var button = ButtonToggleSpeaker.GetComponent<UIButton>();
			
			if (Reader.Instance && Reader.Instance.IsSpeakerActive) {
				button.IsSelected = true;
			} else {
				button.IsSelected = false;
			}
		}

		private void updateToggleTextHighlightingButtonSelectedState() {
			var button = ButtonToggleTextHighlighting.GetComponent<UIButton>();
			
			if (Reader.Instance && Reader.Instance.IsTextHighlightingActive) {
				button.IsSelected = true;
			} else {
				button.IsSelected = false;
			}
		}

		private void updateToggleSoundButtonSelectedState() {
			var button = ButtonToggleSound.GetComponent<UIButton>();
			
			if (Reader.Instance && Reader.Instance.AreBackgroundSoundsActive) {
				button.IsSelected = true;
			} else {
				button.IsSelected = false;
			}
		}

		private void updateToggleHintsButtonSelectedState() {
			var button = ButtonToggleHints.GetComponent<UIButton>();

			if (Reader.Instance && Reader.Instance.AreHintsActive) {
				button.IsSelected = true;
			} else {
				button.IsSelected = false;
			}
		}

		private void showControlPanelButtonsAnimated() {
			toggleControlPanelButtonsAnimated(true);
		}

		private void hideControlPanelButtonsAnimated() {
			toggleControlPanelButtonsAnimated(false);
		}

		private void releaseButtonPressedStates() {
			foreach (var pressedButton in controlPanelButtons) {
				pressedButton.ReleasePressedState();
			}
		}

		/// <summary>
		/// Play(true) fades in and Play(false) fades out along the same tween. In home-only mode
		/// non-home buttons go only to 0.25 alpha. Collider state follows the home-only mode, not
		/// the direction.
		/// </summary>
		private void toggleControlPanelButtonsAnimated(bool forward) {
			foreach (var button in controlPanelButtons) {
				if (button.gameObject.activeInHierarchy == false) {
					continue;
				}
				TweenAlpha tween;
				
				if (shouldEnableHomeButtonOnly == false || button.Equals (ButtonReaderHome)) {
					tween = createControlPanelButtonTweenAlpha(button.gameObject, 0f, 1f);
					enableControlPanelButton(button, true);
				} else {
					tween = createControlPanelButtonTweenAlpha(button.gameObject, 0f, 0.25f);
					enableControlPanelButton(button, false);
				}

				tween.Play(forward);
			}
		}

		private void showOpenControlPanelButton() {
			var tween = getOrCreateOpenControlPanelButtonTweenAlpha();
			tween.Play(true);
		}

		private void hideOpenControlPanelButton() {
			var tween = getOrCreateOpenControlPanelButtonTweenAlpha();
			tween.Play(false);
		}
		
		private void moveAudioRecorderPlayButtonToDefaultPosition() {
			var toPosition = audioRecorderPlayButtonPosition;
			startAudioRecorderPlayButtonPositionAndAlphaTweens(toPosition);
		}

		private void moveAudioRecorderPlayButtonToTextbladePosition() {
			var toPosition = audioRecorderPlayButtonTextbladePosition;
			startAudioRecorderPlayButtonPositionAndAlphaTweens(toPosition);
		}

		/// <summary>
		/// Animates only when both the play button and the previous-page button are active.
		/// ResetToBeginning makes each call restart from the start instead of resuming a finished
		/// tween.
		/// </summary>
		private void startAudioRecorderPlayButtonPositionAndAlphaTweens(Vector3 textbladePosition) {
			if (ButtonAudioRecorderPlay.gameObject.activeSelf && NGUITools.GetActive(ButtonPrevPage.gameObject)) {
				var tweenPosition = getOrCreateAudioRecorderPlayTweenPosition(textbladePosition);
				tweenPosition.ResetToBeginning();
				tweenPosition.Play(true);

				var tweenAlpha = getOrCreateAudioRecorderPlayTweenAlpha();
				tweenAlpha.ResetToBeginning();
				tweenAlpha.Play(true);
			}
		}

		private void enableButtonStyled(UIButton button, bool enabled) {
			enableButton(button, enabled);
			updateButtonEnabledStyle(button, enabled);
		}

		/// <summary>
		/// Buttons without a BoxCollider are left unchanged.
		/// </summary>
		private void enableButton(UIButton button, bool enabled) {
			var boxCollider = button.GetComponent<BoxCollider>();
			if (boxCollider != null) {
				if (enabled) {
					boxCollider.enabled = true;
				} else {
					boxCollider.enabled = false;
				}
			}
		}

		private void updateButtonEnabledStyle(UIButton button, bool enabled) {
			var sprite = button.GetComponentInChildren<UISprite>();
			if (sprite != null) {
				if (enabled) {
					sprite.alpha = 1.0f;
				} else {
					sprite.alpha = 0.25f;
				}
			}
		}

		/// <summary>
		/// The pressed sprite is also the play icon; the selected sprite shows stop while a
		/// recording plays.
		/// </summary>
		private void setAudioRecorderPlayButtonSpritesToDefaultSprites() {
			setButtonSprites(ButtonAudioRecorderPlay, PLAY_ICON);
			ButtonAudioRecorderPlay.selectedSprite = STOP_ICON;
		}

		private void setPageNavButtonSpritesToToDefaultSprites() {
			setButtonColors(ButtonNextPage, ARROW_ICON_COLOR, ARROW_ICON_PRESSED_COLOR);
			setButtonColors(ButtonPrevPage, ARROW_ICON_COLOR, ARROW_ICON_PRESSED_COLOR);
		}

		private void setAudioRecorderPlayButtonSpritesToTextbladeSprites() {
			setButtonSprites(ButtonAudioRecorderPlay, PLAY_TEXT_BLADE_ICON);
			ButtonAudioRecorderPlay.selectedSprite = STOP_TEXT_BLADE_ICON;
		}

		private void setPageNavButtonSpritesToTextbladeSprites() {
			setButtonColors(ButtonNextPage, ARROW_ICON_TEXTBLADE_COLOR, ARROW_ICON_TEXTBLADE_PRESSED_COLOR);
			setButtonColors(ButtonPrevPage, ARROW_ICON_TEXTBLADE_COLOR, ARROW_ICON_TEXTBLADE_PRESSED_COLOR);
		}

		private void setButtonSprites(UIButton button, string spriteName) {
			setButtonSprites(button, spriteName, spriteName);
		}

		/// <summary>
		/// Hover and disabled share the normal colour; pressed and selected share the pressed
		/// colour. The button ends deselected after this call.
		/// </summary>
		private void setButtonColors(UIButton button, Color color, Color pressedColor) {
			button.defaultColor = color;
			button.hover = color;
			button.pressed = pressedColor;
			button.selected = pressedColor;
			button.disabledColor = color;

			// Force button update
			button.IsSelected = true;
			button.IsSelected = false;
		}

		/// <summary>
		/// Hover and disabled reuse the normal sprite, and selected reuses the pressed sprite.
		/// </summary>
		private void setButtonSprites(UIButton button, string spriteName, string pressedSpriteName) {
			button.normalSprite = spriteName;
			button.hoverSprite = spriteName;
			button.pressedSprite = pressedSpriteName;
			button.disabledSprite = spriteName;
			button.selectedSprite = pressedSpriteName; 
		}
	}
}
