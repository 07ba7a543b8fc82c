/*
 * Sits in front of a book reader as a Unity singleton and passes calls on to the inner reader for
 * the book's type. LoadBook parses book details in the background. Its callback calls
 * ConfigureReaderWithBookDetails, which saves the app orientation and then runs initCurrentReader.
 * initCurrentReader adds a PicturebookReader, hooks its events to private forwarders that re-raise
 * this class's events, resets the feature flags to the book's defaults and builds the control
 * panel. Page and scene calls only go through while IsUserInteractionEnabled is true, and only the
 * inner reader's interaction events change that flag. Closing is a chain: CloseReader takes a
 * scene shot and restores the app orientation. DestroyReader tears everything down.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using com.next.notifications;
using com.next.fileoperations;
using com.next.threading;
using com.seldelix.games.shared;
using com.seldelix.epub.model;
using com.seldelix.epub.model.inner;
using com.seldelix.epub.model.games;
using com.seldelix.epub.parsing;
using com.seldelix.reader.api;
using com.seldelix.reader.utils;
using com.seldelix.reader.picturebook;
using com.seldelix.reader.presentation.speaker;
using com.seldelix.reader.presentation.animation;
using com.seldelix.reader.presentation.audiorecorder;
using com.seldelix.reader.presentation.utils;
using com.seldelix.reader.presentation.controlpanel;
using com.seldelix.reader.presentation.localization;
using com.next.errors;

namespace com.seldelix.reader.core
{
	
	/// <summary>
	/// RequireComponent makes Unity add a UIPanel alongside this component, so ReaderPanel always
	/// finds one to host the control panel and the orientation handler.
	/// </summary>
	[RequireComponent (typeof (UIPanel))]
	public class Reader : MonoBehaviour
	{
		// main reader (instance)
		public static Reader Instance;
		
		// core reader types
		private PicturebookReader picturebookReader;		

		// NGUI
		private UIRoot uiRoot;
		/// <summary>
		/// uiRoot and uiPanel are filled lazily by ReaderRoot and ReaderPanel on first access.
		/// </summary>
		private UIPanel uiPanel;
		
		// Autoconfig Reader
		[HideInInspector] public bool IsUserInteractionEnabled = true;
		public bool GamesHaveScoreboard = true;
		
		/// <summary>
		/// Null until ConfigureReaderWithBookDetails runs. isPicturebook, isTextbook and
		/// BookHasGames check for null. BookHasSpeaker, BookHasTextHighlighting, the language
		/// properties, GetAvailableGames and LogToc read it directly, so they must not be used
		/// before a book is configured.
		/// </summary>
		private ExtendedBookDetails bookDetails;
		
		// UI Flag
		public TBControlPanel ControlPanel;
		
		// Screenorientation
		private ScreenOrientationSettings currentScreenOrientation;
		/// <summary>
		/// Set by StartGame and cleared by CloseGame, and only for picturebooks, so at most one
		/// game runs at a time.
		/// </summary>
		private bool isGameRunning;
		/// <summary>
		/// Captured when a book is configured and restored at the end of closeReaderCoroutine, so
		/// the app gets back the orientation it had before the reader opened.
		/// </summary>
		public ScreenOrientationSettings appOrientation;
		/// <summary>
		/// Captured at the start of closeReaderCoroutine, before the orientation switches back to
		/// appOrientation.
		/// </summary>
		public ScreenOrientationSettings readerOrientation;
		/// <summary>
		/// Fetched or added on ReaderPanel's game object in Awake. It performs the orientation
		/// change that ends the close sequence.
		/// </summary>
		public ReaderOrientationHandler OrientationChangeHandler;
		
		// Display Debug View
		private bool showDebugUI;
		
		// Camerashots when changing orientation
		public RenderTexture CamerashotTexture;
		public RenderTexture ClosedSceneTexture;
		/// <summary>
		/// Holds the camera shot taken in closeReaderCoroutine. It is assigned before
		/// ReaderWillClose fires, so close listeners can already use it.
		/// </summary>
		public Texture2D BeforeReaderCloseSceneShotTexture;

		/// <summary>
		/// Backing store for SpeakerEnabled, so that the setter can log every change.
		/// </summary>
		private bool backingField_SpeakerEnabled;

		// Events
		public event Action<int> PageLoaded;
		/// <summary>
		/// PageLoaded and PageUnloaded re-raise the inner reader's page events, passing on the page
		/// number it supplies.
		/// </summary>
		public event Action<int> PageUnloaded;
		/// <summary>
		/// Raised only as the completion callback of the orientation change back to appOrientation,
		/// at the end of the close sequence.
		/// </summary>
		public event Action ReaderWillClose;
		
		/// <summary>
		/// The three transition events are forwarded in whatever order the inner reader raises
		/// them. This class adds no ordering of its own.
		/// </summary>
		public event Action PageTransitionWillStart;
		public event Action PageTransitionDidStart;
		public event Action PageTransitionDidFinish;
		
		/// <summary>
		/// Forwarded from the inner reader once it is ready to start the scene on a loaded page.
		/// </summary>
		public event Action IsReadyToStartScene;

		/// <summary>
		/// Private delegates behind the custom FinishedLoadingBook and ErrorLoadingBook accessors.
		/// Only this class invokes them.
		/// </summary>
		private event Action finishedLoadingBook;
		private event Action<NMError> errorLoadingBook;

		/// <summary>
		/// The add accessor removes the handler before adding it. Subscribing the same delegate
		/// twice therefore leaves one entry, and it runs once per load.
		/// </summary>
		public event Action FinishedLoadingBook {
			add {
				finishedLoadingBook -= value;
				finishedLoadingBook += value;
			}
			remove {
				finishedLoadingBook -= value;
			}
		}

		/// <summary>
		/// Deduplicated the same way. Handlers get null for an unsupported book type (from
		/// initCurrentReader), a locally built NMError when the parse callback receives a wrong
		/// task, or the parser's own error.
		/// </summary>
		public event Action<NMError> ErrorLoadingBook {
			add {
				errorLoadingBook -= value;
				errorLoadingBook += value;
			}
			remove {
				errorLoadingBook -= value;
			}
		}
		
		public event Action ReaderWillChangeLanguage;
		public event Action TakeScreenshotBeforClose;
		
		/// <summary>
		/// Raised through CallBeforeReaderOrientationChange.
		/// </summary>
		public event Action BeforeReaderOrientationChanged;
		
		public event Action OnReaderGoToBackground;
		/// <summary>
		/// Forwarded from the inner reader's ReaderInitFailed with its error string.
		/// </summary>
		public event Action<string> ReaderInitFailed;
		
		/// <summary>
		/// Once this has any subscriber, the home button notifies the subscribers instead of
		/// closing the reader.
		/// </summary>
		public event Action ControlPanelReaderHomeButtonClicked;
		
		public event Action EnableExternalBackNavigation;
		
		#region event senders
		/// <summary>
		/// Each forwarder checks for null first, because invoking an event with no subscribers
		/// throws a NullReferenceException.
		/// </summary>
		private void onCurrentReaderIsReadyToStartScene ()
		{
			if (IsReadyToStartScene != null) {
				IsReadyToStartScene ();
			}
		}
		
		private void onCurrentReaderPageLoaded (int numberOfPage)
		{
			if (PageLoaded != null) {
				PageLoaded (numberOfPage);
			}
		}
		
		private void onCurrentReaderPageUnloaded (int numberOfPage)
		{
			if (PageUnloaded != null) {
				PageUnloaded (numberOfPage);
			}
		}
		
		private void onCurrentReaderPageTransitionWillStart ()
		{
			if (PageTransitionWillStart != null) {
				PageTransitionWillStart ();
			}
		}
		
		private void onCurrentReaderPageTransitionDidStart ()
		{
			if (PageTransitionDidStart != null) {
				PageTransitionDidStart ();
			}
		}
		
		private void onCurrentReaderPageTransitionDidFinish ()
		{
			if (PageTransitionDidFinish != null) {
				PageTransitionDidFinish ();
			}
		}
		
		private void onCurrentReaderReaderWillChangeLanguage ()
		{
			if (ReaderWillChangeLanguage != null) {
				ReaderWillChangeLanguage ();
			}
		}
		
		private void onCurrentReaderReaderInitFailed (string error)
		{
			if (ReaderInitFailed != null) {
				ReaderInitFailed (error);
			}
		}

        private void onReaderGoToBackground()
        {
            if (OnReaderGoToBackground != null)
            {
                OnReaderGoToBackground();
            }
        }
		
		private void onReaderWillClose ()
		{
			if (ReaderWillClose != null) {
				ReaderWillClose ();
			}
		}
		
		/// <summary>
		/// Reads the event through Reader.Instance, so it raises the singleton's subscribers even
		/// when called on another Reader.
		/// </summary>
		public void CallBeforeReaderOrientationChange ()
		{
			if (Reader.Instance.BeforeReaderOrientationChanged != null) {
				Reader.Instance.BeforeReaderOrientationChanged ();
			}
		}
		#endregion
		
		// hierarchy
		public IReader currentReader {get; private set;}

		/// <summary>
		/// Null until a picturebook has been configured.
		/// </summary>
		public PicturebookReader PicturebookReader {
			get { return this.picturebookReader; }
		}
		
		/// <summary>
		/// Looks up the top-level NGUI root of this object and caches it once found. If the root
		/// has no UIRoot, the lookup repeats on every access.
		/// </summary>
		public UIRoot ReaderRoot {
			get {
				if (uiRoot == null) {
					uiRoot = NGUITools.GetRoot (this.gameObject).GetComponent<UIRoot> ();
				}
				return uiRoot;
			}
		}
		
		public UIPanel ReaderPanel {
			get {
				if (uiPanel == null) {
					uiPanel = this.gameObject.GetComponent<UIPanel> ();
				}
				return uiPanel;
			}
		}

		/// <summary>
		/// The value is always stored but is only pushed to the picturebook reader at set time. A
		/// book configured later does not receive an earlier setting.
		/// </summary>
		public bool ShowDebugUI {
			get { return showDebugUI; }
			set {
				showDebugUI = value;
				if (isPicturebook) {
					picturebookReader.ShowDebugUI = showDebugUI;
				}
			}
		}
		
		#region callback ControlPanelButtonReaderHomeButton Close Reader
		/// <summary>
		/// The default close only happens when nobody subscribes to
		/// ControlPanelReaderHomeButtonClicked.
		/// </summary>
		public void onClick_ControlPanelButtonReaderHomeButton (GameObject go)
		{
			if (ControlPanelReaderHomeButtonClicked != null) {
				ControlPanelReaderHomeButtonClicked ();
			} else {
				CloseOnControlPanelButtonReaderHomeButtonClicked ();
			}
		}
		
		/// <summary>
		/// Blocks user interaction through UserInteractionBlocker before asking the singleton to
		/// close. The block is lifted only at the end of destroyReaderCoroutine.
		/// </summary>
		static void CloseOnControlPanelButtonReaderHomeButtonClicked ()
		{
			TBLog.LogInfo ("Close Button Click");
			if (Reader.Instance) {
				UserInteractionBlocker.Instance.DisableUserInteraction ();
				Reader.Instance.CloseReader ();
			}
		}
		#endregion
		
		#region init
		/// <summary>
		/// TBConst.Init runs for every Reader before the singleton check. The orientation settings
		/// objects are created for every instance, including ones that did not become Instance.
		/// </summary>
		private void Awake ()
		{
			TBConst.Init ();
			
			if (Instance == null) {
				Instance = this;
				Instance.init ();
			}
			
			OrientationChangeHandler = ReaderPanel.GetOrAddComponent<ReaderOrientationHandler> ();
			currentScreenOrientation = new ScreenOrientationSettings ();
			appOrientation = new ScreenOrientationSettings ();
			readerOrientation = new ScreenOrientationSettings ();
		}

		/// <summary>
		/// Keeps the screen awake while the reader exists. It also registers the notification
		/// observers that destroyReaderCoroutine removes.
		/// </summary>
		private void init ()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			addObservers ();
			
			this.loadCustomFontsFromStreamingAssets ();
		}
		
		/// <summary>
		/// Starts one asynchronous copy per CUSTOM_FONTS entry. The entry's Value is the source and
		/// the directory of the Key's font path is the destination. destinationPath is declared
		/// inside the loop, so each error lambda logs its own directory. Failures are only logged.
		/// </summary>
		private void loadCustomFontsFromStreamingAssets ()
		{
			foreach (KeyValuePair<string, string> customFontFileNameAndDescription in TBConst.CUSTOM_FONTS) {
				string destinationPath = Path.GetDirectoryName (TBConst.GetFilePathForCustomFontName (customFontFileNameAndDescription.Key));
				
				StreamingAssetsManager.Instance.CopyFileFromStreamingAssetsToPath (customFontFileNameAndDescription.Value,
				                                                                   true,
				                                                                   destinationPath,
				                                                                   onFinishCopyFontFromStreamingAssets,
				                                                                   delegate {
					onErrorCopyFontFromStreamingAssets (destinationPath);}
				                                                                   );
			}

		}
		
		private void onFinishCopyFontFromStreamingAssets (string filePath)
		{
			TBLog.LogInfo ("Reader: Successfully copied custom font file from streaming assets: " + filePath);
		}
		
		private void onErrorCopyFontFromStreamingAssets (string filePath)
		{
			TBLog.LogError ("Reader: Could not copy custom font file from streaming assets. FilePath: " + filePath);
		}
		
		#endregion


		/// <summary>
		/// Only picturebooks get an inner reader. Any other type logs, raises errorLoadingBook with
		/// null and returns, leaving currentReader null. Events are wired before Initialize so
		/// nothing it raises is missed. StartCoroutine runs getOrCreateDefaultControlPanel up to
		/// its first yield right away, so the panel exists before FinishInitialization.
		/// </summary>
		private void initCurrentReader ()
		{
			if (isPicturebook) {

				TBLog.LogInfo ("initCurrentReader: PicturebookReader");
				// The inner reader is added to this same game object, so it is destroyed together
				// with it.
				picturebookReader = base.gameObject.AddComponent<PicturebookReader> ();
				currentReader = picturebookReader;

			} else {

				TBLog.LogError ("initCurrentReader: Booktype not supported");
				if (errorLoadingBook != null) {
					errorLoadingBook (null);
				}
				return;

			}
			
			currentReader.EnabledUserInteraction += this.onCurrentReaderEnabledUserInteraction;
			currentReader.DisabledUserInteraction += this.onCurrentReaderDisabledUserInteraction;
			
			currentReader.IsReadyToStartScene += onCurrentReaderIsReadyToStartScene;
			currentReader.PageLoaded += onCurrentReaderPageLoaded;
			currentReader.PageUnloaded += onCurrentReaderPageUnloaded;
			
			currentReader.PageTransitionWillStart += this.onCurrentReaderPageTransitionWillStart;
			currentReader.PageTransitionDidStart += this.onCurrentReaderPageTransitionDidStart;
			currentReader.PageTransitionDidFinish += this.onCurrentReaderPageTransitionDidFinish;
			
			currentReader.ReaderWillChangeLanguage += onCurrentReaderReaderWillChangeLanguage;
			
			currentReader.ReaderInitFailed += onCurrentReaderReaderInitFailed;
			
			currentReader.Initialize (bookDetails);
			
			// Must follow Initialize, because for picturebooks it subscribes
			// picturebookReader.OnSpeakerFinished.
			this.ResetConfigurationToBookDefaults ();

			StartCoroutine (getOrCreateDefaultControlPanel ());

			currentReader.FinishInitialization ();
		}
		
		#region Close Reader
		/// <summary>
		/// Ignored while interaction is disabled, for example during a page transition. The close
		/// request is dropped, not queued.
		/// </summary>
		public void CloseReader ()
		{
			if (IsUserInteractionEnabled) {
				StartCoroutine (closeReaderCoroutine ());
			}
		}
		
		/// <summary>
		/// Saves the reader orientation, waits one frame, then shoots Camera.main limited to the
		/// reader object. The shot size is the viewport converted to page pixels, and
		/// finishedSceneShot continues the chain.
		/// </summary>
		private IEnumerator closeReaderCoroutine ()
		{
			saveReaderOrientation ();
			yield return null;

			CamerashotMaker.Instance.TakeCamerashotIntoTexture (Camera.main,
				                                                    Instance.gameObject,
				                                                    TBUtils.calculatePagePixelWidthAndHeight (new Vector2 (Instance.ReaderViewPort.width,
				                                                                                                           Instance.ReaderViewPort.height)),
				                                                    false,
				                                                    finishedSceneShot);
		}

		/// <summary>
		/// Stores the shot and switches to appOrientation. ReaderWillClose fires from the handler's
		/// callback. Teardown happens only when DestroyReader is called.
		/// </summary>
		private void finishedSceneShot (Texture2D sceneShotTex)
		{
			BeforeReaderCloseSceneShotTexture = sceneShotTex;
			OrientationChangeHandler.ChangeScreenOrientation (appOrientation, onReaderWillClose);
		}
		
		public void DestroyReader ()
		{
			StartCoroutine (destroyReaderCoroutine ());
		}
		
		/// <summary>
		/// Requires a configured currentReader. Disabling this component does not stop the running
		/// coroutine. After a one-frame wait it destroys the control panel, clears the epub
		/// manager, lifts the interaction block and destroys the game object.
		/// </summary>
		private IEnumerator destroyReaderCoroutine ()
		{
			currentReader.CloseUI ();
			this.closeUI ();
			removeObservers ();

			this.enabled = false;
			currentReader.Unload ();
			yield return null;

			unloadReader ();
			TBEpubManager.Instance.Clear ();
			UserInteractionBlocker.Instance.EnableUserInteraction ();
			Destroy (gameObject);
			
			Resources.UnloadUnusedAssets ();
		}

		/// <summary>
		/// Only animates the control panel closed. unloadReader destroys it one frame later.
		/// </summary>
		private void closeUI ()
		{
			CloseControlPanel ();
		}
		#endregion
		
		#region unload / close UI Scene
		/**
		* unloadReader()
		* When closing the Scene TBReader, prefabs must be unloaded
		*/
		private void unloadReader ()
		{
			if (ControlPanel != null) {
				Destroy (ControlPanel.gameObject);
			}
		}
		#endregion

		#region observer
		/// <summary>
		/// Registers this object under names equal to the handler methods
		/// OnAudioRecorderStatusChanged and OnAppWillGoToBackground in this class.
		/// </summary>
		private void addObservers ()
		{
			NotificationCenter.Instance.AddObserver (this, "OnAudioRecorderStatusChanged");
			NotificationCenter.Instance.AddObserver (this, "OnAppWillGoToBackground");
		}
		
		/// <summary>
		/// Must mirror addObservers, with the same names.
		/// </summary>
		private void removeObservers ()
		{
			NotificationCenter.Instance.RemoveObserver (this, "OnAudioRecorderStatusChanged");
			NotificationCenter.Instance.RemoveObserver (this, "OnAppWillGoToBackground");
		}
		
		private void OnAppWillGoToBackground ()
		{
			this.onReaderGoToBackground();
		}
		#endregion
		
		#region help methods
		/// <summary>
		/// Anything other than a picturebook falls back to TBConst.DEFAULT_SCREEN.
		/// </summary>
		public Rect ReaderScreen {
			get {
				if (isPicturebook) {
					return picturebookReader.ReaderScreen;
				} else {
					return TBConst.DEFAULT_SCREEN;
				}
			}
		}
		
		/// <summary>
		/// For a textbook, the full screen in pixels is converted to NGUI coordinates of this
		/// object; a 1024x768 screen starts as Rect(0,0,1024,768). Other types get ReaderScreen.
		/// </summary>
		public Rect ReaderViewPort {
			get {
				if (isPicturebook) {
					return picturebookReader.ReaderViewPort;
				} else if (isTextbook) {
					Rect textbookViewPort = new Rect (0f, 0f, Screen.width, Screen.height);
					return TBUIUtils.convertRectToNGUIPoints (textbookViewPort, gameObject);
				} else {
					return ReaderScreen;
				}
			}
		}
		#endregion
		
		#region AudioRecorder
		/// <summary>
		/// Closes the control panel before showing the recorder UI. Does nothing for
		/// non-picturebooks.
		/// </summary>
		public void OpenAudioRecorder ()
		{
			if (isPicturebook) {
				CloseControlPanel ();
				PicturebookReader.OpenAudioRecorderUI ();
			}
		}
		
		public void CloseAudioRecorder ()
		{
			if (isPicturebook) {
				PicturebookReader.CloseAudioRecorderUI ();
			}
		}
		
		public void OnAudioRecorderRecordingDeleted ()
		{
			updateControlPanelAudioRecorderPlayButtonState ();
		}
		
		/// <summary>
		/// The play button is shown only when recorded audio exists. For picturebooks its position
		/// depends on whether the textblade is open. Playing maps to the playing state, stopped to
		/// the stopped state, and anything else to the recording state.
		/// </summary>
		private void updateControlPanelAudioRecorderPlayButtonState ()
		{
			if (ControlPanel != null) {
				ControlPanel.SetAudioRecorderPlayButtonActive (TBAudioRecorder.Instance.HasRecordedAudio ());
				if (isPicturebook) {
					ControlPanel.RefreshAudioRecorderPlayButtonPosition (picturebookReader.IsTextbladeOpen ());
				}

				if (TBAudioRecorder.Instance.IsAudioRecorderPlaying ()) {
					ControlPanel.SetAudioRecorederPlayButtonToPlayingState ();
				} else if (TBAudioRecorder.Instance.IsAudioRecorderStopped ()) {
					ControlPanel.SetAudioRecorderPlayButtonToStoppedState ();
				} else {
					ControlPanel.SetAudioRecorderPlayButtonToRecordingState ();
				}
			}
		}
		
		public void OnAudioRecorderPlayButtonPressed ()
		{
			toggleAudioRecorderPlayback ();
		}
		
		/// <summary>
		/// Ignores status and re-reads the recorder. The speaker is paused while the recorder plays
		/// or records, so the two audio sources do not overlap.
		/// </summary>
		public void OnAudioRecorderStatusChanged (object status)
		{
			updateControlPanelAudioRecorderPlayButtonState ();

			if (TBAudioRecorder.Instance.IsAudioRecorderPlaying () || TBAudioRecorder.Instance.IsAudioRecorderRecording ()) {
				TBSpeaker.Instance.Pause ();
			}
		}
		
		private void toggleAudioRecorderPlayback ()
		{
			// Stops playback if it is running, otherwise starts it.
			if (TBAudioRecorder.Instance.IsAudioRecorderPlaying ()) {
				TBAudioRecorder.Instance.StopPlayingRecordedAudio ();
			} else {
				TBAudioRecorder.Instance.PlayRecordedAudio ();
			}
		}
		#endregion

		#region BackgroundSound and Languages
		public void EnableBackgroundSounds ()
		{
			if (isPicturebook) {
				PicturebookReader.EnableBackgroundSounds ();
			}
		}
		
		public void DisableBackgroundSounds ()
		{
			if (isPicturebook) {
				PicturebookReader.DisableBackgroundSounds ();
			}
		}
		
		/**
		* Changes the display language of the reader to the language with the given code
		* @param string code
		*/
		public void ChangeLanguageToLanguageWithCode (string code)
		{
			// Only picturebooks switch language. OnReaderChangeLanguage is called for every book
			// type.
			if (isPicturebook) {
				PicturebookReader.ChangeLanguageToLanguageWithCode (code);
			}
			
			OnReaderChangeLanguage (code);
		}
		
		/**
		* update internal data and UI on language change
		*/
		private void OnReaderChangeLanguage (string code)
		{
		}

		public bool BookHasSpeaker {
			get { 
				// Reads bookDetails directly, so a book must be configured first.
				return bookDetails.BookReaderConfig.AudioActiveInitially;
			}
		}

		public bool BookHasHints {
			get { 
				// A missing hintConfig means no hints.
				if (bookDetails.hintConfig != null) {
					return bookDetails.hintConfig.HintsEnabled;
				}
				return false;
			}
		}
		
		/// <summary>
		/// True for every picturebook and false otherwise. ResetConfigurationToBookDefaults still
		/// uses it for BackgroundSoundsEnabled.
		/// </summary>
		[Obsolete]
		public bool BookHasBackgroundSoundsOrIsLegacyBook {
			get { 
				// For Picturebooks background sounds are default enabled
				if (isPicturebook) {
					return true;
				}
				return false;
			}
		}
		
		public bool BookHasTextHighlighting {
			get { 
				return bookDetails.BookReaderConfig.ReadAlongActive;
			}
		}
				
		public bool BookHasMultipleLanguages {
			get {
				// Needs more than one entry: ["en","de"] gives true, while ["en"] or null gives
				// false.
				return bookDetails.BookReaderConfig.SupportedLanguages != null && 
						bookDetails.BookReaderConfig.SupportedLanguages.Length > 1;
			}
		}
		
		
		public string[] LanguagesAvailableInBook {
			get { 
				return bookDetails.BookReaderConfig.SupportedLanguages;
			}
		}
		
		public string CurrentlyActiveLanguage {
			get {
				// Non-picturebooks report String.Empty.
				if (isPicturebook)
                {
					return picturebookReader.CurrentlyActiveLanguage;
				}
				return String.Empty;
			}
		}
		
		#endregion

		#region helper
		public bool IsSpeakerActive {
			get {
				// SpeakerActive just for Picturebook Reader
				if (isPicturebook) {
					// Reads TBSpeaker rather than this class's SpeakerEnabled flag. For a
					// textbook, ResetConfigurationToBookDefaults sets SpeakerEnabled to false
					// without changing TBSpeaker, so the two can differ.
					return TBSpeaker.Instance.SpeakerEnabled;
				} else {
					return false;
				}
			}
		}

		public bool IsFontChangesAllowed {
			get {
				// Font changes and page bookmarks below are reported only for textbooks.
				if (isTextbook) {
					return true;
				} else {
					return false;
				}
			}
		}
		
		public bool IsBookmarkPageSupported {
			get {
				if (isTextbook) {
					return true;
				} else {
					return false;
				}
			}
		}
		
		public bool AreHintsActive {
			get {
				if (isPicturebook) {
					return TBHintManager.Instance.HintsAreEnabled;
				} else {
					return false;
				}
			}
		}
		
		public bool AreBackgroundSoundsActive {
			get {
				if (isPicturebook) {
					return picturebookReader.AreBackgroundSoundsActive;
				} else {
					return false;
				}
			}
		}
		
		public bool IsTextHighlightingActive {
			get { 
				// Unlike the other Active properties, this passes through to TBSpeaker for every
				// book type. It is separate from the TextHighlightingEnabled flag.
				return TBSpeaker.Instance.IsTextHighlightingEnabled;
			}
			set {
				TBSpeaker.Instance.IsTextHighlightingEnabled = value;
			}
		}
		#endregion
		
		#region config
		/// <summary>
		/// These flags are plain state. ResetConfigurationToBookDefaults sets them and callers may
		/// override them afterwards; nothing here enforces them.
		/// </summary>
		public bool DefaultControlPanelEnabled { get; set; }
		public bool SpeakerEnabled { 
			get{return backingField_SpeakerEnabled;} 
			set{
				TBLog.LogInfo ("Set SpeakerEnabled from "+backingField_SpeakerEnabled+" to "+value);
				backingField_SpeakerEnabled = value;
			}
		}
		public bool HintsEnabled { get; set; }
		public bool BackgroundSoundsEnabled { get; set; }
		public bool TextHighlightingEnabled { get; set; }
		public bool MultipleLanguageEnabled { get; set; }
		public bool AllowFontChanges { get; set; }
		public bool GamesEnabled { get; set; }
		public bool HintsUIDisplayed { get; set; }
		public bool AudioRecorderEnabled { get; set; }
		public bool TOCEnabled { get; set; }
		public bool ScreenshotNavigationEnabled { get; set; }
		public bool ImprintSharingOptionsEnabled { get; set; }
		public bool HideImprintTitle { get; set; }

		/// <summary>
		/// Derived flags come first, then the per-type branch. TOCEnabled is set only for
		/// non-picturebooks and ScreenshotNavigationEnabled only for picturebooks; otherwise each
		/// keeps its previous value. Every picturebook call adds another SpeakerDidFinish
		/// subscription.
		/// </summary>
		public void ResetConfigurationToBookDefaults ()
		{
			//init default configs based on book configs

			SpeakerEnabled = BookHasSpeaker;
			HintsEnabled = BookHasHints;
			BackgroundSoundsEnabled = BookHasBackgroundSoundsOrIsLegacyBook;
			TextHighlightingEnabled = BookHasTextHighlighting;
			MultipleLanguageEnabled = BookHasMultipleLanguages;
			AllowFontChanges = IsFontChangesAllowed;
			GamesEnabled = BookHasGames;
			DefaultControlPanelEnabled = true;
			
			// Sets the speaker state itself, not only this class's flag.
			TBSpeaker.Instance.SpeakerEnabled = bookDetails.BookReaderConfig.AudioActiveInitially;
			
			if (isPicturebook) {

				ScreenshotNavigationEnabled = bookDetails.BookReaderConfig.ShowScreenshotPanel;
				AudioRecorderEnabled = true;
				TBSpeaker.Instance.SpeakerDidFinish += picturebookReader.OnSpeakerFinished;
				
			} else {
				TOCEnabled = true;
				GamesEnabled = false;
				AudioRecorderEnabled = false;
				SpeakerEnabled = false;
			}

			// Only ever disables hints. A book with hints active initially leaves HintsDisabled as
			// it was.
			if(bookDetails.BookReaderConfig.HintsActiveInitially == false)
			{
				TBHintManager.Instance.HintsDisabled = true;
			}

			// From initCurrentReader this usually finds no panel yet, because the panel is built
			// afterwards. It refreshes only an inspector-assigned panel or on later calls.
			if (ControlPanel != null) {
				ControlPanel.RefreshUI ();
			}
		}
		
		/// <summary>
		/// Unlike most Book* properties it checks for missing details. It needs non-null, non-empty
		/// game metadata.
		/// </summary>
		public bool BookHasGames {
			get {
				
				if (hasBookDetails) {
					return ((bookDetails.BookReaderConfig.ReaderGamesMetaData != null) && (bookDetails.BookReaderConfig.ReaderGamesMetaData.Count > 0));
				} else {
					return false;
				}
			}
		}
		#endregion

		#region helper
		bool hasBookDetails {
			get { 
				return this.bookDetails != null;
			}
		}
		#endregion

		#region init
		/// <summary>
		/// The app orientation is saved before the inner reader exists, so closing restores what
		/// the app showed before this book.
		/// </summary>
		public void ConfigureReaderWithBookDetails (ExtendedBookDetails bookDetails)
		{
			this.bookDetails = bookDetails;
			saveAppOriantation ();
			this.initCurrentReader ();
		}

		/// <summary>
		/// False while no book is configured, so picturebook-only members quietly do nothing until
		/// then.
		/// </summary>
		bool isPicturebook {
			get {
				return bookDetails == null ? false : bookDetails.bookType.Equals (BookDetails.BookType.Picturebook);
			}
		}

		bool isTextbook {
			get {
				return bookDetails == null ? false : bookDetails.bookType.Equals (BookDetails.BookType.Textbook);
			}
		}
		#endregion

		public void SetImprint (string imprint)
		{
			if (isPicturebook) {
				// A null imprint becomes an empty string. Non-picturebooks ignore the call.
				if (imprint != null && imprint is string) {
					picturebookReader.BookImprint = imprint;
				} else {
					picturebookReader.BookImprint = string.Empty;
				}
			}
		}
		#region Game
		
		/// <summary>
		/// Throws if no book is configured or the game metadata is null. BookHasGames checks both
		/// conditions first.
		/// </summary>
		public List<GameInfo> GetAvailableGames ()
		{
			List<GameInfo> gameInfos = new List<GameInfo> ();
			foreach (TBGameMetaData gameMetaData in bookDetails.BookReaderConfig.ReaderGamesMetaData) {
				gameInfos.Add (gameMetaData.GameInfo);
			}
			return gameInfos;
		}
		
		public void StartGame (GameInfo gameInfo, IGameListener listener)
		{
			if (isPicturebook) {
				// A second StartGame while one runs is silently ignored. CloseGame clears the flag
				// whatever gameInfo it receives.
				if (!isGameRunning) {	// only one Game at a Time

					isGameRunning = true;
					picturebookReader.StartGame (gameInfo, listener);
				}
			}
		}
		
		public void CloseGame (GameInfo gameInfo)
		{
			if (isPicturebook) {
				if (isGameRunning) {
					picturebookReader.CloseGame (gameInfo);
					isGameRunning = false;
				}
			}
		}
		
		#endregion

		#region methods
		/**
		* DisplayNextPage()
		* @return true if the reader can handle the move
		*/
		public bool DisplayNextPage (bool animated)
		{
			// Interaction is disabled before forwarding. A second call during the transition
			// returns false until the inner reader raises EnabledUserInteraction.
			if (IsUserInteractionEnabled) {
				this.DisableUserInteraction ();
				currentReader.DisplayNextPage (animated);
				return true;
			}
			return false;
		}
		
		/**
		* DisplayPreviousPage()
		* @return true if the reader can handle the move
		*/
		public bool DisplayPreviousPage (bool animated)
		{
			if (IsUserInteractionEnabled) {
				this.DisableUserInteraction ();
				currentReader.DisplayPreviousPage (animated);
				return true;
			}
			return false;
		}
	
		/**
		* Displays the requested Page with autostart of the scene enabled
		**/
		public void DisplayPage (int page, bool animated)
		{
			// Same as DisplayPage with startSceneAutomatically set to true.
			DisplayPage (page, true, animated);
		}
	
		/**
		* Displays the requested Page and starts the scene when startSceneAutomatically is set to true
		**/
		public void DisplayPage (int page, bool startSceneAutomatically, bool animated)
		{
			// Unlike next/previous, a rejected call gives no result. The auto-start flag is set
			// before DisplayPage so the picturebook reader has it when the page loads.
			if (IsUserInteractionEnabled) {
				this.DisableUserInteraction ();
				StartSceneAutomatically = startSceneAutomatically;
				TBLog.LogInfo ("currentReader.DisplayPage:" + page + " animated:" + animated);
				currentReader.DisplayPage (page, animated);
			}
		}
		
		/**
		* Displays the requested Page with autostart of the scene enabled in the given language
		**/
		public void DisplayPageWithLanguage (int page, string languageCode, bool animated)
		{
			// Same as the full overload with startSceneAutomatically set to true.
			DisplayPageWithLanguage (page, true, languageCode, animated);
		}
		
		/**
		* Displays the requested Page in the given language and starts the scene when startSceneAutomatically is set to true
		**/
		public void DisplayPageWithLanguage (int page, bool startSceneAutomatically, string languageCode, bool animated)
		{
			if (IsUserInteractionEnabled) {
				this.DisableUserInteraction ();
				StartSceneAutomatically = startSceneAutomatically;
				TBLog.LogInfo ("currentReader.DisplayPage: " + page + " start: " + startSceneAutomatically + " language: " + languageCode + " animated: " + animated + " numpages: " + currentReader.NumberOfPages + " hasImprint: " + currentReader.HasImprint);
				// Requires currentReader. The log line above already dereferences it for
				// NumberOfPages and HasImprint.
				currentReader.DisplayPage (page, languageCode, animated);
				OnReaderChangeLanguage (languageCode);
			}
		}
		
		/**
		* StartScene(), PauseScene() and ResumeScene()
		* Be careful with it! 
		* If you control it by own and send 'StartSceneAutomatically' = FALSE at DisplayPage , this methods has to be called else StartScene never will be show!
		*/
		
		public bool StartSceneAutomatically {
			// Write-only, and ignored for non-picturebooks.
			set {
				if (isPicturebook) {
					picturebookReader.StartSceneAutomatically = value;
				}
			}
		}
		
		public void StartScene ()
		{
			// Needed after a DisplayPage call with startSceneAutomatically set to false, because
			// otherwise the scene is never started.
			if (isPicturebook) {
				TBLog.LogInfo ("Reader.StartScene");
				picturebookReader.StartReaderScene ();
			}
		}
		
		public void PauseScene ()
		{
			if (isPicturebook) {
				TBLog.LogInfo ("Reader.PauseScene");
				picturebookReader.PauseReaderScene ();
			}
		}
		
		public void ResumeScene ()
		{
			if (isPicturebook) {
				TBLog.LogInfo ("Reader.ResumeScene");
				picturebookReader.ResumeReaderScene ();
			}
		}

		/// <summary>
		/// Only asks the inner reader. IsUserInteractionEnabled changes when that reader raises
		/// EnabledUserInteraction. Unlike DisableUserInteraction there is no null check.
		/// </summary>
		public void EnableUserInteraction ()
		{
			currentReader.EnableUserInteraction ();
		}
	
		/// <summary>
		/// Also unlocks the control panel so it matches the reader's state.
		/// </summary>
		private void onCurrentReaderEnabledUserInteraction ()
		{
			this.IsUserInteractionEnabled = true;
			if (this.ControlPanel != null) {
				this.ControlPanel.UnlockControlPanel ();
			}
		}

		public void DisableUserInteraction ()
		{
			// The null check lets this run before any inner reader exists.
			if (currentReader != null) {
				currentReader.DisableUserInteraction ();
			}
		}

		private void onCurrentReaderDisabledUserInteraction ()
		{
			// Locks the control panel for as long as page changes are blocked.
			this.IsUserInteractionEnabled = false;
			if (this.ControlPanel != null) {
				this.ControlPanel.LockControlPanel ();
			}
		}
		#endregion
		
		#region getter
		/**
		* return true if there is a next page in the book
		*/
		public bool HasNextPage {
			get {
                // This and the getters below pass straight through to currentReader, so a
                // supported book must be loaded first.
                return currentReader.HasNextPage;
			}
		}

		/**
		* return true if it is not the first page of the book
		*/
		public bool HasPreviousPage {
			get {
                return currentReader.HasPreviousPage;
			}
		}
		
		/**
		* @return the total number of pages
		*/
		public int NumberOfPages {
			get {
                return currentReader.NumberOfPages;
			}
		}
		
		/**
		* @return true if the book has an imprint
		*/
		public bool HasImprint {
			get {
                return currentReader.HasImprint;
			}
		}

		/**
		* @return the index of the current page
		*/
		public int NumberOfCurrentPage {
			get {
                return currentReader.NumberOfCurrentPage;
			}
		}

		/**
		* @return returns true if the current page is an imprint
		*/
		public bool IsImprintPage {
			get {
                return currentReader.IsImprintPage;
			}
		}
		
		/**
		* @return BookDetails
		*/
		
		public BookDetails CurrentBookDetails {
			get {
				// Returns the ExtendedBookDetails given to ConfigureReaderWithBookDetails, or
				// null.
				return bookDetails;
			}
		}
		#endregion

		#region default controlpanel ui
		private IEnumerator getOrCreateDefaultControlPanel ()
		{
			// Loads the prefab only if no panel exists, so one assigned in the inspector is kept.
			// On the initCurrentReader path DefaultControlPanelEnabled was just set to true.
			if (DefaultControlPanelEnabled && this.ControlPanel == null) {
				GameObject ControlPanelGameObject = (GameObject)Resources.Load ("Prefabs/TBReaderControlPanel", typeof(GameObject));
				this.ControlPanel = NGUITools.AddChild (ReaderPanel.gameObject, ControlPanelGameObject).GetComponent<TBControlPanel> ();
				this.ControlPanel.gameObject.transform.localPosition = Vector3.zero;

			}
			yield return null;
		}
		
		public void CloseControlPanel ()
		{
			if (this.ControlPanel != null) {
				this.ControlPanel.CloseControlPanelAnimated ();
			}
		}
		#endregion
		#region Screenorientation settings
		public void saveAppOriantation ()
		{
			// Needs the settings object that Awake creates.
			appOrientation.SaveCurrentScreenSettings ();
		}
		
		public void saveReaderOrientation ()
		{
			readerOrientation.SaveCurrentScreenSettings ();
		}
		#endregion

    	/// <summary>
    	/// Holds the imprint across the background parse. A second LoadBook before the first
    	/// finishes overwrites it, and both callbacks then apply the later imprint.
    	/// </summary>
    	private string imprintBufferForParsingCallback;
		public void LoadBook (string path, string imprint)
		{
            // Returns at once. The result arrives through FinishedLoadingBook or ErrorLoadingBook.
            imprintBufferForParsingCallback = imprint;

			TBBookDetailsParseTask parseTask = new TBBookDetailsParseTask (path,
				                                                               onFinishedParsingBookDetails,
				                                                               onErrorParsingBookDetails);
			TBEpubManager.Instance.ParseBookDetailsInBackground (parseTask);
		}
		
		private void onFinishedParsingBookDetails (NMTask task)
		{
			// Configures through Instance rather than this, then sets the imprint, which needs
			// picturebookReader to exist. For an unsupported type, errorLoadingBook(null) fires
			// during configuration and finishedLoadingBook still fires afterwards.
			if (task != null && task is TBBookDetailsParseTask) {
				TBBookDetailsParseTask parseTask = (TBBookDetailsParseTask)task;
				ReaderAPI.Instance.BookType = parseTask.BookDetails.bookType;

				Reader.Instance.ConfigureReaderWithBookDetails (parseTask.BookDetails);

                Instance.SetImprint(imprintBufferForParsingCallback);
				if (finishedLoadingBook != null) {
					finishedLoadingBook ();
				}
			} else {
				if (errorLoadingBook != null) {
					NMError error = new NMError (ERR_TYPE.OBJECT_IS_NULL_OR_WRONG_TYPE, TBUserMessages.METHOD_INPUT_WAS_NULL, "onFinishedParsingBookDetails()");
					errorLoadingBook (error);
				}
			}
		}
		
		private void onErrorParsingBookDetails (NMError error)
		{
			// Passes the parser's error on unchanged.
			if (errorLoadingBook != null) {
				errorLoadingBook (error);
			}
		}
		
		public void LogToc ()
		{
			// Logs only the ToC keys, at warning level. A book must be configured first.
			foreach (KeyValuePair<string, string> tocEntry in bookDetails.ToC) {
				TBLog.LogWarning (tocEntry.Key);
			}
		}

		
		
	}
}
