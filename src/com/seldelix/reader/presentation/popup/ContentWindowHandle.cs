/*
 * Holds the data that ties a popup's view model to its parent object and view controller.
 * PopupHandle adds queue, priority and stacking data, and calls its done callback when the view
 * model is confirmed or rejected.
 */
using com.next.nguiextensions;
using System;
using UnityEngine;

namespace com.seldelix.reader.presentation.popup
{
	[Serializable]
    public class PopupHandle : ContentWindowHandle
	{
		public readonly PopupQueue Queue;
		public readonly int Priority;
		public readonly bool Stackable;

		private Action<PopupHandle> OnDone;

		public bool BlockRemovingFromQueue = false;

		public PopupHandle(PopupViewModel viewmodel, GameObject go, int priority, bool stackable, PopupQueue queue, Action<PopupHandle> onDone)
			: base(viewmodel, go)
		{
			Queue = queue;
			Priority = priority;
			Stackable = stackable;
			OnDone = onDone;
			// Both outcomes route to OnDone, so the callback runs on every confirm or reject
			// event.
			viewmodel.OnConfirmation += OnDoneCore;
			viewmodel.OnRejection += OnDoneCore;
		}

		private void OnDoneCore()
		{
			OnDone(this);
		}
	}

	public class ContentWindowHandle
	{
		public readonly GameObject Parent;
		public readonly PopupViewModel ViewModel;

		public TBMultiPopupViewController View;
		public int StackHeight;

		public ContentWindowHandle(PopupViewModel viewmodel, GameObject parent)
		{
			ViewModel = viewmodel;
            Parent = parent;
		}
	}
}
