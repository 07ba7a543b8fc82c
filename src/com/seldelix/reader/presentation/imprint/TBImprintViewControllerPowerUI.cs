/*
 * Shows the imprint in a PowerUIWebView. The imprint HTML is split with a limit of 50000 and each
 * slice is wrapped in the styled body at a fixed ratio of 1. The pages, the size and the measured
 * screen-point ratio then go to the view, which is activated before the controller reports ready.
 */
using System.Collections.Generic;
using com.seldelix.reader.webview;
using UnityEngine;
using com.next.nguiextensions;

namespace com.seldelix.reader.presentation.imprint
{

    public class TBImprintViewControllerPowerUI : TBImprintViewControllerBase {

        [SerializeField]
        protected PowerUIWebView webView;

        /// <summary>
        /// Toggles the web view component, not its GameObject.
        /// </summary>
        public override void ShowImprint(bool show) {
            webView.enabled = show;
        }

        protected override void initializeWebView()
        {
	        Vector2 webViewScreenPointsPerNGUIScreenPoint = NGUIToolsX.GetScreenPixelsPerNGUIPoint(webView.transform.parent.gameObject);

	        var webViewPixelsPerNGUIPixel = 1;


			// split text to avoid rendering problems
	        List<string> htmlPages = new List<string>();
	        var imprintSliceTexts = imprintText.SplitHTML(50000);
	        foreach (var imprintSliceText in imprintSliceTexts)
	        {
		        // Only Content is kept, so the font-face rule returned in RawStyle never reaches
		        // the view.
		        var imprintData = prepareImprintHtml(imprintSliceText, 1f);
		        htmlPages.Add(imprintData.Content);
	        }

	        webView.SetData(htmlPages.ToArray(), _width, _height, webViewPixelsPerNGUIPixel, webViewScreenPointsPerNGUIScreenPoint);

            webView.gameObject.SetActive(true);

            FireOnControllerReady();
            
        }

    }

}
