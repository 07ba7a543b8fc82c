/*
 * Runs the reader scene behind a book frame. On awake it hides the frame, subscribes to the
 * frame's load-book request and enables itself. That request hides the frame, passes on the
 * frame's selected language key, shows the book and fades the reader panel in. When the reader
 * finishes loading, the frame is shown in front. The home button pauses the scene and fades the
 * panel out before showing the frame again. Before a book loads, it waits for two version files
 * and builds an imprint block, and the default configuration sends page and game events to
 * analytics.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.seldelix.reader.api;
using com.seldelix.reader.core;
using com.seldelix.games.shared;
using Finn;
using com.next.utils;

public class ReaderFrontend : ReaderFrontendTemplate
{
	public ObbDownloadManager ObbDownloadManager;
	public FinnFrame Frame;
	public UIPanel ReaderPanel;
	public FlurryDataManager FlurryManager;

	private bool didGetExporterVersion;
	private bool didGetPreparerVersion;
	private String exporterVersion;
	private String preparerVersion;

	
	public string EpubName
	{
		get {
			// Only the file name part is returned; for example, a path ending in books/story.epub
			// gives story.epub.
			return Path.GetFileName(EpubPath);
		}
	}

	public bool DisableImprintInToC
	{
		// Fixed to true, so Co_BeforeLoadBook always clears the imprint it builds.
		get { return true; }
	}
	
	protected override void OnAwake()
	{
        // A NullReferenceException from an unassigned reference is logged and stops the remaining
        // steps. For example, with no Frame set, LoadBook is never hooked and the component is not
        // enabled.
        try
        {
            Debug.Log("------------ OnAwake #1");

            Frame.Hide();
            Debug.Log("------------ OnAwake #2 ");

            Frame.LoadBook += HandleLoadBookRequest;
            Debug.Log("------------ OnAwake #3");

            // Calls the Ready handler directly, which sets enabled to true without waiting for any
            // download manager event.
            ObbDownloadManager_Ready();

            Debug.Log("------------ OnAwake #4");
        }
        catch( NullReferenceException e)
        {
            Debug.Log("------------ Exception in OnAwake: " + e);
        }
	}
	
	private void HandleLoadBookRequest ()
	{
		Debug.Log("--------- handle load book request");
		
		// Reverses OnReaderFinishedLoadingBook, which showed the frame and deactivated the control
		// panel.
		Frame.Hide();
		Reader.Instance.ControlPanel.gameObject.SetActive(true);
		
		// Assigned before the show call that follows, from the frame's language button.
		PreSelectedLanguage = Frame.LanguageButton.GetSelectedLanguageKey();
		
		ShowBookWithPreselectedLanguageIfReady();
		
		// special case, visible imprint page needs showing when book is loaded
		if (Reader.Instance.PicturebookReader != null && Reader.Instance.PicturebookReader.IsImprintPage) {
			Reader.Instance.PicturebookReader.currentLayoutParent.SetActive(true);
		}

		ShowReaderPanel();
	}
	
	
	protected override IEnumerator Co_PreStart()
	{
		// Cleared before the base prestart runs, so the base sees it as false.
		GlobalAutoShowBook = false;
		return base.Co_PreStart();
	}

	public override void SetCustomDefaultConfiguration() 
	{
		base.SetCustomDefaultConfiguration();
	
		FlurryManager.Initalize();
		// Each finished page transition logs a PageTransitionDidFinish analytics event. Each
		// finished game logs its name plus DidFinish; for example, a game named Memory gives
		// MemoryDidFinish.
		ReaderAPI.Instance.Navigation.PageTransitionDidFinish += delegate {
			Debug.Log("LOG: PageTransitionDidFinish via Flurry");
			FlurryAnalytics.Instance().LogEvent("PageTransitionDidFinish");
		};
		ReaderAPI.Instance.Games.GameFinished += delegate (GameInfo arg1, GameScoreInfo arg2) {
			Debug.Log("LOG: " + arg1.GameName +  "DidFinish via Flurry");
			FlurryAnalytics.Instance().LogEvent(arg1.GameName +  "DidFinish");
		};
	}


	
	// called when the reader told us it has finished loading
	protected override void OnReaderFinishedLoadingBook()
	{
		Debug.Log("--------- OnReaderFinishedLoadingBook");
		// Loading finishes behind the frame. The loading screen is hidden, and the control panel
		// stays inactive until HandleLoadBookRequest turns it on.
		Frame.Show();
		this.LoadingScreen.SetActive(false);
		Reader.Instance.ControlPanel.gameObject.SetActive(false);
	}
	
	
	protected override void OnClick_ButtonReaderHome()
	{
		ReaderAPI.Instance.Navigation.CloseControlPanelAnimated();
		ReaderAPI.Instance.Navigation.PauseScene();
		
		// The imprint page's layout is deactivated on leaving and reactivated in
		// HandleLoadBookRequest.
		if (Reader.Instance.PicturebookReader != null) {
            if (Reader.Instance.PicturebookReader.IsImprintPage)
            {
				Reader.Instance.PicturebookReader.currentLayoutParent.SetActive(false);
			}
		}
        else
        {
            Debug.Log("reader instance is null");
        }

		HideReaderPanel();
		Frame.Show();
	}
	
	private void HideReaderPanel()
	{
		// Only the alpha is tweened, over 0.3 seconds; the panel's GameObject stays active.
		TweenAlpha.Begin(ReaderPanel.gameObject, 0.3f, 0f);
	}
	
	private void ShowReaderPanel()
	{
		TweenAlpha.Begin(ReaderPanel.gameObject, 0.3f, 1f);
	}
	
	
	// add bundle+reader+template version at the end of the Imprint
	protected override IEnumerator Co_BeforeLoadBook()
	{
		string bundleVersion = BundleVersionBindings.BundleVersion;
		string readerVersion = PicturebookReaderVersion.VERSION_STRING;
		string templateVersion = TemplateVersion.VERSION_STRING;
		
		VersionFromFile preparerVersionFromFile = new VersionFromFile();
		preparerVersionFromFile.RequestVersionFromStreamingAssetsFile("template_preparer_version.txt", didGetPreparerVersionCallback);
		
		VersionFromFile exporterVersionFromFile = new VersionFromFile();
		exporterVersionFromFile.RequestVersionFromStreamingAssetsFile("exporter_version.txt", didGetExporterVersionCallback);
		// Yields one frame at a time until both callbacks have run, in either order; only then is
		// the imprint text built.
		while (didGetExporterVersion == false || didGetPreparerVersion == false) {
			yield return null;
		}
		
		Debug.Log("Add BundleVersion to Imprint: " + bundleVersion);
		Debug.Log("Add ReaderVersion to Imprint: " + readerVersion);
		Debug.Log("Add TemplateVersion to Imprint: " + templateVersion);
		Debug.Log("Add PreparerVersion to Imprint: " + preparerVersion);
		Debug.Log("Add ExporterVersion to Imprint: " + exporterVersion);
		
		EpubImprint += "<div style=\"text-align: center; font-family:'Optima'; font-size: 12px; color: #000000; line-height:17.45px;\">";
		EpubImprint += "Version: " + bundleVersion;
		EpubImprint += "<br />Reader: " + readerVersion;
		EpubImprint += "<br />Template: " + templateVersion;
		// The preparer line is skipped when its version is null or empty; the exporter line is
		// always written.
		if (!string.IsNullOrEmpty(preparerVersion)) {
			EpubImprint += "<br />Preparer: " + preparerVersion;
		}
		EpubImprint += "<br />Exporter: " + exporterVersion;
		EpubImprint += "</div>";
		
		// EpubImprint therefore ends as null, and the versions remain only in the log lines above.
		if (DisableImprintInToC) {
			EpubImprint = null;
			Debug.Log("Imprint was disabled in Table of Contents");
		} else {
            Debug.Log("Final Imprint: " + EpubImprint);
		}
	}
	
	
	private void didGetExporterVersionCallback(String version)
	{
		// The value is stored before the flag is set, so the waiting loop never sees the flag
		// without its value.
		exporterVersion = version;
		didGetExporterVersion = true;
	}
	
	
	private void didGetPreparerVersionCallback(String version)
	{
		preparerVersion = version;
		didGetPreparerVersion = true;
	}
	
	/**
	 * Executes the obb download manager process
	 */
	private IEnumerator Co_ExecuteObbDownloadManager()
	{
		// Cleared first, so a failed key read leaves it empty rather than holding an earlier
		// value.
		ObbDownloadManager.Base64PublicApplicationKey = string.Empty;
		
		string keyPath = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar + "Base64PublicKey.txt";
		string url = TBUtils.prepareFilePath(keyPath);
		Debug.Log("Key URL: " + url);
		WWW www = new WWW(url);
		yield return www;
		// On a load error the key stays empty and only a warning is logged; the download manager
		// still executes.
		if (string.IsNullOrEmpty(www.error)) {
			ObbDownloadManager.Base64PublicApplicationKey = www.text;
			Debug.Log("Base64PublicKey: " + ObbDownloadManager.Base64PublicApplicationKey);
		}else{
			Debug.LogWarning("Couldn't load "+url+" : "+www.error);
		}
		www.Dispose();

		
		// Handlers are attached before Execute, so events raised from it reach them.
		ObbDownloadManager.Ready += ObbDownloadManager_Ready;
		ObbDownloadManager.Error += ObbDownloadManager_Error;
		ObbDownloadManager.Execute();
	}
	
	private void ObbDownloadManager_Error(string message)
	{
	}
	
	private void ObbDownloadManager_Ready()
	{
		enabled = true;
	}
}
