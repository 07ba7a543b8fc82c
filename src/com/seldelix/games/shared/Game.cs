/*
 * Base for games shown on a panel that can be prepared for a screenshot. The first
 * PrepareForScreenshot call loads the UI through the subclass's LoadUI and passes the panel on
 * when loading finishes; later calls pass it on at once. MoveToXPosition shifts the panel sideways
 * and remembers its previous x. All members read the panel and viewport from gameConfig, so it
 * must be set before any of them is called.
 */
namespace com.seldelix.games.shared {
    using System;
    using UnityEngine;
    using com.next.utils;

    public abstract class Game : MonoBehaviour, ScreenableObject {
        protected GameConfig gameConfig;
        bool initialized = false;
        
        /// <summary>
        /// Stays float.MaxValue until MoveToXPosition first runs, which shows that no position has
        /// been saved yet.
        /// </summary>
        float originalXPosition = float.MaxValue;

        public GameObject GetParent() {
            return gameConfig.GamePanel.gameObject;
        }
        
        public float GetOriginalXPosition() {
            return originalXPosition;
        }

        public abstract void StartGame();
        public abstract void LoadUI( Action onFinishedLoading );

        public void PrepareForScreenshot( Action<GameObject> onFinishedLoading ) {
            if( !initialized ) {
                initialized = true;
                LoadUI( () => gameFinishedLoading( onFinishedLoading ) );
            }
            else {
                onFinishedLoading( gameConfig.GamePanel.gameObject );
            }
        }

        void gameFinishedLoading( Action<GameObject> onFinishedLoading ) {
            onFinishedLoading( gameConfig.GamePanel.gameObject );
        }

        public void MoveToXPosition( float xPosition ) {
            Vector3 pos = gameConfig.GamePanel.gameObject.transform.localPosition;
            originalXPosition = pos.x; 
            gameConfig.GamePanel.gameObject.transform.localPosition = new Vector3(xPosition, pos.y, pos.z);
        }

        public Vector2 GetObjectSize() {
            Vector2 size = new Vector2( gameConfig.GameViewPort.width, gameConfig.GameViewPort.height );
            return size;
        }

    }
}
