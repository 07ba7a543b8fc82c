/*
 * Provides the base for an imprint screen that shows HTML text in a web view, with an optional
 * title and four sharing buttons. Init stores the text, sets title and button visibility, and
 * wires the buttons to public events. Three frames later it calls the subclass's
 * initializeWebView, which builds the view and is expected to call FireOnControllerReady. The
 * ready listener passed to Init runs at once if that already happened, or is queued on
 * OnControllerReady. prepareImprintHtml gives subclasses a font-face rule and a styled,
 * Unicode-normalized body.
 */
namespace com.seldelix.reader.presentation.imprint {

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using UnityEngine;
    using com.seldelix.reader.utils;
    using com.next.utils;
    using com.next.nguiextensions;
    using com.seldelix.reader.webview;

    public abstract class TBImprintViewControllerBase : MonoBehaviour {

        protected abstract void initializeWebView();

        protected float fontSize = 20f;
        protected string imprintText;

        public int _width;
        public int _height;

        [SerializeField]
        protected UILocalizeX Title;
        [SerializeField]
        protected UIButton StoreButton;
        [SerializeField]
        protected UIButton GoogleButton;
        [SerializeField]
        protected UIButton TwitterButton;
        [SerializeField]
        protected UIButton FacebookButton;
        [SerializeField]
        protected FixedWidth fixedWidth;

        public event Action OnStoreButtonClicked;
        public event Action OnGoogleButtonClicked;
        public event Action OnTwitterButtonClicked;
        public event Action OnFacebookButtonClicked;
        public event Action OnControllerReady;

        public void EnableSharingOptions(bool enabled) {
            StoreButton.gameObject.SetActive(enabled);
            GoogleButton.gameObject.SetActive(enabled);
            TwitterButton.gameObject.SetActive(enabled);
            FacebookButton.gameObject.SetActive(enabled);
        }

        public abstract void ShowImprint(bool show);

        public bool IsControllerReady { get; private set; }

        protected void FireOnControllerReady()
        {
            // The flag is set before the event is raised, so listeners that check
            // IsControllerReady already see true.
            IsControllerReady = true;
            if (OnControllerReady != null)
            {
                OnControllerReady();
            }
        }

        /// <summary>
        /// Call once: each call adds another set of button handlers, another delayed
        /// initializeWebView and another subscription of the listener.
        /// </summary>
        public void Init(string imprintText, bool sharingOptionsEnabled, bool hideImprintTitle, Action onControllerReadyListener) {

            this.imprintText = imprintText;

            Title.gameObject.SetActive(!hideImprintTitle);

            EnableSharingOptions(sharingOptionsEnabled);
            addEventListeners();
            StartCoroutine(Co_DelayedInit());

            // Because initializeWebView runs only frames later, this is false on a first call, so
            // the listener is subscribed.
            if (IsControllerReady)
            {
                onControllerReadyListener();
            }
            else
            {
                OnControllerReady += onControllerReadyListener;
            }            
        }

        /// <summary>
        /// Waiting three frames means the web view is built after Init has returned and the ready
        /// listener has been registered.
        /// </summary>
        private IEnumerator Co_DelayedInit()
        {
            yield return null;
            yield return null;
            yield return null;
            initializeWebView();
        }

        public struct ImprintData {

            public ImprintData (string rawStyle, string content) {
                RawStyle = rawStyle;
                Content = content;
            }

            public string RawStyle;
            public string Content;

            /// <summary>
            /// Wraps RawStyle in a CSS style element; RawStyle itself holds only the bare rule.
            /// </summary>
            public string Style {
                get {
                    return "<style type=\"text/css\">" + RawStyle + "</style>";
                }
            }

        }

        protected ImprintData prepareImprintHtml(string imprintText, float webViewPixelsPerNGUIPixel) {
            
            // Scales the NGUI font size to web-view pixels: 20 at a ratio of 1.5 gives 30; the
            // cast below truncates, so 26.6 becomes 26.
            var webViewFontsize = fontSize * webViewPixelsPerNGUIPixel;
			string fontFace = "@font-face { font-family: Stag-Light; src: url(\"file://" + TBConst.GetFilePathForCustomFontName("Stag-Light") + "\") format(\"opentype\"); }";

            var imprintBodyStart = string.Format(
                "<div style='font-family: Stag-Light, Arial, sans-serif; font-size: {0}px; text-align: center; color: #3f3e3e;'>",
                (int)webViewFontsize);

            string imprintBodyEnd = "</div>";

            // NFC composes combining sequences, e.g. e followed by a combining acute accent
            // becomes the single character é.
            var normalizedImprintText = imprintText.Normalize(NormalizationForm.FormC);

            TBLog.LogInfo("Imprint Content: " + normalizedImprintText);
            TBLog.LogInfo("Imprint FontSize:  " + fontSize + "px -> " + webViewFontsize + "px  @ 1:" + webViewPixelsPerNGUIPixel);

            // RawStyle gets only the font-face rule and Content the wrapped text; callers add the
            // style element through Style when they need it.
            return new ImprintData(fontFace, imprintBodyStart + normalizedImprintText + imprintBodyEnd);
        }

        /// <summary>
        /// Init calls this once, so a tap on a button raises its public event.
        /// </summary>
        private void addEventListeners() {
            // The clicked GameObject is ignored; each handler goes through a private method that
            // raises the public event only when it has subscribers.
            UIEventListener.Get(StoreButton.gameObject).onClick += (go) => {
                this.onStoreButtonClicked();
            };

            UIEventListener.Get(GoogleButton.gameObject).onClick += (go) => {
                this.onGoogleButtonClicked();
            };

            UIEventListener.Get(TwitterButton.gameObject).onClick += (go) => {
                this.onTwitterButtonClicked();
            };

            UIEventListener.Get(FacebookButton.gameObject).onClick += (go) => {
                this.onFacebookButtonClicked();
            };
        }

        private void onStoreButtonClicked() {
            if (OnStoreButtonClicked != null) {
                OnStoreButtonClicked();
            }
        }

        private void onGoogleButtonClicked() {
            if (OnGoogleButtonClicked != null) {
                OnGoogleButtonClicked();
            }
        }

        private void onTwitterButtonClicked() {
            if (OnTwitterButtonClicked != null) {
                OnTwitterButtonClicked();
            }
        }

        private void onFacebookButtonClicked() {
            if (OnFacebookButtonClicked != null) {
                OnFacebookButtonClicked();
            }
        }

        /// <summary>
        /// Keeps printable ASCII (codes 32 to 126) as is and writes every other char as a decimal
        /// numeric entity, e.g. é (233) becomes &amp;#233;; markup characters such as &lt; and
        /// &amp; are in range and pass through unescaped.
        /// </summary>
        protected static string HtmlEntityEncode(string unicodeText) {
            string tmp = string.Empty;
            string s = unicodeText;
            foreach (char c in s) {
                var i = Convert.ToInt32(c);
                if (c >= 32 && c <= 126) {
                    tmp += c;
                } else {
                    // Invariant formatting keeps the digits plain regardless of the device
                    // culture.
                    tmp += "&#" + i.ToString(NumberFormatInfo.InvariantInfo) + ";";
                }
            }
            return tmp;
        }
        
    }

}
