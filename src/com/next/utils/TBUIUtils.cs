/*
 * NGUI helpers that load a UIFont prefab from Resources, add a texture widget with an unlit
 * transparent shader, configure alpha, scale, rotation and position tweens, and scale a rect to
 * the UIRoot manual height. The tween getters reuse an existing tween component or add one, then
 * set curve, duration, from and to. They attach a finish callback without starting the tween, and
 * PlayTween restarts a tween from its beginning.
 */
using UnityEngine;

namespace com.next.utils
{
    public class TBUIUtils
    {
        public static string SHADER_UNLIT_TRANSPARENT_COLORED = "Unlit/Transparent Colored";

        public static UIFont loadFont(string _textFontFamilyName)
        {
            // Expects a GameObject prefab at Fonts/<name> that carries a UIFont.
            GameObject go = (GameObject)Resources.Load(TBFileUtils.FONTS_FOLDER + _textFontFamilyName);
            return go.GetComponent<UIFont>();
        }

        public static UITexture AddTextureToGameObject(string textureId, GameObject gameObject)
        {
            UITexture textureView = NGUITools.AddWidget<UITexture>(gameObject);
            // The name is textureId with a [TEXTURE] suffix.
            textureView.name = textureId + "[TEXTURE]";
            textureView.transform.localScale = Vector3.one;
            textureView.shader = Shader.Find(SHADER_UNLIT_TRANSPARENT_COLORED);
            return textureView;
        }

        public static TweenAlpha GetAlphaTweener(GameObject parent, float duration, AnimationCurve animCurve, float startAlpha, float endAlpha, EventDelegate.Callback onFinished)
        {
            TweenAlpha result = parent.GetComponent<TweenAlpha>();
            if (result == null)
            {
                result = parent.AddComponent<TweenAlpha>();
            }
            result.animationCurve = animCurve;
            result.duration = duration;
            result.from = startAlpha;
            result.to = endAlpha;

            // Add keeps callbacks already registered on a reused component, while
            // GetPositionTweener uses Set, which replaces them.
            EventDelegate.Add(result.onFinished, onFinished);

            return result;
        }

        public static TweenScale GetScaleTweener(GameObject parent, float duration, AnimationCurve animCurve, Vector3 startScale, Vector3 endScale, EventDelegate.Callback onFinished)
        {
            TweenScale result = parent.GetComponent<TweenScale>();
            if (result == null)
            {
                result = parent.AddComponent<TweenScale>();
            }
            result.animationCurve = animCurve;
            result.duration = duration;
            result.from = startScale;
            result.to = endScale;

            EventDelegate.Add(result.onFinished, onFinished);


            return result;
        }

        public static TweenRotation GetRotationTweener(GameObject parent, float duration, AnimationCurve animCurve, Vector3 startRotation, Vector3 endRotation, EventDelegate.Callback onFinished)
        {
            // AddMissingComponent gives the same get-or-add behavior as the two methods above.
            var result = NGUITools.AddMissingComponent<TweenRotation>(parent);
            result.animationCurve = animCurve;
            result.duration = duration;
            result.from = startRotation;
            result.to = endRotation;

            EventDelegate.Add(result.onFinished, onFinished);

            return result;
        }

        public static TweenPosition GetPositionTweener(GameObject parent, float duration, AnimationCurve animCurve, Vector3 startRotation, Vector3 endRotation, EventDelegate.Callback onFinished)
        {
            var result = NGUITools.AddMissingComponent<TweenPosition>(parent);
            // Disabled so the tween stays still until PlayTween or another call starts it.
            result.enabled = false;
            result.animationCurve = animCurve;
            result.duration = duration;
            result.from = startRotation;
            result.to = endRotation;

            EventDelegate.Set(result.onFinished, onFinished);

            return result;
        }

        public static void PlayTween(UITweener tween)
        {
            tween.ResetToBeginning();
            // Resetting first makes a replay start again from the from value; Play(true) runs it
            // forward.
            tween.Play(true);
        }

        public static Rect convertRectToNGUIPoints(Rect rect, GameObject go)
        {
            float NGUIManualHeight = getCurrentNGUIManualHeight(go);
            // Holds the aspect ratio, width divided by height.
            float NGUIManualWidth = (rect.width / rect.height);
            // Keeps that aspect at the UIRoot's manual height, e.g. a 1920 x 1080 rect with manual
            // height 768 gives 768 * 1.778 = 1365.3, rounded to 1365, then passed to
            // TBUtils.roundToNextEvenNumber; the origin is always 0,0.
            float width = TBUtils.roundToNextEvenNumber(Mathf.Round(NGUIManualHeight * NGUIManualWidth));
            float height = TBUtils.roundToNextEvenNumber(NGUIManualHeight);
            return new Rect(0, 0, width, height);
        }

        public static float getCurrentNGUIManualHeight(GameObject go)
        {
            // Reads the manual height from the UIRoot on the root object that NGUITools.GetRoot
            // returns.
            return NGUITools.GetRoot(go).GetComponent<UIRoot>().manualHeight;
        }
    }
}
