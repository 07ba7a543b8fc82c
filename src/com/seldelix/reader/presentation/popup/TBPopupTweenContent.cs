/*
 * Base hooks for content tweened by TBPopupTweener; by default, finishing an open activates the
 * object and finishing a close deactivates it.
 */
using UnityEngine;

namespace com.seldelix.reader.presentation.popup {
    [RequireComponent (typeof (UIWidget))]
    public class TBPopupTweenContent : MonoBehaviour {

        public float TweenTime;

        public virtual void OnStart(TBPopupTweenDir dir) {

        }

        public virtual void OnFinish(TBPopupTweenDir dir) {
            if (dir == TBPopupTweenDir.Open)
                gameObject.SetActive(true);
            else
                gameObject.SetActive(false);
        }
    }
}
