/*
 * Queues popups, shows them on a stack, and coordinates the input blocker and the open and close
 * events around them. QueuePopup shows a handle at once when its queue is open and either no popup
 * is showing or the handle is stackable; otherwise the handle waits in the direct or managed list,
 * sorted by priority. Closing a popup removes it from the stack and runs a frame-delayed coroutine
 * that fires the close events and updates the blocker. That coroutine then tries to show the next
 * queued handle. Content windows use the same prefab setup but skip the queues and the stack, and
 * they do not darken the blocker.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.reader.presentation.utils;

namespace com.seldelix.reader.presentation.popup {
    public class TBPopupManager : MonoSingleton<TBPopupManager> {
        /// <summary>
        /// Same path that ShowPopupUI loads the popup prefab from.
        /// </summary>
        public const string PREFABPATH = "Prefabs/Popup/TBPopupMulti";

        //Sending the blocker to back is co-routine
        public Action OnWillOpenPopup = null;
        public Action OnDidOpenPopup = null;
        public Action OnWillClosePopup = null;
        public Action OnDidClosePopup = null;

        /// <summary>
        /// Managed popups stay queued while this is false. Switching it to true tries to show the
        /// next queued popup, and assigning the current value again does nothing.
        /// </summary>
        public bool ManagedPopupsAllowed {
            get {
                return _ManagedPopupsAllowed;
            }
            set {
                if (value != _ManagedPopupsAllowed) {
                    _ManagedPopupsAllowed = value;
                    if (_ManagedPopupsAllowed) {
                        ShowNextPopupIfPossible();
                    }
                }
            }
        }
        private bool _ManagedPopupsAllowed = false;

        /// <summary>
        /// Waiting handles, each list kept sorted by Priority; currentPopupHandleStack holds the
        /// handles on screen, with the topmost last.
        /// </summary>
        private List<PopupHandle> directPopupQueue = new List<PopupHandle>();
        private List<PopupHandle> managedPopupQueue = new List<PopupHandle>();
        private List<PopupHandle> currentPopupHandleStack = new List<PopupHandle>();

        /// <summary>
        /// Any other queue value falls back to the direct queue.
        /// </summary>
        private List<PopupHandle> GetQueue(PopupQueue queue) {
            switch (queue) {
                case PopupQueue.Direct:
                    return directPopupQueue;
                case PopupQueue.Managed:
                    return managedPopupQueue;
                default:
                    return directPopupQueue;
            }
        }

        protected override void Init() {
            
        }

        /// <summary>
        /// Returns the handle whether the popup is shown now or queued, and gives the handle
        /// HandlePopupDone as its completion callback.
        /// </summary>
        public PopupHandle QueuePopup(PopupViewModel viewmodel, GameObject parent, int priority = 0, PopupQueue queue = PopupQueue.Direct, bool stackable = false) {
            PopupHandle Handle = new PopupHandle(viewmodel, parent, priority, stackable, queue, HandlePopupDone);
            QueuePopup(Handle);
            return Handle;
        }

        private void QueuePopup(PopupHandle handle) {
            bool popupIsShowing = ShowPopupIfPossible(handle);

            if (!popupIsShowing) {
                var queue = GetQueue(handle.Queue);
                queue.Add(handle);
                // Sorts in ascending order, so the lowest Priority value sits at index 0 and is
                // shown next: priorities 5, 1, 3 sort to 1, 3, 5. List.Sort is not stable, so
                // handles with equal priority have no guaranteed order.
                queue.Sort(delegate (PopupHandle h1, PopupHandle h2) {
                    return h1.Priority - h2.Priority;
                });
            }

        }

        /// <summary>
        /// StackHeight is the stack size after the push: the first popup gets 1, and a stackable
        /// popup opened over it gets 2.
        /// </summary>
        private bool ShowPopupIfPossible(PopupHandle handle) {
            if (handle.Queue == PopupQueue.Managed && !ManagedPopupsAllowed)
                return false;
            if (this.currentPopupHandleStack.Count != 0 && !handle.Stackable)
                return false;

            var queue = GetQueue(handle.Queue);
            // The remove matters when the handle comes from ShowNextPopupIfPossible; a new handle
            // is not in the list yet, so nothing is removed.
            queue.Remove(handle);
            this.currentPopupHandleStack.Add(handle);
            handle.StackHeight = this.currentPopupHandleStack.Count;
            this.ShowPopupUI(handle);
            return true;
        }

        public void HandlePopupDone(PopupHandle handle) {
            HandlePopupDone(handle, false);
        }

        /// <summary>
        /// Nothing happens unless the view model closes on confirm and reject or the close is
        /// forced. A handle that is no longer on the stack only logs a warning, so closing the same
        /// popup twice starts only one close coroutine.
        /// </summary>
        public void HandlePopupDone(PopupHandle handle, bool forceClose) {
            if (handle.ViewModel.ClosePopupOnConfirmAndReject || forceClose) {
                if (this.currentPopupHandleStack.Remove(handle)) {
                    TBPopupManager.Instance.StartCoroutine(co_HandlePopupDone(handle, forceClose));
                }
                else {
                    TBLog.LogWarning("STATE_WARNING Popup was already done ...");
                }
            }
        }

        private IEnumerator co_HandlePopupDone(PopupHandle handle, bool forceClose) {
            // Flow input stays blocked during the eight frames in which the close events fire, and
            // it is re-enabled before the popup blocker is updated.
            UserInteractionBlocker.Instance.DisableUserInteractionForInteractionGroup(UserInteractionBlocker.InteractionGroup.Flow);

            if (TBPopupManager.Instance.OnWillClosePopup != null) {
                TBPopupManager.Instance.OnWillClosePopup();
            }

            yield return null;
            yield return null;
            yield return null;
            yield return null;

            if (TBPopupManager.Instance.OnDidClosePopup != null) {
                TBPopupManager.Instance.OnDidClosePopup();
            }

            yield return null;
            yield return null;
            yield return null;
            yield return null;

            UserInteractionBlocker.Instance.EnableUserInteractionForInteractionGroup(UserInteractionBlocker.InteractionGroup.Flow);

            // If popups remain, the darkened blocker moves to the stack height of the new topmost
            // handle.
            if (currentPopupHandleStack.Count == 0) {
                UserInteractionBlocker.Instance.EnableUserInteractionForInteractionGroup(UserInteractionBlocker.InteractionGroup.Popup);
            }
            else {
                UserInteractionBlocker.Instance.DisableUserInteractionForInteractionGroupAndDarken(UserInteractionBlocker.InteractionGroup.Popup);
                UserInteractionBlocker.Instance.SetStackHeight(currentPopupHandleStack[currentPopupHandleStack.Count - 1].StackHeight);
            }

            ShowNextPopupIfPossible();
        }

        /// <summary>
        /// Only the head of one queue is tried. A non-empty direct queue takes precedence, so
        /// managed popups wait until it is empty, and if that head cannot be shown nothing else is
        /// tried.
        /// </summary>
        private void ShowNextPopupIfPossible() {
            if (directPopupQueue.Count > 0)
                ShowPopupIfPossible(directPopupQueue[0]);
            else if (managedPopupQueue.Count > 0 && ManagedPopupsAllowed)
                ShowPopupIfPossible(managedPopupQueue[0]);
        }

        /// <summary>
        /// Content windows are shown immediately with StackHeight -1 and are never placed on the
        /// popup stack.
        /// </summary>
        public TBMultiPopupViewController ShowContentWindow(PopupViewModel viewmodel, GameObject parent) {
            ContentWindowHandle poh = new ContentWindowHandle(viewmodel, parent);
            poh.StackHeight = -1;
            return ShowPopupUI(poh);
        }

        private TBMultiPopupViewController ShowPopupUI(ContentWindowHandle handle) {
            // The prefab is loaded and deactivated once, so each clone starts inactive and is only
            // activated after it is parented, scaled, positioned and rotated under handle.Parent.
            if (this.PopupPrefab == null) {
                this.PopupPrefab = (GameObject)Resources.Load("Prefabs/Popup/TBPopupMulti");
                this.PopupPrefab.SetActive(false);
            }
            
            
            GameObject TBPopup = (GameObject)UnityEngine.Object.Instantiate(this.PopupPrefab);
            TBPopup.transform.parent = handle.Parent.transform;
            TBPopup.transform.localScale = Vector3.one;
            TBPopup.transform.localPosition = Vector3.zero;
            TBPopup.transform.localRotation = UnityEngine.Quaternion.identity;
            TBPopup.SetActive(true);

            TBMultiPopupViewController manager = TBPopup.GetComponent<TBMultiPopupViewController>();
            handle.View = manager;
            manager.Configure(handle);

            // Calls Localize on every component under the new popup that has one;
            // DontRequireReceiver avoids an error when none does.
            TBPopup.BroadcastMessage("Localize", UnityEngine.SendMessageOptions.DontRequireReceiver);

            StartCoroutine(co_ShowPopupUIFlowNotifications());

            // Only queued popups (PopupHandle) darken the blocker and set its stack height;
            // content windows are shown with Show(false).
            if (handle is PopupHandle) {
                UserInteractionBlocker.Instance.DisableUserInteractionForInteractionGroupAndDarken(UserInteractionBlocker.InteractionGroup.Popup);
                UserInteractionBlocker.Instance.SetStackHeight(handle.StackHeight);
                manager.Show(true);
            }
            else {
                manager.Show(false);
            }

            return manager;
        }

        /// <summary>
        /// Flow input is blocked, OnWillOpenPopup fires, OnDidOpenPopup fires four frames later,
        /// and Flow input is re-enabled four frames after that.
        /// </summary>
        private IEnumerator co_ShowPopupUIFlowNotifications() {
            UserInteractionBlocker.Instance.DisableUserInteractionForInteractionGroup(UserInteractionBlocker.InteractionGroup.Flow);

            if (OnWillOpenPopup != null) {
                OnWillOpenPopup();
            }

            yield return null;
            yield return null;
            yield return null;
            yield return null;


            if (OnDidOpenPopup != null) {
                OnDidOpenPopup();
            }

            yield return null;
            yield return null;
            yield return null;
            yield return null;

            UserInteractionBlocker.Instance.EnableUserInteractionForInteractionGroup(UserInteractionBlocker.InteractionGroup.Flow);
        }

        /// <summary>
        /// Cached by the first ShowPopupUI call.
        /// </summary>
        private GameObject PopupPrefab;
    }
}
