using System.Collections;
using System.Collections.Generic;
using com.next.utils;
using com.seldelix.reader.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.pageflip
{
	/// <summary>
	/// Runs one page flip of a TBPageFlipConfig: onFlipStart, onFlipMiddle (the reader swaps and loads
	/// the layouts), a pause until ResumePageCurlAnimation, then the new page, window box and textblade,
	/// built at LOAD_NEXT_LAYOUT_X_POSITION, come into place, the curl runs and onFlipFinish is called.
	/// </summary>
	public class TBPageFlip : MonoSingleton<TBPageFlip>
	{
		private bool layoutLoaded;
		private bool curlFinished;

		public void FlipPageWithConfig(TBPageFlipConfig config)
		{
			StartCoroutine(flip(config));
		}

		/// <summary>
		/// Called by the reader once the new layout has loaded.
		/// </summary>
		public void ResumePageCurlAnimation()
		{
			layoutLoaded = true;
		}

		private IEnumerator flip(TBPageFlipConfig config)
		{
			layoutLoaded = false;
			if (config.onFlipStart != null) { config.onFlipStart(); }

			TBPageFlipMask mask = null;
			if (config.animation != PageFlipAnimation.None) {
				mask = createMask(config);
			}

			if (config.onFlipMiddle != null) { config.onFlipMiddle(); }
			while (!layoutLoaded) {
				yield return null;
			}

			moveIntoPlace(config.nextLayout != null ? config.nextLayout.LayoutParent : null);
			moveIntoPlace(config.nextWindowBox != null ? config.nextWindowBox.LayoutParent : null);
			moveIntoPlace(config.nextTextblade != null ? config.nextTextblade.gameObject : null);

			if (mask != null) {
				curlFinished = false;
				mask.DidFinishAnimation += onCurlFinished;
				if (config.flipForward) {
					mask.FlipToNextPage();
				} else {
					mask.FlipToPrevPage();
				}
				while (!curlFinished) {
					yield return null;
				}
				Destroy(mask.gameObject);
			}

			if (config.onFlipFinish != null) { config.onFlipFinish(); }
		}

		/// <summary>
		/// The curl mask and the turning page (page 3) sit in front of the reader camera, one page wide.
		/// </summary>
		private TBPageFlipMask createMask(TBPageFlipConfig config)
		{
			GameObject maskObject = new GameObject("PageFlipMask");
			maskObject.transform.parent = transform;
			if (config.readerCam != null) {
				maskObject.transform.position = config.readerCam.transform.position + config.readerCam.transform.forward;
			}
			GameObject page3 = new GameObject("PageFlipPage3");
			page3.transform.parent = maskObject.transform;

			TBPageFlipMask mask = maskObject.AddComponent<TBPageFlipMask>();
			mask.Init(config.viewPort.width, page3, new List<GameObject>(), true);
			mask.ResetAnimation(config.flipForward);
			return mask;
		}

		private void onCurlFinished()
		{
			curlFinished = true;
		}

		private static void moveIntoPlace(GameObject go)
		{
			if (go == null) {
				return;
			}
			Vector3 pos = go.transform.localPosition;
			go.transform.localPosition = new Vector3(pos.x - TBConst.LOAD_NEXT_LAYOUT_X_POSITION, pos.y, pos.z);
		}
	}
}
