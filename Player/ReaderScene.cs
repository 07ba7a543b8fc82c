using com.next.utils;
using com.seldelix.reader.core;
using UnityEngine;

namespace Player
{
	/// <summary>
	/// The reader's part of the app's scene: a UI root with its UI camera, a main camera, a UIAnchor
	/// (whose camera the page flip reads) and under it the Reader on its UIPanel; beside them the
	/// FileStreamHelper the book parser reads through.
	/// </summary>
	public static class ReaderScene
	{
		public static Reader Build()
		{
			// The book parser reads its files through the scene's FileStreamHelper.
			new GameObject("FileStreamHelper").AddComponent<FileStreamHelper>();

			GameObject mainCamera = new GameObject("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>().depth = -1;

			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>().manualHeight = 768;

			GameObject uiCamera = new GameObject("Camera");
			uiCamera.transform.parent = root.transform;
			uiCamera.transform.localScale = Vector3.one;
			Camera camera = uiCamera.AddComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 10f;
			camera.clearFlags = CameraClearFlags.Depth;
			uiCamera.AddComponent<UICamera>();

			GameObject anchor = new GameObject("Anchor");
			anchor.transform.parent = uiCamera.transform;
			anchor.transform.localScale = Vector3.one;
			anchor.AddComponent<UIAnchor>().uiCamera = camera;

			GameObject reader = new GameObject("Reader");
			reader.transform.parent = anchor.transform;
			reader.transform.localScale = Vector3.one;
			reader.AddComponent<UIPanel>();
			return reader.AddComponent<Reader>();
		}

		/// <summary>
		/// LocalizationX with its languages, which the popups and panels read, as the app's scene holds
		/// it; built asleep, so that AddLocalizationX wakes with its languages set.
		/// </summary>
		public static void Localization()
		{
			GameObject loc = new GameObject("LocalizationX");
			loc.SetActive(false);
			loc.AddComponent<LocalizationX>();
			loc.AddComponent<AddLocalizationX>().languages = new[] {
				Resources.Load<TextAsset>("LocalizationX/de"), Resources.Load<TextAsset>("LocalizationX/en"), Resources.Load<TextAsset>("LocalizationX/cn") };
			loc.SetActive(true);
		}
	}
}
