/*
 * Builds the paint board for the game host: LoadUI instantiates the board prefab under the game
 * panel, hands the config to its PaintGUIController and starts Init. Init loads the overlay
 * picture, initialises PaintDrawer, frees unused assets and then calls the host's callback, while
 * StartGame only reports that loading finished. The overlay texture is kept under a fixed id so
 * OnDestroy can unload it and destroy the texture object.
 */
using UnityEngine;
using System.Collections;
using com.norvibex.games.paint;
using com.next.utils;
using com.seldelix.reader.utils;

namespace com.seldelix.games.shared.doodle {
	public class PaintGame : Game {
		
		const string overlayID = "doodleoverlay";
		private PaintDrawer paintDrawer;
		
		override public void StartGame () {
			Config.GameListener.OnGameFinishedLoading(Config.GameInfo);
		}
		
		
		override public void LoadUI(System.Action onFinishedLoading) {
			TBLog.LogInfo("Create new PaintBoard ...");
		
			GameObject drawboard = (GameObject)Resources.Load("Prefabs/Games/PaintBoard");
	
			GameObject holder = Config.GamePanel.gameObject;

			GameObject go = Object.Instantiate(drawboard) as GameObject;
			
			Transform t = go.transform;
			// Resetting the local transform after parenting puts the board at the panel's origin
			// at unit scale.
			t.parent = holder.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;

			// Workaround for a Unity 4.3.8 bug, or more precisely a missing feature in Unity.
			// The inertiaTensor of all Rigidbodies has to be set to something sensible,
			// because there's no way to define props for Rigidbodies in the layout editor. 		
			var rigidbodies = go.GetComponentsInChildren<Rigidbody>(true);
			foreach (var r in rigidbodies) 
				r.inertiaTensor = Vector3.one;
			
			// The true argument also finds inactive drawers; the first one found is the one used.
			paintDrawer = go.GetComponentsInChildren<PaintDrawer>(true)[0];
			
			PaintGUIController controller = go.GetComponentInChildren<PaintGUIController>();
			// Config is assigned before the board is activated below, so it is in place when the
			// controller's Start reads Config.GameViewPort.
			controller.Config = Config;
			controller.repositionButtons(GetObjectSize());
			
			go.transform.localPosition = new Vector3(go.transform.localPosition.x,go.transform.localPosition.y,Config.GameZPosition);
			
			go.SetActive(true);
			StartCoroutine(Init(onFinishedLoading));
		}


		/// <summary>
		/// The getter casts gameConfig, so it throws if a config of another type was stored.
		/// </summary>
		public PaintConfig Config {
			get {
				return (PaintConfig) gameConfig;
			}
			set {
				gameConfig = value;
			}
		}


		private IEnumerator Init (System.Action onFinished) {
			
			// overlayTex is set on the drawer before paintDrawer.Init runs.
			yield return StartCoroutine(LoadOverlayGraphic(Config.PaintImageFilePath));
			yield return StartCoroutine(paintDrawer.Init());

			Resources.UnloadUnusedAssets();
			yield return new WaitForEndOfFrame();
			onFinished();
		}
		
		private IEnumerator LoadOverlayGraphic (string name) {
			TBLog.LogInfo("LoadOverlayGraphic: "+name);
			
			yield return StartCoroutine (TBTextureLoader.Instance.Co_LoadTexture(overlayID, name, true));
			
			paintDrawer.overlayTex = TBTextureLoader.Instance.GetTextureWithId(overlayID) as Texture2D;
			
			if(paintDrawer.overlayTex != null) {
				TBLog.LogInfo("Texture Loaded: "+name+" w: "+paintDrawer.overlayTex.width + " h: "+paintDrawer.overlayTex.height);
			}else {
				TBLog.LogError("Paint texture loading failed: "+name);
				// The failure is reported to the host; Init still goes on to set up the drawer
				// afterwards.
				Config.GameListener.OnGameLoadingError(Config.GameInfo,"Overlay File Load Error:" + name);
			}
		}
		
		
		void OnDestroy () {
			TBLog.LogInfo("OnDestroyPaint");
			
			TBTextureLoader.Instance.UnloadTexture(overlayID);
			
			Object.Destroy(paintDrawer.overlayTex);
		}
	}
}
