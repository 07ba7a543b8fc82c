/*
 * Slides popup content open or closed inside a UIContent list by tweening the list's Anchor up or
 * down by the content's height, one transition at a time. Requests that arrive during a transition
 * are stored as TweenData, and the AdjustHeight coroutine starts the next one once the current
 * transition has finished. The finish callbacks restore the moved transforms, fire
 * OnOpenTweenFinished or OnCloseTweenFinished, and run the content's OnFinish hook.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.seldelix.reader.presentation.popup
{

		/// <summary>
		/// A transition request saved while another transition runs, replayed later by
		/// AdjustHeight.
		/// </summary>
		internal class TweenData
		{

				public GameObject Button;
				public UIContent Cont;
				public TBPopupTweenContent TweenContent;
				public float TweenTime;
		}
	
		public class TBPopupTweener : MonoBehaviour
		{
				public float TweenTime;
				public Action<TBPopupTweenContent> OnOpenTweenFinished = null;
				public Action<TBPopupTweenContent> OnCloseTweenFinished = null;
				private Queue<TweenData> outStandingTweens = new Queue<TweenData>();
				private UIContent uiContent;
				/// <summary>
				/// State of the running transition, read again by the finish callbacks; tweening
				/// holds off a second transition until they have run.
				/// </summary>
				private Transform origParent;
				private TBPopupTweenContent tweenContent;
				private bool tweening = false;
				
				void Start()
				{
						StartCoroutine("AdjustHeight");
				}
    
				/// <summary>
				/// Adds a TBPopupTweenContent when the object has none, so any GameObject can be
				/// tweened with the default hooks.
				/// </summary>
				public void StartTransition(GameObject button, UIContent cont, GameObject tweenContent)
				{
						TBPopupTweenContent popcontent = tweenContent.GetComponent<TBPopupTweenContent>();
						if (popcontent == null) {
								popcontent = tweenContent.AddComponent<TBPopupTweenContent>();
						}
		
						StartTransition(button, cont, popcontent);
				}
		
				public void StartTransition(GameObject button, UIContent cont, TBPopupTweenContent tweenContent)
				{
						StartTransition(button, cont, tweenContent, TweenTime);
				}

				public void StartTransition(GameObject button, UIContent cont, TBPopupTweenContent tweenContent, float tweenTime)
				{
						if (!tweening)
								PerformTransition(button, cont, tweenContent, tweenTime);
						else {
								TweenData td = new TweenData();
								td.Cont = cont;
								td.Button = button;
								td.TweenContent = tweenContent;
								td.TweenTime = tweenTime;
								if (!outStandingTweens.Contains(td))
										this.outStandingTweens.Enqueue(td);
						}
				}
		
				private void PerformTransition(GameObject button, UIContent cont, TBPopupTweenContent tweenContent, float tweenTime)
				{

						tweening = true;
						this.tweenContent = tweenContent;
						this.uiContent = cont;

						// Entries after the button are moved next to the Anchor, so only the
						// entries up to and including the button move with it. If the button is
						// not in Entries, IndexOf returns -1 and every entry is detached.
						for (int x = cont.Entries.IndexOf(button) + 1; x < cont.Entries.Count; x++) {
								cont.Entries[x].transform.parent = cont.Anchor.transform.parent;
						}

						Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.tweenContent.transform, true);
						// Full height of the content: an extents.y of 40 gives 80 units. It is
						// measured before the content is reparented.
						float contentHeight = bounds.extents.y * 2f;

						origParent = this.tweenContent.transform.parent;
						this.tweenContent.transform.parent = this.tweenContent.transform.parent.parent;

						// Inactive content means open, and the Anchor rises by the content's
						// height. Active content is hidden at once and the Anchor drops by the
						// same amount. Each finish delegate is added as one-shot, so it fires only
						// for this tween.
						if (!this.tweenContent.gameObject.activeSelf) {
								TweenPosition tp = TweenPosition.Begin(cont.Anchor, tweenTime, new Vector3(cont.Anchor.transform.localPosition.x , cont.Anchor.transform.localPosition.y + contentHeight, cont.Anchor.transform.localPosition.z));
								EventDelegate.Add(tp.onFinished, new EventDelegate.Callback(OpenTweenFinished), true);
			
								tweenContent.OnStart(TBPopupTweenDir.Open);
						} else {
								this.tweenContent.gameObject.SetActive(false);
								TweenPosition tp = TweenPosition.Begin(cont.Anchor, tweenTime, new Vector3(cont.Anchor.transform.localPosition.x , cont.Anchor.transform.localPosition.y - contentHeight, cont.Anchor.transform.localPosition.z));
								EventDelegate.Add(tp.onFinished, new EventDelegate.Callback(CloseTweenFinished), true);
			
								tweenContent.OnStart(TBPopupTweenDir.Close);
						}
				}

				private IEnumerator AdjustHeight()
				{
						while (true) {
								// Every 0.01 s it sends Refresh up the hierarchy. When idle, it
								// starts at most one queued transition and drops requests whose
								// content has been destroyed.
								yield return new WaitForSeconds(0.01f);
								SendMessageUpwards("Refresh");
								
								if (!tweening && outStandingTweens.Count > 0) {
										TweenData t = outStandingTweens.Dequeue();
										if (t.TweenContent != null)
												PerformTransition(t.Button, t.Cont, t.TweenContent, t.TweenTime);
								}
						}
				}

				private void OpenTweenFinished()
				{
						tweenContent.transform.parent = origParent;
		
						for (int x=0; x < uiContent.Entries.Count; x++) {
								uiContent.Entries[x].transform.parent = uiContent.Anchor.transform;
						}

						if (OnOpenTweenFinished != null)
								OnOpenTweenFinished(tweenContent);
						tweenContent.OnFinish(TBPopupTweenDir.Open);
						// Clearing tweening after both callbacks means a StartTransition made
						// inside them is queued instead of run at once.
						tweening = false;
				
				}
		
				private void CloseTweenFinished()
				{
						tweenContent.transform.parent = origParent;
		
						for (int x=0; x < uiContent.Entries.Count; x++) {
								// Every entry goes back under the Anchor, not only the ones that
								// were detached.
								uiContent.Entries[x].transform.parent = uiContent.Anchor.transform;
						}

						if (OnCloseTweenFinished != null)
								OnCloseTweenFinished(tweenContent);
						tweenContent.OnFinish(TBPopupTweenDir.Close);
						tweening = false;
				}
		
				public bool IsTweening()
				{
						return tweening;
				}
		}
}
