/*
 * Drives one book reader through its life: Awake registers the static Instance, Start optionally
 * fades in a loading-screen background and then, via DoDelayed, hooks the reader API events,
 * applies the default configuration and starts loading. Loading reads an imprint HTML from
 * streaming assets, waits for subclass preloads and calls LoadBook. CurrentState moves from None
 * to BookLoading, then BookReady, then BookDisplaying on the first page transition and Restartable
 * after the home button, and back to None on a load error. The static PreSelectedLanguage and
 * GlobalAutoShowBook are shared with outside callers and decide whether, and in which language, a
 * ready book is shown; subclasses extend the flow through the virtual hooks.
 */
using UnityEngine;
using System.Collections;
using com.seldelix.reader.api;
using com.seldelix.reader.utils;
using com.next.utils;
using System.IO;
using System;
using com.next.errors;

public class ReaderFrontendTemplate : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; LoadBookAndConfigureShowWhenReady only forwards to it
    /// while it is non-null.
    /// </summary>
    public static ReaderFrontendTemplate Instance;

    public enum State { None, BookLoading, BookReady, BookDisplaying, Restartable }

    /// <summary>
    /// Gets the state of the current.
    /// 0 = none, 1 = loading, 2 = ready, 3 = displaying, 4 = restartable
    /// </summary>
    public State CurrentState { get; private set; }

    public GameObject LoadingScreen;
    public UITexture LoadingScreenBackground;

    /// <summary>
    /// When true, Start waits for the background texture callback and then passes a 1.5 delay to
    /// DoDelayed; otherwise it passes 0.1.
    /// </summary>
    public bool UseCustomLoadingScreen = true;
    /// <summary>
    /// Window in seconds: an Escape release within this time of the previous one quits the app, and
    /// a later one only vibrates.
    /// </summary>
    public float EscapeDoubleTime = 1.5f;
    public bool OnAwakeInitGlobalAutoShowBook;
    /// <summary>
    /// Static, so it outlives instances; Awake ORs the inspector flag into it, which can switch it
    /// on but never off.
    /// </summary>
    public static bool GlobalAutoShowBook;

    /// <summary>
    /// Lowercased language code applied when the book is shown; empty selects the DisplayPage
    /// overload without a language.
    /// </summary>
    public static string PreSelectedLanguage = string.Empty;

    /// <summary>
    /// Starts at negative infinity so the first Escape gives an infinite difference and vibrates
    /// instead of quitting.
    /// </summary>
    private float lastTimeEscape = float.NegativeInfinity;
    protected const string EpubFolderName = "ePub";

    /// <summary>
    /// Passed to LoadBook; replaced by the text of Imprint.html when that file loads, otherwise
    /// this default is kept.
    /// </summary>
    public string EpubImprint = "Telnonor Reader";
    /// <summary>
    /// Left empty, it is set to the ePub folder under streaming assets when loading starts; a
    /// subclass may set it earlier.
    /// </summary>
    protected string EpubPath;
    protected const string ImprintName = "Imprint.html";

    protected const string LoadingScreenTex = "LoadingScreenTex";

    protected virtual void OnAwake() { }
    protected virtual void InAwake() { }

    /// <summary>
    /// InAwake runs before the FileStreamHelper check and OnAwake after it.
    /// </summary>
    void Awake()
    {
        Instance = this;
        InAwake();
        FileStreamHelper.Instance.Check();
        OnAwake();
        GlobalAutoShowBook |= OnAwakeInitGlobalAutoShowBook;
    }

    /// <summary>
    /// Start yields this hook before anything else, so subclasses can wait for their own instances
    /// here.
    /// </summary>
    protected virtual IEnumerator Co_PreStart()
    {
        yield break;
    }

    private IEnumerator Start()
    {
        // wait for Instances to be loaded
        yield return this.Co_PreStart();

        if (UseCustomLoadingScreen)
        {
            // Built with the alternate separator, e.g. "<streamingAssets>/UI/LoadingScreen.png".
            string loadingScreenPath = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar + "UI" + Path.AltDirectorySeparatorChar + "LoadingScreen.png";
            TBTextureLoader.Instance.LoadTexture(LoadingScreenTex, loadingScreenPath, (id) =>
                {
                    TBLog.LogInfo("Background loaded");
                    Texture backgroundTexture = TBTextureLoader.Instance.GetTextureWithId(id);
                    this.LoadingScreenBackground.mainTexture = backgroundTexture;
                    // Alpha is zeroed before the 0.5 second tween to 1 so the background fades in
                    // rather than popping up.
                    this.LoadingScreenBackground.alpha = 0;
                    this.LoadingScreenBackground.MarkAsChanged();

                    TweenAlpha.Begin(this.LoadingScreenBackground.gameObject, 0.5f, 1f);
                    this.DoDelayed(1.5f,PrepareReaderAndLoadBookIfNecessary);
                });
        }
        else
        {
            this.DoDelayed(0.1f,PrepareReaderAndLoadBookIfNecessary);
        }
    }

    /// <summary>
    /// Runs once from Start; every handler is attached before LoadBookIfNeccessary so the finished
    /// and error events of that load are caught.
    /// </summary>
    private void PrepareReaderAndLoadBookIfNecessary()
    {
        // register Reader Callbacks (never remove them, cause we have to do this only once
        ReaderAPI.Instance.Navigation.ControlPanelReaderHomeButtonClicked += this.onClick_ButtonReaderHome;
        ReaderAPI.Instance.Navigation.PageTransitionDidFinish += this.onPageTransitionDidFinish;
        ReaderAPI.Instance.Configuration.HideImprintTitle = true;

        ReaderAPI.Instance.Bookloading.FinishedLoadingBook += this.onReaderFinishedLoadingBook;
        ReaderAPI.Instance.Bookloading.ErrorLoadingBook += this.onReaderErrorLoadingBook;
        ReaderAPI.Instance.ReaderWillClose += this.onReaderWillClose;
        ReaderAPI.Instance.BookFeatures.ReaderWillChangeLanguage += this.onReaderWillChangeLanguage;

        this.SetCustomDefaultConfiguration();

        this.LoadBookIfNeccessary();
    }

    /// <summary>
    /// Called after the handlers are registered, after each finished load and after the home reset,
    /// because ResetConfigurationToBookDefaults would drop these overrides.
    /// </summary>
    public virtual void SetCustomDefaultConfiguration()
    {
        // disable sharing option - just to be safe
        ReaderAPI.Instance.Configuration.ImprintSharingOptionsEnabled = false;

        ReaderAPI.Instance.BookFeatures.ActivateTextHighlighting();

        // get height manual from screen - some devices don't work automatically
        ReaderAPI.Instance.Bookloading.UpdateManualHeightByCurrentOrientation();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Key-up is polled once per frame in Update (polled in FixedUpdate, one release could be seen
    /// twice in a frame and quit at once).
    /// </summary>
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Example with EscapeDoubleTime 1.5: a release at 10.0 vibrates, one at 11.0 quits;
            // had it come at 12.0 it would vibrate again and restart the window, since
            // lastTimeEscape is updated on every release.
            float timeDifference = Time.time - lastTimeEscape;


            if (timeDifference > EscapeDoubleTime)
            {
                Handheld.Vibrate();
            }
            else
            {
                Application.Quit();
            }
            lastTimeEscape = Time.time;
        }
        if (Input.GetKeyUp(KeyCode.Menu))
        {
            // The control panel is toggled only while a book is displayed.
            if (CurrentState == State.BookDisplaying)
            {
                ReaderAPI.Instance.Navigation.ToggleControlPanelAnimated();
            }
        }
    }

    // important for globalAutoShowBook
    private void onPageTransitionDidFinish()
    {
        // Only the first transition after BookReady or Restartable hides the loading screen and
        // sets BookDisplaying; later transitions just reach the hook.
        if (this.CurrentState != State.BookDisplaying)
        {
            this.OnStartDisplaying();
            this.CurrentState = State.BookDisplaying;
        }
        this.OnPageTransitionDidFinish();
    }

    protected virtual void OnStartDisplaying()
    {
        this.LoadingScreen.SetActive(false);
    }

    protected virtual void OnPageTransitionDidFinish() { }

    private void onReaderWillClose()
    {
        TBLog.LogInfo("Reader will close!");

        // sync localisation
        this.syncLocalizationLanguageToReader();
        this.OnReaderWillClose();
    }

    protected virtual void OnReaderWillClose() { }

    private void onReaderWillChangeLanguage()
    {
        // sync localisation
        this.syncLocalizationLanguageToReader();
    }

    /// <summary>
    /// Lowercases the reader language, e.g. "DE" to "de", and stores it in PreSelectedLanguage so
    /// the next show uses it, then pushes it to both localization systems.
    /// </summary>
    protected void syncLocalizationLanguageToReader()
    {
        // Sync local language with reader language
        string lang = ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage.ToLower();
        TBLog.LogInfo("CurrentlyActiveLanguage: " + ReaderAPI.Instance.BookFeatures.CurrentlyActiveLanguage + " -> " + lang);
        ReaderFrontendTemplate.PreSelectedLanguage = lang;
        LocalizationX.instance.currentLanguage = lang;
        Localization.language = lang;
    }

    protected virtual void UpdateLanguage() { }

    private void onClick_ButtonReaderHome()
    {
        // Set before the hook so a later ShowBookWithPreselectedLanguageIfReady accepts the
        // Restartable state.
        this.CurrentState = State.Restartable;
        // sync localisation
        this.syncLocalizationLanguageToReader();
        this.OnClick_ButtonReaderHome();
    }

    protected virtual void OnClick_ButtonReaderHome()
    {
        // fix custom settings:
        ReaderAPI.Instance.Configuration.ResetConfigurationToBookDefaults();
        this.SetCustomDefaultConfiguration();

        this.DoDelayed(0.5f, () =>
            {
                // On a later page the reader returns to page 0; already on page 0, the speaker is
                // stopped and started again instead.
                if (ReaderAPI.Instance.Navigation.DisplayedPage != 0)
                {
                    ReaderAPI.Instance.Navigation.DisplayPage(0, true);
                }
                else
                {
                    ReaderAPI.Instance.BookFeatures.StopSpeaker();
                    ReaderAPI.Instance.BookFeatures.StartSpeaker(true);
                }
            });
    }

    /// <summary>
    /// The settings are stored even without an Instance, so one created later still loads and, if
    /// GlobalAutoShowBook is set, shows the book once loading finishes.
    /// </summary>
    public static void LoadBookAndConfigureShowWhenReady(bool autoShowBook, string language)
    {
        ReaderFrontendTemplate.PreSelectedLanguage = language;
        ReaderFrontendTemplate.GlobalAutoShowBook = autoShowBook;
        TBLog.LogInfo("Set PreSelectedLanguage: " + ReaderFrontendTemplate.PreSelectedLanguage);

        if (Instance != null)
        {
            Instance.LoadBookAndShowWhenReady();
        }
    }

    protected void LoadBookAndShowWhenReady()
    {
        // None starts a load and BookReady shows now; during BookLoading the flag is read again in
        // OnReaderFinishedLoadingBook, and the displaying and restartable states are left alone.
        switch (this.CurrentState)
        {
            case State.None:
                // load book
                this.LoadBookIfNeccessary();
                break;

            case State.BookReady:
                if (ReaderFrontendTemplate.GlobalAutoShowBook)
                {
                    this.ShowBookWithPreselectedLanguageIfReady();
                }
                break;

            default:
                // do nothing
                break;
        }
    }

    protected void ShowBookWithPreselectedLanguageIfReady()
    {
        // After home (Restartable) the current page is shown again, which restarts the scene that
        // home paused.
        if (this.CurrentState != State.BookReady && this.CurrentState != State.Restartable)
        {
            TBLog.LogWarning("CurrentState: " + this.CurrentState + " !=  BookReady");
            return;
        }

        // Select book language
        TBLog.LogInfo("PreSelectedLanguage: " + ReaderFrontendTemplate.PreSelectedLanguage);
        if (ReaderFrontendTemplate.PreSelectedLanguage != string.Empty)
        {
            // Redisplays the current page rather than page 0, either in the preselected language
            // or with the overload that takes none.
            ReaderAPI.Instance.Navigation.DisplayPage(ReaderAPI.Instance.Navigation.DisplayedPage, ReaderFrontendTemplate.PreSelectedLanguage, false);
        }
        else
        {
            ReaderAPI.Instance.Navigation.DisplayPage(ReaderAPI.Instance.Navigation.DisplayedPage, false);
        }

        // Sync local language with reader language
        this.syncLocalizationLanguageToReader();
    }

    protected void LoadBookIfNeccessary()
    {
        this.StartCoroutine(Co_LoadBookIfNecessary());
    }

    protected IEnumerator Co_LoadBookIfNecessary()
    {
        // Only a load from None proceeds; repeated calls while loading or after loading are
        // ignored, and the error handler resets to None so a retry can pass.
        if (this.CurrentState != State.None)
        {
            TBLog.LogInfo("CurrentState: " + this.CurrentState + " !=  None");
            yield break;
        }

        this.CurrentState = State.BookLoading;

        this.LoadingScreen.SetActive(true);

        // preparing imprint
        string imprintPath = Application.streamingAssetsPath + Path.AltDirectorySeparatorChar + ReaderFrontendTemplate.ImprintName;
        string imprintUrl = TBUtils.prepareFilePath(imprintPath);
        TBLog.LogInfo("Imprint URL: " + imprintUrl);

        WWW imprintWww = new WWW(imprintUrl);

        yield return imprintWww;

        // A failed imprint load is only logged and the default EpubImprint stays.
        if (string.IsNullOrEmpty(imprintWww.error))
        {
            EpubImprint = System.Text.Encoding.UTF8.GetString(imprintWww.bytes);
            TBLog.LogInfo("Imprint: " + EpubImprint);
        }
        else
        {
            TBLog.LogWarning("Couldn't load: " + imprintWww.error);
        }

        // Released once its bytes have been read.
        imprintWww.Dispose();

        // load book
        if (string.IsNullOrEmpty(this.EpubPath))
        {
            this.EpubPath = Application.streamingAssetsPath + Path.DirectorySeparatorChar + ReaderFrontendTemplate.EpubFolderName;
        }

        TBLog.LogInfo("EpubPath: " + this.EpubPath);

        // wait for custom preloads
        yield return this.StartCoroutine(Co_BeforeLoadBook());

        ReaderAPI.Instance.Bookloading.LoadBook(this.EpubPath, EpubImprint);
    }

    protected virtual IEnumerator Co_BeforeLoadBook()
    {
        yield break;
    }

    private void onReaderFinishedLoadingBook()
    {
        // BookReady is set before the hook so its show check passes.
        this.CurrentState = State.BookReady;
        this.SetCustomDefaultConfiguration();
        this.OnReaderFinishedLoadingBook();
    }

    protected virtual void OnReaderFinishedLoadingBook()
    {
        if (GlobalAutoShowBook)
        {
            this.ShowBookWithPreselectedLanguageIfReady();
        }
    }

    private void onReaderErrorLoadingBook(NMError error)
    {
        TBLog.LogError("Reader: Error loading book: " + error.ToString());
        // Back to None so LoadBookIfNeccessary can start a new load.
        this.CurrentState = State.None;
        this.OnReaderErrorLoadingBook(error);
    }

    protected virtual void OnReaderErrorLoadingBook(NMError error)
    {

    }
}
