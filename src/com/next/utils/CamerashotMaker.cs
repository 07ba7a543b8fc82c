/*
 * Renders a game object through a hidden, disabled copy of the main camera into a new
 * RenderTexture. Each public entry point first stores the main camera, the target object and the
 * shot size in fields, because getRenderTexture and createCamerashotCamera read those fields
 * rather than parameters. The ScreenableObject path can move the object off screen and then waits
 * for it to report ready through a callback. A coroutine then renders at end of frame, wraps the
 * texture in a Screenshot child of the returned parent and hands it to the caller. One camera
 * object is reused across shots until a clean-up method destroys it.
 */
using System;
using System.Collections;
using com.seldelix.reader.core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace com.next.utils
{
    public class CamerashotMaker : MonoSingleton<CamerashotMaker> {

        /// <summary>
        /// X coordinate for off-screen shots: the object is moved here and the shot camera is
        /// placed at the same X.
        /// </summary>
        private const float SCREENSHOT_X_POSITION = 2000f;

        /// <summary>
        /// Sentinel meaning the camera keeps the object's own position; createCamerashotCamera
        /// checks it by equality.
        /// </summary>
        private const float INVALID_X_POS = float.MaxValue;

        /// <summary>
        /// These fields are overwritten on every shot and read by the helper methods, so they must
        /// be set before getRenderTexture or createCamerashotCamera runs.
        /// </summary>
        private Vector2 camerashotSize;
        private Camera mainCamera;
        private Camera camerashotCamera;

        private GameObject gameObjectToTakeCamerashotOf;
        public CamerashotMaker() { }

        /// <summary>
        /// Renders at the object's own position and returns the texture straight away. The texture
        /// stays as the shot camera's target, so cleanUpIncludingRenderTexture destroys it while
        /// cleanUpExcludingRenderTexture leaves it to the caller.
        /// </summary>
        public RenderTexture TakeCamerashot(Camera mainCamera, GameObject gameObjectToTakeCamerashotOf, Vector2 camerashotSize, bool useNGUIManualHeight) {
            return takeCamerashot(mainCamera, gameObjectToTakeCamerashotOf, camerashotSize, INVALID_X_POS, useNGUIManualHeight);
        }

        /// <summary>
        /// The result arrives through OnTextureCreated via the CamerashotCamera component, not as a
        /// return value; the render texture is created and destroyed within this call.
        /// </summary>
        public void TakeCamerashotIntoTexture ( Camera mainCamera, GameObject gameObjectToTakeCamerashotOf, Vector2 camerashotSize, bool useNGUIManualHeight, Action<Texture2D> OnTextureCreated ) {
            this.mainCamera = mainCamera;
            this.gameObjectToTakeCamerashotOf = gameObjectToTakeCamerashotOf;
            this.camerashotSize = camerashotSize;

            RenderTexture renderTexture = getRenderTexture();
            createCamerashotCamera(INVALID_X_POS, useNGUIManualHeight);

            camerashotCamera.targetTexture = renderTexture;

            // The camera object is reused, so GetOrAddComponent returns the same component and
            // each call replaces the previous callback.
            CamerashotCamera camCamerashot = camerashotCamera.GetOrAddComponent<CamerashotCamera>();
            camCamerashot.CreateTexFinished = OnTextureCreated;

            camerashotCamera.Render();
            // The texture holds the copy now, so the render texture is released.
            camerashotCamera.targetTexture = null;
            Object.Destroy(renderTexture);
        }

        /// <summary>
        /// Moves the gameobject to x 2000 and renders Camerashot into RenderTexture.
        /// Returns Screenshot (a Texture2D updated to GPU) in the ononShotFinished Action
        /// <see cref="TakeCamerashotInPlaceUsingNGUIHeight"/> for the method behaving not rendering it's position to x 2000.
        /// </summary>
        public void TakeCamerashotOffScreenUsingNGUIHeight(Camera mainCamera, ScreenableObject screenableObject, Action<Screenshot> onShotFinished) {
            prepareAndTakeCamerashot(mainCamera, screenableObject, onShotFinished, true, true);
        }

        /// <summary>
        /// Renders camerashot at initial position.
        /// <see cref="TakeCamerashotOffScreenUsingNGUIHeight"/> for the method that renders the given screenableObject off screen.
        /// </summary>
        public void TakeCamerashotInPlaceUsingNGUIHeight(Camera mainCamera, ScreenableObject screenableObject, Action<Screenshot> onShotFinished) {
            prepareAndTakeCamerashot(mainCamera, screenableObject, onShotFinished, false, true);           
        }

        /// <summary>
        /// When offScreen is set, the object is moved to X 2000 before preparation starts; the rest
        /// continues in the callback, which receives the parent that the Screenshot will be
        /// attached to.
        /// </summary>
        private void prepareAndTakeCamerashot(Camera mainCamera, ScreenableObject screenableObject, Action<Screenshot> onShotFinished, bool offScreen, bool useNGUIManualHeight) {
            if(offScreen) {
                screenableObject.MoveToXPosition(SCREENSHOT_X_POSITION);
            }

            screenableObject.PrepareForScreenshot((parent) => {
                finishedPreparingScreenableObject(mainCamera, screenableObject, parent, onShotFinished, offScreen, useNGUIManualHeight);
            });
        }

        private void finishedPreparingScreenableObject(Camera mainCamera, ScreenableObject screenableObject, GameObject parentObject, Action<Screenshot> onShotFinished, bool offScreen, bool useNGUIManualHeight) {
            // A null callback aborts with a warning before any texture or camera is created.
            if (onShotFinished != null) {
                StartCoroutine(Co_Shot(mainCamera, screenableObject, parentObject, onShotFinished, offScreen, useNGUIManualHeight));
            }
            else {
                TBLog.LogWarning("Aborting screenshot because onFinished was null!");
            }        
        }

        private IEnumerator Co_Shot(Camera mainCamera, ScreenableObject screenableObject, GameObject parentObject, Action<Screenshot> onShotFinished, bool offScreen, bool useNGUIManualHeight) {
            // Resumes after this frame has rendered, so the shot is taken after the frame in which
            // preparation finished.
            yield return new WaitForEndOfFrame();

            // For example, an off-screen shot passes 2000 and the camera is moved to that X; an
            // in-place shot passes the sentinel and the camera stays at the object's position.
            float screenshotXPosition = offScreen ? SCREENSHOT_X_POSITION : INVALID_X_POS;
            RenderTexture rt = takeCamerashot(mainCamera, parentObject, screenableObject.GetObjectSize(), screenshotXPosition, useNGUIManualHeight);

            yield return new WaitForEndOfFrame();

            // The Screenshot is added under the parent from PrepareForScreenshot and takes
            // ownership of the render texture through Init before the caller receives it.
            Screenshot screenshot = NGUITools.AddChild<Screenshot>(parentObject);
            screenshot.Init(rt, screenableObject);
            onShotFinished(screenshot);
        }

        private RenderTexture takeCamerashot(Camera mainCamera, GameObject gameObjectToTakeCamerashotOf, Vector2 camerashotSize, float xPosition, bool useNGUIManualHeight) {
            this.mainCamera = mainCamera;
            this.camerashotSize = camerashotSize;
            this.gameObjectToTakeCamerashotOf = gameObjectToTakeCamerashotOf;

            return doOneShotRenderingIntoTexture(xPosition, useNGUIManualHeight);
        }

        /// <summary>
        /// Moves camerashotCamera out of the way and renders size specified by camerashotSize.
        /// </summary>
        private RenderTexture doOneShotRenderingIntoTexture(float xPosition, bool useNGUIManualHeight) {
            // Both the texture size and the camera's orthographic size come from camerashotSize.
            RenderTexture renderTexture = getRenderTexture();
            createCamerashotCamera(xPosition, useNGUIManualHeight);

            camerashotCamera.targetTexture = renderTexture;

            // The camera was disabled in createCamerashotCamera, so it draws only on this explicit
            // call and not every frame.
            camerashotCamera.Render();

            return renderTexture;
        }

        private RenderTexture getRenderTexture() {
            // Sizes are truncated to int: a size of 300.7 by 200.2 gives a 300 by 200 texture with
            // a 24-bit depth buffer.
            RenderTexture renderTexture = new RenderTexture((int)camerashotSize.x, (int)camerashotSize.y, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
                
            renderTexture.antiAliasing = 1;
            renderTexture.anisoLevel = 0;
            renderTexture.wrapMode = TextureWrapMode.Clamp;
            renderTexture.useMipMap = false;
            renderTexture.filterMode = FilterMode.Bilinear;

            return renderTexture;
        }

        private void createCamerashotCamera(float xPosition, bool useNGUIManualHeight) {
            // The camera object is created once and reused until destroyScreenshotCamera clears
            // the field.
            if (camerashotCamera == null) {
                GameObject cameraGO = new GameObject("ScreenshotCamera");
                camerashotCamera = cameraGO.AddComponent<Camera>();
            }
            camerashotCamera.enabled = false;
            // CopyFrom resets every setting from the main camera on each shot, so all overrides
            // below must come after it.
            camerashotCamera.CopyFrom(mainCamera);
           
            // One below the main camera's depth, so it sorts before the main camera.
            camerashotCamera.depth--;

            camerashotCamera.backgroundColor = Color.black;
            camerashotCamera.clearFlags = CameraClearFlags.Color;
            camerashotCamera.orthographicSize = getOrthographicSizeForScreenShotCamera(useNGUIManualHeight);

            // Parented to the main camera with unit scale, so the object's localPosition is
            // applied in the main camera's local space without scaling.
            camerashotCamera.transform.parent = mainCamera.transform;
            camerashotCamera.transform.localScale = Vector3.one;
            camerashotCamera.transform.localPosition = gameObjectToTakeCamerashotOf.transform.localPosition;

            // The image effect is found by shader name and attached on every shot.
            camerashotCamera.GetOrAddComponent<ImageEffectBase>().shader = Shader.Find("RemoveAlphaImageEffect");

            // Any value other than the sentinel puts the camera at X 2000 while keeping the
            // object's Y and Z.
            if(xPosition != INVALID_X_POS) {
                Vector3 localPositionToUse = camerashotCamera.transform.localPosition;
                camerashotCamera.transform.localPosition = new Vector3(SCREENSHOT_X_POSITION, localPositionToUse.y, localPositionToUse.z);
            }
        }

        /// <summary>
        /// Divides the shot's pixel height by a reference height: 512 pixels with a manual height
        /// of 1024 gives 0.5, and 384 pixels on a 768-pixel screen also gives 0.5.
        /// </summary>
        private float getOrthographicSizeForScreenShotCamera(bool useNGUIManualHeight) {
            if(useNGUIManualHeight) {
                return camerashotSize.y / Reader.Instance.ReaderRoot.manualHeight;
            }

            return camerashotSize.y / Screen.height;
        }

        /// <summary>
        /// Destroys the camera's current target texture and then the camera; does nothing when no
        /// camera exists.
        /// </summary>
        public void cleanUpIncludingRenderTexture() {
            if (camerashotCamera != null) {
                RenderTexture renderTexture = camerashotCamera.targetTexture;
                Object.Destroy(renderTexture);

                cleanUpExcludingRenderTexture();
            }
        } 

        public void cleanUpExcludingRenderTexture() {
            destroyScreenshotCamera();
        }

        public void destroyScreenshotCamera() {
            // Clearing the field makes the next shot build a new camera object.
            Object.Destroy(camerashotCamera.gameObject);
            camerashotCamera = null;
        }
    }

   
}
