/*
 * Routes NGUI press, drag and scroll events from a touched object to a UIScrollView.
 * NMDragPanelContents forwards them to its scroll view but drops drags while its SwipeDetector has
 * locked event sending. NMDragablePanel forwards them only after a mostly horizontal drag has
 * picked the horizontal panel as the receiver.
 */
using UnityEngine;

namespace com.next.nguiextensions {
	[RequireComponent (typeof (SwipeDetector))]
	public class NMDragPanelContents : MonoBehaviour {
		public UIScrollView ScrollView;
		private bool lockEventSending = false;
		private SwipeDetector swipe;
		private static float SWIPE_THRESHOLD = 20f;
		
		private void Start () {
			// An unassigned ScrollView is looked up in the parents, and if it is still null, no
			// event is forwarded.
			if (ScrollView == null) ScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			swipe = GetComponent<SwipeDetector>();
			if (swipe == null) swipe = gameObject.AddComponent<SwipeDetector>();
		}
		
		void OnPress (bool pressed){
			if (pressed) lockEventSending = false;
			if (enabled && NGUITools.GetActive(gameObject) && ScrollView != null) {
				ScrollView.Press(pressed);
			}
		}
		
		void OnDrag (Vector2 delta){	
			// no drags, if event sending is locked
			if(!swipe.EventSendingLocked && ScrollView != null) ScrollView.Drag();
		}
		
		void OnScroll (float delta){
			if (enabled && NGUITools.GetActive(gameObject) && ScrollView != null) ScrollView.Scroll(delta);
		}
	}

	public class NMDragablePanel : MonoBehaviour {
		public UIScrollView HorizontalDraggablePanel;
		
		private UIScrollView curEventReciever;
		
		void OnPress (bool pressed){
			TBLog.LogInfo("Pressed: " + pressed);
			// Until the first horizontal drag, curEventReciever is null and presses are not
			// forwarded.
			if (enabled && NGUITools.GetActive(gameObject) && curEventReciever != null) {
				curEventReciever.Press(pressed);
			}
		}
		
		void OnDrag (Vector2 delta){
			// The dominant axis decides: a delta of (5, 2) picks the horizontal panel, while a
			// vertical drag keeps whatever receiver was chosen before.
			if (System.Math.Abs (delta.x) > System.Math.Abs (delta.y)) {
				curEventReciever = HorizontalDraggablePanel;
				TBLog.LogInfo ("HorizontalDrag: " + delta.x);
			} else {
				TBLog.LogInfo ("VerticalDrag: " + delta.y);
			}
	

			if (enabled && NGUITools.GetActive(gameObject) && curEventReciever != null) curEventReciever.Drag();
		}
		
		void OnScroll (float delta){
			TBLog.LogInfo("OnScroll: " + delta);
	
			if (enabled && NGUITools.GetActive(gameObject) && curEventReciever != null) curEventReciever.Scroll(delta);
			
		}
	}
}
