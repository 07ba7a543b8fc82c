/*
 * Plays an error popup's opening animation. When the inward tween starts, the object grows from
 * zero height to its stored scale with the label hidden; when it finishes, the label fades in. The
 * outward direction does nothing.
 */
using UnityEngine;

namespace com.seldelix.reader.presentation.popup
{
	public class TBPopupError : TBPopupTweenContent
	{
		public UILabel ErrorLabel;
		public UILocalizeX ErrorLoca;
		public UISprite Background;

		private Vector3 origScale;

		public override void OnStart(TBPopupTweenDir dir)
		{
			if (dir == TBPopupTweenDir.KOWTOW_IN)
			{
				origScale = transform.localScale;

				// Set init scale
				ErrorLabel.color = new Color(ErrorLabel.color.r, ErrorLabel.color.g, ErrorLabel.color.b, 0f);
				transform.localScale = new Vector3(origScale.x, 0, origScale.y);
				gameObject.SetActive(true);

				TweenScale.Begin(gameObject, TweenTime, origScale);
			}
		}

		public override void OnFinish(TBPopupTweenDir dir)
		{
			if (dir == TBPopupTweenDir.KOWTOW_IN)
			{
				// show label
				TweenColor.Begin(ErrorLabel.gameObject, TweenTime, new Color(ErrorLabel.color.r, ErrorLabel.color.g, ErrorLabel.color.b, 1f));
			}
		}
	}
}
