/*
 * Adds pull-to-refresh to the NGUI scroll view on the same GameObject. Each frame, Update measures
 * how far the view has been pulled below its saved start position. While a touch or the left mouse
 * button is held, checkRanges turns that offset into an arrow indicator that is hidden, rotating
 * or flipped. When the drag ends, OnRelese either fires StartRefreshing and shows a spinner, or
 * springs the view back. The owner must then call OnFinishedLoading or OnFinishedLoadingFailed to
 * clear the refresh flags and let the SpringPanel return the view.
 */
using System;
using UnityEngine;

public class PullToRefreshHandler : MonoBehaviour
{
	/// <summary>
	/// Invoked from OnRelese at most once per refresh; isRefreshing blocks repeats until
	/// OnFinishedLoading.
	/// </summary>
	public Action StartRefreshing;
	public float IndicatorOffset=-25f;
	public int MaxPullOffset=150;
	private Vector3 startScrollViewPosition=Vector3.zero;
	public UnityEngine.GameObject SpinnerPrefab;
	public UnityEngine.GameObject ArrowPrefab;
	private GameObject pullToRefreshIndicatorContainer;
	private GameObject spinnerGO;
	private GameObject arrowGO;
	private UIScrollView scrollView;
	private UICenterOnTarget mCenterOnTarget;
	private float lastScrollOffset=-1f;
	private PullToRefreshHandler.indicatorDisplayState currentIndicatorDisplayState;
	/// <summary>
	/// Each range is (lower, upper] in scroll-offset units, as tested by isInRange; offset 80 falls
	/// in this range, not the rotate range.
	/// </summary>
	public Vector2 DisplayPullIndicatorRange=new Vector2(10f,80f);
	public Vector2 RotatePullIndicatoRange=new Vector2(80f,140f);
	public Vector2 RefreshOnReleseRange=new Vector2(140f,150f);
	private bool scrollBack;
	private bool readyToRefresh;
	private bool isRefreshing;
	private bool pullToRefreshUIVisible;
	private SpringPanel springComponent;
	private enum indicatorDisplayState
	{
		Spinner,
		Arrow,
		Nothing
	}
	private void Awake()
	{
		scrollView=GetComponent<UIScrollView>();
		scrollView.onDragFinished+=OnRelese;
		// The start position must be captured before any drag moves the view, because every offset
		// is measured against it.
		saveStartScrollViewPosition(scrollView.gameObject);
		pullToRefreshIndicatorContainer=NGUITools.AddChildToParentGameObject(scrollView.gameObject,new GameObject());
		pullToRefreshIndicatorContainer.name="PullToRefreshIndicator";
		UIWidget uIWidget=NGUITools.AddMissingComponent<UIWidget>(pullToRefreshIndicatorContainer);
		uIWidget.height=MaxPullOffset;
		uIWidget.width=Screen.width;
		spinnerGO=NGUITools.AddChild(pullToRefreshIndicatorContainer,SpinnerPrefab);
		arrowGO=NGUITools.AddChild(pullToRefreshIndicatorContainer,ArrowPrefab);
		spinnerGO.transform.localPosition=new Vector3(0f,spinnerGO.transform.localPosition.y+this.IndicatorOffset,0f);
		arrowGO.transform.localPosition=new Vector3(0f,arrowGO.transform.localPosition.x+this.IndicatorOffset,0f);
		// The field starts as Spinner (the enum's zero value), so this call is not skipped by the
		// same-state check and both indicators begin hidden.
		SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Nothing);
		springComponent=NGUITools.AddMissingComponent<SpringPanel>(base.gameObject);
		// The spring stays off until scrollToTop or OnFinishedLoading needs it, so it does not
		// pull against the first drag.
		springComponent.enabled=false;
	}
	private void saveStartScrollViewPosition(GameObject scrollview)
	{
		startScrollViewPosition=scrollview.transform.localPosition;
	}
	private void OnDestroy()
	{
		GetComponent<UIScrollView>().onDragFinished-=OnRelese;
	}
	private void OnRelese()
	{
		if(readyToRefresh)
		{
			springComponent.target=startScrollViewPosition;
			SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Spinner);
			if(StartRefreshing!=null&&!isRefreshing)
			{
				isRefreshing=true;
				StartRefreshing();
			}
		}
		else if(pullToRefreshUIVisible)
		{
			scrollToTop();
			pullToRefreshUIVisible=false;
		}
	}
	private void scrollToTop()
	{
		springComponent.target=startScrollViewPosition;
		springComponent.enabled=true;
	}
	private void setScrollDragEffect(UIScrollView.DragEffect dragEffect)
	{
		if(scrollView.dragEffect!=dragEffect)
		{
			scrollView.dragEffect=dragEffect;
		}
	}
	private void Update()
	{
		float y=getScrollingOffset().y;
		// Places the container centre above the clip region's top edge: half the clip height plus
		// MaxPullOffset/2, which is integer division, so 150 gives 75.
		pullToRefreshIndicatorContainer.transform.localPosition=new Vector3(0f,scrollView.panel.baseClipRegion.w/2f+MaxPullOffset/2,0f);
		if(isUserInteracting)
		{
			// A non-negative offset means the view is pulled past its start. Momentum without
			// spring lets it go there, and an unchanged offset skips checkRanges.
			if(lastScrollOffset!=y && y>=0f)
			{
				lastScrollOffset=y;
				setScrollDragEffect(UIScrollView.DragEffect.Momentum);
				checkRanges(y);
			}
			else if(y<0f)
			{
				setScrollDragEffect(UIScrollView.DragEffect.MomentumAndSpring);
			}
			// scrollBack holds off the arrow ranges only until the spring launched by
			// OnFinishedLoading has stopped.
			if(!springComponent.enabled && scrollBack)
			{
				scrollBack=false;
			}
			// While a refresh runs, the spring is switched off so it does not fight the user's
			// drag.
			if(isRefreshing && springComponent.enabled)
			{
				springComponent.enabled=false;
			}
		}
		else if(y>=0f && !isRefreshing)
		{
			// With nothing held, the view is pulled back to its start every frame unless a refresh
			// is still running.
			scrollToTop();
		}
	}
	public void OnFinishedLoading()
	{
		pullToRefreshUIVisible=false;
		isRefreshing=false;
		readyToRefresh=false;
		// Re-enables the spring toward the start position that OnRelese or scrollToTop set as
		// target.
		springComponent.enabled=true;
		scrollBack=true;
		SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Nothing);
	}
	public void OnFinishedLoadingFailed()
	{
		OnFinishedLoading();
	}
	
	private void checkRanges(float scrollOffset)
	{
		// Clamps first, so the ranges below never see an offset far past MaxPullOffset.
		this.blockScrollViewOnMaxOffset(scrollOffset);
		if(this.isInRange(this.DisplayPullIndicatorRange,scrollOffset) && !this.scrollBack && !this.isRefreshing)
		{
			this.pullToRefreshUIVisible=true;
			this.readyToRefresh=false;
			this.SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Arrow);
			this.arrowGO.transform.localRotation=Quaternion.Euler(new Vector3(0f,0f,0f));
		}
		else if(this.isInRange(this.RotatePullIndicatoRange,scrollOffset) && !this.scrollBack && !this.isRefreshing)
		{
			this.pullToRefreshUIVisible=true;
			this.readyToRefresh=false;
			this.SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Arrow);
			this.arrowGO.transform.localRotation=Quaternion.Euler(new Vector3(0f,0f,this.getArrowAngleFromPullOffset(this.RotatePullIndicatoRange,scrollOffset)));
		}
		else if(this.isInRange(this.RefreshOnReleseRange,scrollOffset) && !this.isRefreshing)
		{
			this.pullToRefreshUIVisible=true;
			this.readyToRefresh=true;
			this.SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState.Arrow);
			this.arrowGO.transform.localRotation=Quaternion.Euler(new Vector3(0f,0f,180f));
		}
		else
		{
			this.pullToRefreshUIVisible=false;
		}
	}
	private float getArrowAngleFromPullOffset(Vector2 rotateRegion,float pullOffset)
	{
		float result=0f;
		if(this.isInRange(rotateRegion,pullOffset))
		{
			// Maps the range linearly onto 0–180 degrees: for (80,140) the factor is 180/60 = 3,
			// so offset 110 gives (110-80)*3 = 90.
			float num=180f/(rotateRegion.y-rotateRegion.x);
			result=(pullOffset-rotateRegion.x)*num;
		}
		return result;
	}
	private void SetIndicatorDisplayState(PullToRefreshHandler.indicatorDisplayState state)
	{
		if(this.currentIndicatorDisplayState==state)
		{
			return;
		}
		this.currentIndicatorDisplayState=state;
		switch(this.currentIndicatorDisplayState)
		{
		case PullToRefreshHandler.indicatorDisplayState.Spinner:
			if(this.arrowGO.activeSelf)
			{
				this.arrowGO.SetActive(false);
			}
			if(!this.spinnerGO.activeSelf)
			{
				this.spinnerGO.SetActive(true);
			}
			break;
		case PullToRefreshHandler.indicatorDisplayState.Arrow:
			if(!this.arrowGO.activeSelf)
			{
				this.arrowGO.SetActive(true);
			}
			if(this.spinnerGO.activeSelf)
			{
				this.spinnerGO.SetActive(false);
			}
			break;
		case PullToRefreshHandler.indicatorDisplayState.Nothing:
			if(this.arrowGO.activeSelf)
			{
				this.arrowGO.SetActive(false);
			}
			if(this.spinnerGO.activeSelf)
			{
				this.spinnerGO.SetActive(false);
			}
			break;
		default:
			if(this.arrowGO.activeSelf)
			{
				this.arrowGO.SetActive(false);
			}
			if(this.spinnerGO.activeSelf)
			{
				this.spinnerGO.SetActive(false);
			}
			break;
		}
	}
	private Vector3 getScrollingOffset()
	{
		// Positive when the view has moved down from its start, i.e. pulled.
		return this.startScrollViewPosition-this.scrollView.transform.localPosition;
	}
	private bool isInRange(Vector2 displayPullIndicatorRange,float yOffset)
	{
		return yOffset>displayPullIndicatorRange.x && yOffset<=displayPullIndicatorRange.y;
	}
	private bool isUserInteracting
	{
		get
		{
			// True for any touch or a held left mouse button, whether or not it is over this
			// scroll view.
			return Input.touchCount>0 || Input.GetMouseButton(0);
		}
	}
	private void blockScrollViewOnMaxOffset(float scrollOffset)
	{
		if(scrollOffset>this.MaxPullOffset)
		{
			// Pins the y position at -MaxPullOffset, keeping x and z.
			base.gameObject.transform.localPosition=new Vector3(base.gameObject.transform.localPosition.x,-this.MaxPullOffset,base.gameObject.transform.localPosition.z);
		}
	}
}
