/*
 * Builds the app's whole scene in code, in two waves. First the scene-level objects (exception
 * handler, localization, content manager and sharing host) are created and woken. Then the
 * reader's UI root is built, and the alerts, analytics, frame menu and frontend are hung under it
 * while inactive and woken together. Node records each object it creates in the shared sleeping
 * list, and WakeAll activates and empties that list, so those components first awake with their
 * references already assigned. Reachability is pointed at a loopback HTTP listener that answers
 * every request; it is started once and reused through OnlineHost.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.next.backendcommunication;
using com.next.errors;
using com.seldelix.reader.core;
using Finn;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// What the app's Unity scene holds, built in code with its inspector references set
	/// (engine scenes are not written): the reader's part (ReaderScene), and on the same UI root the
	/// app frame: ReaderFrontend with its loading screen, the Finn frame with its settings, imprint,
	/// web view, sharing, mail, link and version parts, the alerts and the Flurry keys; beside them
	/// LocalizationX with its languages, the BookRelatedContentManager and the exception handler.
	/// Objects are built inactive and woken together, as a loaded scene is.
	/// </summary>
	public static class Scene
	{
		/// <summary>The address Reachability probes: a small answer on this machine, so the app is online.</summary>
		public static string OnlineHost;

		/// <summary>
		/// Shared by Node and WakeAll across both waves of Build; because WakeAll empties it, each
		/// listed object is activated once.
		/// </summary>
		static readonly List<GameObject> sleeping = new List<GameObject>();

		public static void Build()
		{
			// Created directly active rather than through Node, so it awakes at once, ahead of
			// every other object built here.
			new GameObject("NMExceptionHandler").AddComponent<NMExceptionHandler>();
			// The first Build starts the local listener and keeps its URL in OnlineHost; a later
			// Build, or a value set beforehand, reuses that URL without starting another listener.
			Reachability.Instance.Hostname = OnlineHost ?? (OnlineHost = StartLocalAnswer());

			ReaderScene.Localization();
			// These two go through Node and wake in the first wave, before any UI below is built.
			Node("BookRelatedContentManager", null).AddComponent<BookRelatedContentManager>();
			Node("UniShare", null).AddComponent<Facebook>();
			WakeAll();

			// ReaderScene.Build makes its objects active without Node, so the reader awakes here,
			// before the frame parts exist.
			Reader reader = ReaderScene.Build();
			UIPanel readerPanel = reader.GetComponent<UIPanel>();
			// The reader's panel starts fully transparent; the same panel is handed to
			// ReaderFrontend below.
			readerPanel.alpha = 0;
			// ReaderScene.Build returns only the Reader, so the UI root is found by walking up its
			// parents (Anchor, Camera, UI Root).
			GameObject root = NGUITools.FindInParents<UIRoot>(reader.gameObject).gameObject;

			GameObject alerts = Node("Alerts", root);
			InfoAlertView alertView = alerts.AddComponent<InfoAlertView>();
			// Two messages share the ErrorSharingMessage type under different keys; all three
			// report through the one InfoAlertView.
			ErrorSharingMessage sharingError = Message<ErrorSharingMessage>(alerts, "SharingError", "SHARING_ERROR", alertView);
			SuccessSharingMessage sharingSuccess = Message<SuccessSharingMessage>(alerts, "SharingSuccess", "SHARING_SUCCESS", alertView);
			ErrorSharingMessage mailError = Message<ErrorSharingMessage>(alerts, "MailError", "MAIL_ERROR", alertView);

			GameObject flurry = Node("FlurryManager", root);
			FlurryDataManager flurryManager = flurry.AddComponent<FlurryDataManager>();
			flurryManager.FlurryAgent = flurry.AddComponent<FlurryAnalyticsAgent>();
			// Data with shown false gives a label-less object holding per-book keys; for example,
			// FLURRY_IOS_KEY yields FLURRY_IOS_KEY_DRAGON, FLURRY_IOS_KEY_PIRATES and
			// FLURRY_IOS_KEY_JUNGLE.
			flurryManager.iOSKey = Data(flurry, "iOSKey", "FLURRY_IOS_KEY", false);
			flurryManager.AndroidKey = Data(flurry, "AndroidKey", "FLURRY_ANDROID_KEY", false);

			// The frame is built before the frontend, whose Frame field takes it.
			FinnFrame frame = Frame(root, sharingError, sharingSuccess, mailError);

			GameObject frontendObject = Node("ReaderFrontend", root);
			ReaderFrontend frontend = frontendObject.AddComponent<ReaderFrontend>();
			// A plain Child rather than a Node, so the loading screen wakes with its parent.
			GameObject loadingScreen = Child("LoadingScreen", frontendObject);
			frontend.LoadingScreen = loadingScreen;
			frontend.LoadingScreenBackground = Child("Background", loadingScreen).AddComponent<UITexture>();
			frontend.Frame = frame;
			frontend.ReaderPanel = readerPanel;
			frontend.FlurryManager = flurryManager;
			// Second wave: activates the alerts, analytics, frame and frontend in the order they
			// were made.
			WakeAll();
		}

		/// <summary>The frame menu: background, book and settings buttons, the hint cloud and the settings container.</summary>
		static FinnFrame Frame(GameObject root, ErrorSharingMessage sharingError, SuccessSharingMessage sharingSuccess, ErrorSharingMessage mailError)
		{
			// Made through Node, so the frame stays inactive while its children are built and
			// wakes only with the second WakeAll.
			GameObject go = Node("Frame", root);
			FinnFrame frame = go.AddComponent<FinnFrame>();
			frame.Background = Child("Background", go).AddComponent<UITexture>();
			frame.BookEntrySprite = Sprite(go, "BookEntry", "book_entry");
			frame.BookButton = Button(go, "BookButton", "Book");
			frame.SettingsButton = Button(go, "SettingsButton", "Settings");
			frame.Cloud = Sprite(go, "Cloud", "cloud");
			// The cloud's text and its OK button are children of the cloud sprite, so hiding the
			// cloud hides both.
			Localized(frame.Cloud.gameObject, "Text", "CLOUD_TEXT");
			frame.OKButton = Button(frame.Cloud.gameObject, "OKButton", "OK");

			GameObject container = Child("Settings", go);
			// Deactivated on its own rather than listed by Node, so WakeAll leaves the settings
			// hidden after the frame wakes.
			container.SetActive(false);
			UIPanel containerPanel = container.AddComponent<UIPanel>();
			SettingsContainer settings = container.AddComponent<SettingsContainer>();
			settings.Panel = containerPanel;
			settings.CloseButton = Button(container, "CloseButton", "Close");
			frame.Settings = settings;

			GameObject page = Child("SettingsPanel", container);
			UIPanel pagePanel = page.AddComponent<UIPanel>();
			settings.Settings = page.AddComponent<SettingsPanel>();
			settings.Settings.Panel = pagePanel;
			// The sound and text toggles start on; the imprint tabs below start off.
			frame.SoundButton = Toggle(page, "SoundButton", "Sound", true);
			frame.TextButton = Toggle(page, "TextButton", "Text", true);
			UIButton languageButton = Button(page, "LanguageButton", "Language");
			// A single LanguageButton is shared by the frame and the settings container.
			LanguageButton language = languageButton.gameObject.AddComponent<LanguageButton>();
			language.Button = languageButton;
			frame.LanguageButton = language;
			settings.LanguageButton = language;
			settings.ShowImprintButton = Button(page, "ImprintButton", "Imprint");
			settings.CartButton = Button(page, "CartButton", "Shop");

			UIButton facebookButton = Button(page, "FacebookButton", "Facebook");
			FacebookSharing facebook = Sharing<FacebookSharing>(facebookButton);
			// Facebook.instance is read here; its component was added and woken in the first wave.
			facebook.FacebookObject = Facebook.instance;
			facebook.AppKey = Data(facebookButton.gameObject, "AppKey", "FACEBOOK_APP_KEY", false);
			facebook.AppSecret = Data(facebookButton.gameObject, "AppSecret", "FACEBOOK_APP_SECRET", false);
			facebook.CallbackURL = Data(facebookButton.gameObject, "CallbackURL", "FACEBOOK_CALLBACK_URL", false);
			facebook.ErrorMessage = sharingError;
			facebook.SucessMessage = sharingSuccess;
			// The Twitter and Google+ components are not kept; only Facebook gets keys and
			// messages.
			Sharing<TwitterSharing>(Button(page, "TwitterButton", "Twitter"));
			Sharing<GooglePlusSharing>(Button(page, "GooglePlusButton", "Google+"));

			UIButton mailButton = Button(page, "MailButton", "Mail");
			Finn.MailComposer mail = mailButton.gameObject.AddComponent<Finn.MailComposer>();
			mail.Button = mailButton;
			mail.Subject = Data(mailButton.gameObject, "Subject", "MAIL_SUBJECT", false);
			mail.Body1 = Data(mailButton.gameObject, "Body1", "MAIL_BODY1", false);
			mail.Body2 = Data(mailButton.gameObject, "Body2", "MAIL_BODY2", false);
			mail.AppStoreLink = Data(mailButton.gameObject, "AppStoreLink", "APPSTORE_LINK", false);
			mail.SharingMessage = mailError;

			UIButton linkButton = Button(page, "WebsiteButton", "Website");
			OpenUrl link = linkButton.gameObject.AddComponent<OpenUrl>();
			link.Button = linkButton;
			link.Link = Data(linkButton.gameObject, "Link", "WEBSITE_LINK", false);

			GameObject version = Child("Version", page);
			UILabel versionLabel = version.AddComponent<UILabel>();
			version.AddComponent<AppVersion>().TextLabel = versionLabel;

			// The imprint page and the web view sit beside the settings page inside the container.
			settings.Imprint = Imprint(container);
			settings.WebView = Child("NativeWebView", container).AddComponent<NativeWebView>();
			return frame;
		}

		/// <summary>The imprint page: three tabs (imprint, privacy, support) over a scroll view.</summary>
		static ImprintPanel Imprint(GameObject container)
		{
			GameObject go = Child("ImprintPanel", container);
			// Inactive on its own, so the imprint stays hidden when the container shows.
			go.SetActive(false);
			UIPanel panel = go.AddComponent<UIPanel>();
			ImprintPanel imprint = go.AddComponent<ImprintPanel>();
			imprint.Panel = panel;
			imprint.CloseButton = Button(go, "CloseButton", "Back");
			imprint.ImprintButton = Toggle(go, "ImprintTab", "Imprint", false);
			imprint.PrivacyButton = Toggle(go, "PrivacyTab", "Privacy", false);
			imprint.SupportButton = Toggle(go, "SupportTab", "Support", false);
			GameObject scroll = Child("ScrollView", go);
			imprint.ScrollPanel = scroll.AddComponent<UIPanel>();
			// SoftClip clips the tab contents to the scroll panel.
			imprint.ScrollPanel.clipping = UIDrawCall.Clipping.SoftClip;
			// Only the imprint text goes through BookRelatedData, with a label, so it can differ
			// per book; privacy and support use one key each. All three contents start hidden.
			imprint.ImprintData = Data(scroll, "ImprintContent", "IMPRINT", true);
			imprint.ImprintContent = imprint.ImprintData.gameObject;
			imprint.ImprintContent.SetActive(false);
			imprint.PrivacyContent = Localized(scroll, "PrivacyContent", "PRIVACY_TEXT").gameObject;
			imprint.PrivacyContent.SetActive(false);
			imprint.SupportContent = Localized(scroll, "SupportContent", "SUPPORT_TEXT").gameObject;
			imprint.SupportContent.SetActive(false);
			return imprint;
		}

		/// <summary>A new object, inactive until WakeAll when it stands at the top of what is built.</summary>
		static GameObject Node(string name, GameObject parent)
		{
			GameObject go = Child(name, parent);
			go.SetActive(false);
			// Only this object is listed; children built under it stay active themselves and awake
			// when it does.
			sleeping.Add(go);
			return go;
		}

		static void WakeAll()
		{
			foreach (GameObject go in sleeping) {
				go.SetActive(true);
			}
			// Clearing the list makes the second wave wake only objects made since the first.
			sleeping.Clear();
		}

		static GameObject Child(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			if (parent != null) {
				go.transform.parent = parent.transform;
				// The new object takes its parent's layer; an object without a parent keeps the
				// default layer. Program.Drag picks its camera by layer.
				go.layer = parent.layer;
			}
			return go;
		}

		static UISprite Sprite(GameObject parent, string name, string spriteName)
		{
			UISprite sprite = Child(name, parent).AddComponent<UISprite>();
			sprite.spriteName = spriteName;
			return sprite;
		}

		static UILabel Label(GameObject parent, string name, string text)
		{
			UILabel label = Child(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		static UILocalize Localized(GameObject parent, string name, string key)
		{
			// The label starts empty; the UILocalize key supplies its text.
			UILocalize localize = Label(parent, name, "").gameObject.AddComponent<UILocalize>();
			localize.key = key;
			return localize;
		}

		static UIButton Button(GameObject parent, string name, string text)
		{
			UISprite sprite = Sprite(parent, name, "button");
			Label(sprite.gameObject, "Label", text);
			UIButton button = sprite.gameObject.AddComponent<UIButton>();
			// The button tweens its own sprite.
			button.tweenTarget = sprite.gameObject;
			return button;
		}

		static UIToggle Toggle(GameObject parent, string name, string text, bool on)
		{
			UISprite sprite = Sprite(parent, name, "toggle");
			Label(sprite.gameObject, "Label", text);
			UIToggle toggle = sprite.gameObject.AddComponent<UIToggle>();
			// The checkmark is a child sprite that the toggle uses as its active sprite.
			toggle.activeSprite = Sprite(sprite.gameObject, "Checkmark", "checkmark");
			toggle.startsActive = on;
			return toggle;
		}

		/// <summary>A BookRelatedData whose keys are KEY_DRAGON, KEY_PIRATES and KEY_JUNGLE; shown ones carry a label.</summary>
		static BookRelatedData Data(GameObject parent, string name, string key, bool shown)
		{
			GameObject go = Child(name, parent);
			if (shown) {
				go.AddComponent<UILabel>();
			}
			// The UILocalize key is left unset here; BookRelatedData receives the localizer and
			// the three per-book keys.
			UILocalize localize = go.AddComponent<UILocalize>();
			BookRelatedData data = go.AddComponent<BookRelatedData>();
			data.Localize = localize;
			// For example, the key MAIL_SUBJECT gives MAIL_SUBJECT_DRAGON, MAIL_SUBJECT_PIRATES
			// and MAIL_SUBJECT_JUNGLE.
			data.DragonBookKey = key + "_DRAGON";
			data.PiratesBookKey = key + "_PIRATES";
			data.JungleBookKey = key + "_JUNGLE";
			return data;
		}

		static T Sharing<T>(UIButton button) where T : Finn.Sharing
		{
			T sharing = button.gameObject.AddComponent<T>();
			sharing.Button = button;
			// Every sharing button's message draws on the same SHARE_TEXT per-book keys.
			sharing.Message = Data(button.gameObject, "Message", "SHARE_TEXT", false);
			return sharing;
		}

		static T Message<T>(GameObject parent, string name, string key, InfoAlertView alertView) where T : MonoBehaviour
		{
			GameObject go = Child(name, parent);
			UILocalize localize = go.AddComponent<UILocalize>();
			localize.key = key;
			T message = go.AddComponent<T>();
			// The message's type decides which fields are set; both types get the same localized
			// text and alert view.
			ErrorSharingMessage error = message as ErrorSharingMessage;
			if (error != null) {
				error.Message = localize;
				error.AlertView = alertView;
			} else {
				SuccessSharingMessage success = message as SuccessSharingMessage;
				success.Message = localize;
				success.AlertView = alertView;
			}
			return message;
		}

		/// <summary>A web server on this machine that answers every request with 200; its address.</summary>
		static string StartLocalAnswer()
		{
			// Binding port 0 makes the OS pick a free loopback port; the probe is stopped at once
			// so that HttpListener can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string url = "http://localhost:" + port + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			// Each request gets an empty 200 response; any exception, such as the one raised when
			// the listener closes, ends the thread.
			Thread thread = new Thread(() => {
				while (listener.IsListening) {
					try {
						HttpListenerContext context = listener.GetContext();
						context.Response.StatusCode = 200;
						context.Response.Close();
					} catch (Exception) {
						return;
					}
				}
			});
			// As a background thread it does not keep the process alive after Main returns.
			thread.IsBackground = true;
			thread.Start();
			return url;
		}
	}
}
