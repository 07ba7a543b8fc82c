/*
 * Shows a panel of text labels that slides up from the bottom of a scene view, optionally pushing
 * the scene's layout parent upward so the scene stays centered in the space left above it.
 * ConfigureTextblade stacks the labels inside a scroll view, measures their height against a
 * maximum share of the view, sizes the background and clip region, and places the panel open or
 * closed as the config's status says. Clicking the toggle button plays paired TweenPosition
 * animations on the panel and the scene; a lock flag and a running flag block clicks, and the
 * finish callbacks clear the running flag and sync the button's selected state.
 */
using System.Collections.Generic;
using System.Linq;
using com.seldelix.reader.presentation.layout;
using UnityEngine;

namespace com.seldelix.reader.presentation.textblade
{
   public class TextbladeController : MonoBehaviour
   {
      public UISprite BGSprite;

      public UISprite TopLine;

      public UIScrollView ScrollableTextareaPanel;

      public UISelectableImageButton ToggleButton;

      private TextbladeConfig config;

      private float textbladeLineHeight;

      private Vector3 openTextbladePosition;
      private Vector3 closeTextbladePosition;

      private Vector3 closeTextbladeScenePosition;
      private Vector3 openTextbladeScenePosition;

      private Vector3 textbladeSize;

      private float textbladeSceneOriginalYPosition;

      private TweenPosition textbladePosTween;
      private TweenPosition scenePosTween;

      private bool isTextbladeLocked;
      private bool isOpenCloseAnimationRunning;

      private void Awake()
      {
         InitTextblade();
      }

      private void InitTextblade()
      {
         registerEventListener();
         setDefaultConfig();
      }

      private void registerEventListener()
      {
         if (ToggleButton != null)
         {
            UIEventListener.Get(ToggleButton.gameObject).onClick += go => openCloseTextbladeBySelectedState();
         }
      }

      private void openCloseTextbladeBySelectedState()
      {
         // Clicks are ignored while locked or while a tween is still running, so a second click
         // cannot start a reverse animation midway; a selected toggle means the panel is open, so
         // a click on it closes.
         if (isTextbladeLocked == false && isOpenCloseAnimationRunning == false)
         {
            if(ToggleButton.IsSelected)
            {
               closeTextblade(true);
            }
            else
            {
               openTextblade(true);
            }
         }
      }

      private void setDefaultConfig()
      {
         ConfigureTextblade(new TextbladeConfig());
      }

      public void ConfigureTextblade(TextbladeConfig newTextbladeConfig)
      {
         config = newTextbladeConfig;
         // Without a layout the scene is never moved: no scene tween is created and no scene
         // positions are computed.
         if (config.Layout != null)
         {
            textbladeSceneOriginalYPosition = config.Layout.LayoutParent.transform.localPosition.y;
         }

         prepareTextLabelsAndAddToTextblade();
         updateTextblade();
      }

      private void prepareTextLabelsAndAddToTextblade()
      {
         List<TBLabel> textLabels = prepareTextLabelsForTextblade(config.Textlabels);
         // Labels are stacked downward from one border below the top; the x puts each label's left
         // edge a border in from the view's left edge, since the view is centered on 0. Each
         // label's height moves the next one down.
         int textbladeYPosition = Mathf.RoundToInt(-config.TextBorderTopBottomInPixel);

         foreach (TBLabel textLabel in textLabels)
         {
            textLabel.HandleAddedToGameObject(ScrollableTextareaPanel.gameObject);
            textLabel.SetPositionAndRescaleLabel(new Vector2(config.TextBorderLeftRightInPixel - config.SceneViewPort.width / 2, textbladeYPosition));
            textbladeYPosition -= Mathf.RoundToInt(textLabel.getLabelSize().y);

            // Blends each new line height with the running value rather than taking a true mean,
            // so later labels weigh more: heights 20, 30, 40 give 20, 25, then 32.5.
            if (textbladeLineHeight != 0)
            {
               textbladeLineHeight = (textbladeLineHeight + textLabel.LineHeight) / 2;
            }
            else
            {
               textbladeLineHeight = textLabel.LineHeight;
            }
         }
      }

      private List<TBLabel> prepareTextLabelsForTextblade(List<TBLabel> textLabels)
      {
         foreach (TBLabel pageTextLabelController in textLabels)
         {
            pageTextLabelController.increaseTextboxFactor = 1;
            UILabel textlabel = pageTextLabelController.BaseLabel;
            // With ResizeHeight and a height of 1, each label keeps the inner width and grows
            // downward to fit its text, which is what getLabelSize later measures.
            textlabel.overflowMethod = UILabel.Overflow.ResizeHeight;
            pageTextLabelController.setAlignment(NGUIText.Alignment.Left);

            pageTextLabelController.Size = new Vector2(getTextbladeInnerWidth(), 1);

            // The drag scroll view and widget collider let a drag that starts on the text scroll
            // the panel; the check avoids adding a second one when labels are reconfigured.
            if (textlabel.gameObject.GetComponent<UIDragScrollView>() == null)
            {
               textlabel.gameObject.AddComponent<UIDragScrollView>().scrollView = ScrollableTextareaPanel;
            }

            // Removing the label's own UIPanel makes NGUI draw it through the nearest parent
            // panel, the scroll view's, so that panel's clipping applies.
            UIPanel panel = pageTextLabelController.GameObject().GetComponent<UIPanel>();
            UnityEngine.GameObject.Destroy(panel);
            NGUITools.AddWidgetCollider(textlabel.gameObject);
         }

         return textLabels;
      }

      private void updateTextblade()
      {
         float textheight = getTextbladeTextheight();

         // An empty label list gives a height of 0 and hides the panel. The steps run in this
         // order because the initial position needs textbladeSize from the sizing step.
         if (textheight > 0 && config.IsVisible)
         {
            SetTextbladeVisibility(true);

            updateTextbladeAndAnimationPositionsOnTextheight(textheight);
            setInitialTextbladePositionFomConfig();
            repositionScrollView();

            addPostionTweentoCurrentScene();
            addPostionTweentoTextblade();

            scaleTopLineToTextbladeWidth();
         }
         else
         {
            SetTextbladeVisibility(false);
         }
      }

      public void SetTextbladeVisibility(bool isVisible)
      {
         NGUITools.SetActive(gameObject, isVisible);
      }

      private void setInitialTextbladePositionFomConfig()
      {
         if (config.Status == TextbladeConfig.TextbladeStatus.closed)
         {
            closeTextblade(false);
         }
         else if (config.Status == TextbladeConfig.TextbladeStatus.opened)
         {
            openTextblade(false);
         }
         else //failsave for wrong entry in config
         {
            closeTextblade(false);
         }
      }

      private void repositionScrollView()
      {
         ScrollableTextareaPanel.gameObject.transform.localPosition =
            new Vector3(0, 0, ScrollableTextareaPanel.gameObject.transform.localPosition.z);
      }

      private float getTextbladeTextheight()
      {
         float textHeight = getTextHeight();
         float maxTextHeightInPixel = getMaxTextHeightInPixelFromConfig();

         if (textHeight > maxTextHeightInPixel)
         {
            enableScrolling();
            // Over the maximum, the visible area is the maximum less half a line and scrolling
            // reveals the rest; e.g. a 190.4 px maximum with a 24 px line height gives 178.4.
            return maxTextHeightInPixel - textbladeLineHeight / 2;
         }

         disableScrollig();
         return textHeight;
      }

      private void enableScrolling()
      {
         ScrollableTextareaPanel.enabled = true;
      }

      private void disableScrollig()
      {
         ScrollableTextareaPanel.enabled = false;
      }

      private float getTextHeight()
      {
         float height = 0;
         float lineSpace = 0;

         foreach (TBLabel textLabel in config.Textlabels)
         {
            height += textLabel.getLabelSize().y;
            lineSpace = textLabel.LineSpace;
         }

         // Only the last label's LineSpace is subtracted, once, as spacing below the final line;
         // with no labels the result is 0.
         height -= lineSpace;
         return height;
      }

      private float getMaxTextHeightInPixelFromConfig()
      {
         return config.SceneViewPort.height * (config.MaxHeightInPercentage / 100) -
                2 * config.TextBorderTopBottomInPixel;
      }

      private void updateTextbladeAndAnimationPositionsOnTextheight(float textheight)
      {
         updateTextbladeSizeByTextheight(textheight);
         updateTextaraeaSizeAndPosition();
      }

      private void scaleTopLineToTextbladeWidth()
      {
         TopLine.width = Mathf.RoundToInt(textbladeSize.x);
      }

      private void updateTextbladeSizeByTextheight(float textareaHeight)
      {
         // The panel always spans the full view width; its height is the text plus both borders,
         // raised to MinTextbladeHeightInPixel when shorter.
         textbladeSize = new Vector2(config.SceneViewPort.width,
            textareaHeight + 2 * config.TextBorderTopBottomInPixel);

         if (textbladeSize.y < config.MinTextbladeHeightInPixel)
         {
            textbladeSize.y = config.MinTextbladeHeightInPixel;
         }

         BGSprite.width = Mathf.RoundToInt(textbladeSize.x);
         BGSprite.height = Mathf.RoundToInt(textbladeSize.y);
      }

      private void updateTextaraeaSizeAndPosition()
      {
         // Hard-edged clipping: the clip rectangle is centered half the panel's height below the
         // scroll view's origin, as wide as the inner width and as tall as the panel without its
         // borders, each with 2 px to spare.
         ScrollableTextareaPanel.panel.clipping = UIDrawCall.Clipping.SoftClip;
         ScrollableTextareaPanel.panel.clipSoftness = Vector2.zero;

         ScrollableTextareaPanel.GetComponent<UIPanel>().baseClipRegion =
            new Vector4(0, -(textbladeSize.y / 2), (getTextbladeInnerWidth()) + 2, textbladeSize.y - 2 * config.TextBorderTopBottomInPixel + 2);
      }

      private void updateSceneCenterOnTextbladeHeight()
      {
         // Clamps the scene center so a scene of half-height half fits beside the open panel: a
         // panel 25 percent tall gives half = 37.5, so the center is held within 37.5 to 62.5.
         // This writes back into config.
         float halfSceneViewHeight = getHalfSceneSpaceIfTextbladeIsOpen();

         if (config.SceneCenterInPercentage < halfSceneViewHeight)
         {
            config.SceneCenterInPercentage = halfSceneViewHeight;
         }

         if (100 - config.SceneCenterInPercentage < halfSceneViewHeight)
         {
            config.SceneCenterInPercentage = 100 - halfSceneViewHeight;
         }
      }

      private float getHalfSceneSpaceIfTextbladeIsOpen()
      {
         return (100 - getTextbladeHeightInPercentageFromScreen()) / 2;
      }

      private float getTextbladeHeightInPercentageFromScreen()
      {
         return textbladeSize.y / config.SceneViewPort.height * 100;
      }

      private int getTextbladeInnerWidth()
      {
         return Mathf.RoundToInt(config.SceneViewPort.width - config.TextBorderLeftRightInPixel * 2);
      }

      private void updateAnimationPositions()
      {
         if (config.Layout != null)
         {
            closeTextbladeScenePosition = new Vector3(config.Layout.LayoutParent.transform.localPosition.x,
               textbladeSceneOriginalYPosition, config.Layout.LayoutParent.transform.localPosition.z);
            openTextbladeScenePosition = new Vector3(config.Layout.LayoutParent.transform.localPosition.x,
               getScenePositionIfTextbladeIsOpen(), config.Layout.LayoutParent.transform.localPosition.z);
         }

         // The closed panel sits at the bottom edge of the view (y = -height/2) and the open one
         // exactly its height higher; both use the config's z order and keep the current x. The
         // scene's closed position is the Y captured when the layout was configured.
         closeTextbladePosition = new Vector3(gameObject.transform.localPosition.x, -config.SceneViewPort.height / 2, config.ZOrderInScene);
         openTextbladePosition = new Vector3(gameObject.transform.localPosition.x,
            -config.SceneViewPort.height / 2 + textbladeSize.y, config.ZOrderInScene);
      }

      private float getScenePositionIfTextbladeIsOpen()
      {
         // Returns the layout parent's Y when open as the space-centered position plus the current
         // center offset; e.g. view 768, panel 192 (25 percent), center 50: current is 0, after is
         // 288 + 192 - 384 = 96, so the scene rises by half the panel height.
         updateSceneCenterOnTextbladeHeight();

         float currentSceneYposition = (config.SceneViewPort.height * (config.SceneCenterInPercentage / 100) -
                                      config.SceneViewPort.height / 2);
         float sceneYpositionAfterTextbladeIsOpen =
            (config.SceneViewPort.height * (getHalfSceneSpaceIfTextbladeIsOpen() / 100) +
             textbladeSize.y - config.SceneViewPort.height / 2);

         float diffenrenceScenePosition = sceneYpositionAfterTextbladeIsOpen +
                                          currentSceneYposition;

         return diffenrenceScenePosition;
      }

      private void addPostionTweentoTextblade()
      {
         textbladePosTween = gameObject.GetComponent<TweenPosition>();
         if (textbladePosTween == null)
         {
            textbladePosTween = gameObject.AddComponent<TweenPosition>();
         }
         // Existing tweens are reused; disabling them stops NGUI from playing them until
         // startAnimation.
         textbladePosTween.enabled = false;
      }

      private void addPostionTweentoCurrentScene()
      {
         if (config.Layout != null)
         {
            scenePosTween = config.Layout.LayoutParent.GetComponent<TweenPosition>();
            if (scenePosTween == null)
            {
               scenePosTween = config.Layout.LayoutParent.AddComponent<TweenPosition>();
            }
            scenePosTween.enabled = false;
         }
      }

      private void closeTextblade(bool withAnimation)
      {
         updateAnimationPositions();

         if (withAnimation == true)
         {
            // Status is set to closed at once, before the tween finishes; without animation the
            // panel, scene and toggle are set directly and no close callbacks fire.
            isOpenCloseAnimationRunning = true;
            
            prepareCloseAnimation();

            if (config.OnTextbladeWillCloseWithDuration != null)
            {
               config.OnTextbladeWillCloseWithDuration(config.TransitionDuration);
            }
            startAnimation();
         }
         else
         {
            gameObject.transform.localPosition = closeTextbladePosition;
            if(config.Layout != null)
            {
               config.Layout.LayoutParent.transform.localPosition = closeTextbladeScenePosition;
            }
            else
            {
               TBLog.LogWarning("Layout is null");
            }
            ToggleButton.IsSelected = false;
         }

         config.Status = TextbladeConfig.TextbladeStatus.closed;
      }

      /// <summary>
      /// Mirrors closeTextblade with the open and closed positions swapped.
      /// </summary>
      private void openTextblade(bool withAnimation)
      {
         updateAnimationPositions();

         if (withAnimation == true)
         {
            isOpenCloseAnimationRunning = true;
            prepareOpenAnimation();

            if (config.OnTextbladeWillOpenWithDuration != null)
            {
               config.OnTextbladeWillOpenWithDuration(config.TransitionDuration);
            }
            startAnimation();
         }
         else
         {
            gameObject.transform.localPosition = openTextbladePosition;
            if (config.Layout != null)
            {
               config.Layout.LayoutParent.transform.localPosition = openTextbladeScenePosition;
            }
            else
            {
               TBLog.LogWarning("Layout is null");
            }
            ToggleButton.IsSelected = true;
         }

         config.Status = TextbladeConfig.TextbladeStatus.opened;
      }


      private void prepareCloseAnimation()
      {
         if (textbladePosTween != null)
         {
            textbladePosTween.animationCurve = config.AnimCurve;
            textbladePosTween.duration = config.TransitionDuration;
            textbladePosTween.from = openTextbladePosition;
            textbladePosTween.to = closeTextbladePosition;

            // Registered as one-shot, so each close runs onTextbladeClosed once and repeated
            // toggles don't pile up handlers.
            EventDelegate.Add(textbladePosTween.onFinished, onTextbladeClosed, true);
         }

         if (scenePosTween != null)
         {
            scenePosTween.animationCurve = config.AnimCurve;
            scenePosTween.duration = config.TransitionDuration;
            scenePosTween.from = openTextbladeScenePosition;
            scenePosTween.to = closeTextbladeScenePosition;
         }
      }

      private void onTextbladeClosed()
      {
         isOpenCloseAnimationRunning = false;
         // The toggle is synced only once the tween ends, so its selected state reflects the
         // finished position.
         ToggleButton.IsSelected = false;

         if (config.OnTextbladeDidClose != null)
         {
            config.OnTextbladeDidClose();
         }
      }

      private void onTextbladeOpened()
      {
         isOpenCloseAnimationRunning = false;
         ToggleButton.IsSelected = true;

         if (config.OnTextbladeDidOpen != null)
         {
            config.OnTextbladeDidOpen();
         }
      }

      private void prepareOpenAnimation()
      {
         if (textbladePosTween != null)
         {
            textbladePosTween.animationCurve = config.AnimCurve;
            textbladePosTween.duration = config.TransitionDuration;
            textbladePosTween.from = closeTextbladePosition;
            textbladePosTween.to = openTextbladePosition;
            EventDelegate.Add(textbladePosTween.onFinished, onTextbladeOpened, true);
         }

         if (scenePosTween != null)
         {
            scenePosTween.animationCurve = config.AnimCurve;
            scenePosTween.duration = config.TransitionDuration;
            scenePosTween.to = openTextbladeScenePosition;
            scenePosTween.from = closeTextbladeScenePosition;
         }
      }

      private void startAnimation()
      {
         if (textbladePosTween != null)
         {
            // Resetting first makes each tween start from its new from position even when it has
            // played before.
            textbladePosTween.ResetToBeginning();
            textbladePosTween.PlayForward();

         }

         if (scenePosTween != null)
         {
            scenePosTween.ResetToBeginning();
            scenePosTween.PlayForward();
         }
      }

      public void LockTextblade()
      {
         // While locked, clicks on the toggle do nothing; open and close calls made during
         // configuration still run.
         isTextbladeLocked = true;
      }

      public void UnlockTextblade()
      {
         isTextbladeLocked = false;
      }

      public bool IsTextbladeLocked()
      {
         return isTextbladeLocked;
      }

      public void Destroy()
      {
         // Destroys this panel's game object and then asks Unity to unload assets no longer
         // referenced.
         NGUITools.Destroy(gameObject);
         Resources.UnloadUnusedAssets();
      }
   }
}
