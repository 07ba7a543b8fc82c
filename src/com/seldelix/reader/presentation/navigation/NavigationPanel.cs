using System;
using System.Collections;
using System.IO;
using UnityEngine;
using com.next.utils;
using com.seldelix.reader.presentation.controlpanel;

namespace com.seldelix.reader.presentation.navigation
{
	/// <summary>
	/// The screenshot navigation: a sub control panel with one NavigationItem per page (the page's
	/// screenshot from the book's screenshots folder, named by page index) plus an imprint item.
	/// Choosing an item hands its page index to the selection callback.
	/// </summary>
	public class NavigationPanel:SubControlPanelBase
	{
		public UIPanel Panel;
		public GameObject ItemPrefab;

		public int ItemWidth = 180;
		public float ScreenshotWidth = 128.0f;
		public float ScreenshotHeight = 96.0f;
		public int ItemMargin = 8;

		public int DepthBack = 500;
		public int DepthFront = 550;

		private string screenshotPath;
		private string language;
		private int numberOfPages;
		private bool hasImprint;
		private int currentPage;
		private bool areItemsLocked = true;

		private Action onOpenAnimationFinished = null;
		private Action onCloseAnimationFinished = null;
		private Action<int> onNavigationItemSelected = null;

		public void SetScreenshotPath(string path)
		{
			screenshotPath = path;
		}

		public void SetNumberOfPages(int pages, bool hasImprint)
		{
			numberOfPages = pages;
			this.hasImprint = hasImprint;
		}

		public void SetNumberOfCurrentPage(int page)
		{
			currentPage = page;
		}

		/// <summary>
		/// A book may keep its screenshots per language in screenshots/&lt;language&gt;; otherwise the
		/// shared folder is used.
		/// </summary>
		public void SetLanguage(string language)
		{
			this.language = language;
		}

		public void OnOpenAnimationFinished(Action animationFinished)
		{
			onOpenAnimationFinished = animationFinished;
		}

		public void OnCloseAnimationFinised(Action animationFinished)
		{
			onCloseAnimationFinished = animationFinished;
		}

		public void OnNavigationItemSelected(Action<int> itemSelected)
		{
			onNavigationItemSelected = itemSelected;
		}

		/// <summary>
		/// Lays the panel out in the view port, adds the items and slides it in.
		/// </summary>
		public void OpenAnimated(Rect viewPort)
		{
			updatePositionAndSize(viewPort);
			createTweenPosition(viewPort);
			Panel.depth = DepthBack;
			createItems();
			tweenPosition.Play(true);
			EventDelegate.Add(tweenPosition.onFinished, opened, true);
		}

		/// <summary>
		/// Slides the panel out; the close callback runs, then the panel is destroyed.
		/// </summary>
		public void CloseAnimated()
		{
			Panel.depth = DepthBack;
			areItemsLocked = true;
			tweenPosition.Play(false);
			EventDelegate.Add(tweenPosition.onFinished, closed, true);
		}

		private void createItems()
		{
			int count = numberOfPages + (hasImprint ? 1 : 0);
			for (int position = 0; position < count; position++) {
				var item = NGUITools.AddChild(gameObject, ItemPrefab).GetComponent<NavigationItem>();
				item.name = "NavigationItem" + position;
				item.transform.localPosition = new Vector3(-Background.width / 2 + ItemWidth * (position + 0.5f), Background.transform.localPosition.y, Background.transform.localPosition.z - 0.5f);
				item.Init(ItemWidth, ScreenshotWidth, ScreenshotHeight, ItemMargin);
				item.UpdatePositionAndSize();
				item.SetClickMethod(itemClicked, position);
				item.Button.IsSelected = position == currentPage;
				if (position == numberOfPages) {
					item.SetLabelText(ReaderLoca.READER_NAVIGATION_PANEL_IMPRINT_TEXT);
				} else {
					StartCoroutine(loadScreenshot(item, position));
				}
			}
		}

		private IEnumerator loadScreenshot(NavigationItem item, int position)
		{
			string file = position + ".png";
			string path = Path.Combine(Path.Combine(screenshotPath, language ?? ""), file);
			if (!File.Exists(path)) {
				path = Path.Combine(screenshotPath, file);
			}
			WWW www = new WWW(TBUtils.prepareFilePath(path));
			yield return www;
			if (!string.IsNullOrEmpty(www.error)) {
				TBLog.LogWarning("NavigationPanel: no screenshot " + path + ": " + www.error);
			}
			if (item != null) {
				item.SetTexture(string.IsNullOrEmpty(www.error) ? www.texture : null);
			}
		}

		private void itemClicked(int position)
		{
			if (!areItemsLocked && onNavigationItemSelected != null) {
				onNavigationItemSelected(position);
			}
		}

		private void opened()
		{
			Panel.depth = DepthFront;
			areItemsLocked = false;
			if (onOpenAnimationFinished != null) {
				onOpenAnimationFinished();
			}
		}

		private void closed()
		{
			if (onCloseAnimationFinished != null) {
				onCloseAnimationFinished();
			}
			Destroy(gameObject);
		}
	}
}
