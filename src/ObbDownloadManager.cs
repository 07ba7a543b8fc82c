/*
 * Gates startup on an Android expansion (OBB) file. With a key set, Execute initialises the
 * downloader, requests a fetch if the main OBB is missing, then polls until its path appears,
 * optionally loading it as an asset bundle. Continue then marks the component ready, raises Ready
 * and loads NextScene; failures instead go to HandleError, which logs and raises Error.
 */
using UnityEngine;
using System.Collections;

using System;
using System.IO;

public class ObbDownloadManager : MonoBehaviour
{
    public string Base64PublicApplicationKey = string.Empty;

    public bool IsAutoExecuting = false;
    public string NextScene = string.Empty;
    public bool IsUnityApkSplittingBundleObb = false;

    /// <summary>
    /// Guards Execute so that a second call, whether manual or from Start, only logs and returns.
    /// </summary>
    private bool isExecuted = false;
    private string expPath;

    private string logtxt = "";

    public bool IsReady { get; private set; }

    public event Action Ready;
    public event Action<string> Error;

    private void Awake()
    {
        MainObbPath = null;
        // A disabled component does not get Start, so it reports ready at once without touching
        // the OBB.
        if (!this.enabled)
        {
            Continue();
        }
    }

	// Use this for initialization
	void Start ()
    {
        if (IsAutoExecuting)
            Execute();
	}

    public void Execute()
    {
        if(isExecuted)
        {
            Debug.Log("Already Executed...");
            return;
        }
        Debug.Log("Execute...");
        isExecuted = true;

        // Without a public key, the whole download step is skipped and startup goes straight on.
        if (!string.IsNullOrEmpty(Base64PublicApplicationKey))
        {
            Debug.Log("Start Loading...");
            StartLoading();
            return;
        }
        Debug.Log("Continue...");
        Continue();
    }

    void Continue()
    {
        Debug.Log("IsReady...");
        IsReady = true;
        if (Ready != null)
            Ready();

        if(!string.IsNullOrEmpty(NextScene))
        {
            Debug.Log("Load Level " + NextScene + "...");
            Application.LoadLevel(NextScene);
        }
    }

    public string MainObbPath { get; private set; }

    void HandleError(string error)
    {
        log("Error: " + error);

        if (Error != null)
            Error(error);
    }

    protected void StartLoading()
    {
        GooglePlayDownloader.InitGooglePlayDownloader(Base64PublicApplicationKey);

        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
	    {
            HandleError("External storage for OBB is not available!");
            return;
	    }

        // Fetch the OBB Path.
        string mainOBBPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        string patchOBBPath = GooglePlayDownloader.GetPatchOBBPath(expPath);

        log("ExpansionFilePath = " + expPath);
        log("Obb MainPath = " + mainOBBPath);

        if (mainOBBPath == null)
        {
            // Fetch the OBBs.
            GooglePlayDownloader.FetchOBB();
        }
        else
        {
            // Strips the expansion directory prefix so that only the relative part of the path is
            // logged.
            log("OBB already there: Main = " + mainOBBPath.Substring(expPath.Length));
        }

        StartCoroutine(Co_LoadObb());
    }

    IEnumerator Co_LoadObb()
    {
        do
        {
            // The loop has no limit; it waits in 0.5 second steps until the downloader reports a
            // main OBB path.
            yield return new WaitForSeconds(0.5f);
            MainObbPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            log("Waiting for Obb MainPath (current value: " + MainObbPath + ")");
        }
        while (MainObbPath == null);

        if (IsUnityApkSplittingBundleObb)
            StartCoroutine(Co_LoadBundle());
        else
            Continue();
    }

    IEnumerator Co_LoadBundle()
    {
        string uri = "file://" + MainObbPath;
        log("Start loading " + uri);
        // delayed WWW download (cached or streaming)
        WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
        yield return www;

        if (www.error != null)
        {
            HandleError(www.error);
        }
        else
        {
            Continue();
        }
    }

    void log(string t)
    {
        // Keeps every message in logtxt as well as sending it to the Unity console.
        logtxt += t + System.Environment.NewLine;
        Debug.Log("OBB Loader: " + t);
    }
}
