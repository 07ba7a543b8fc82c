/*
 * Four TBWindowBoxSprite bars share one texture, which is the bar image when it exists and plain
 * black otherwise. Layout uses only the width and height of the screen and viewport rectangles and
 * treats both as centered on the layout origin. The constructor must set screen before assigning
 * ViewPort, because the ViewPort setter at once sizes and positions every bar from both
 * rectangles. Each layout pass also adds touch areas, which happens on the first pass only, and
 * resizes the colliders.
 */
using System.Collections;
using com.seldelix.reader.presentation.layout;
using com.seldelix.reader.utils;
using UnityEngine;
using System.Collections.Generic;

namespace com.seldelix.reader.presentation.window
{
  /// <summary>
  /// Creates a black box around a viewPort. 
  /// The box gets disabled when the viewPort is outside the screen.
  /// </summary>
  public class TBWindowBoxLayout : TBLayout
  {
    private Rect viewPort;
    private Rect screen;
    private List<TBWindowBoxSprite> sprites = new List<TBWindowBoxSprite>();

    public TBWindowBoxLayout(Rect screen, Rect viewPort, GameObject parent) : base("WindowBox", parent)
    {
      applyZPosition();
      createSprites();
      addSpritesToLayout();
      this.screen = screen;
      ViewPort = viewPort;
    }

    public Rect ViewPort
    {
      get
      {
        return viewPort;
      }
      set
      {
        viewPort = value;
        layoutSprites();
      }
    }

    public void Enable(bool enable)
    {
      // Sets all four bars regardless of their size; size-based hiding is applied again only on
      // the next ViewPort assignment.
      foreach (var sprite in this.sprites)
      {
        sprite.Anchor.SetActive(enable);
      }
    }

    private void applyZPosition()
    {
      UIPanel panel = LayoutParent.AddComponent<UIPanel>();
      // Depth 1300 puts this panel above GAMES_DEPTH and below AUDIORECORDER_DEPTH and POPUP_DEPTH
      // in TBConst's depth list.
      panel.depth = TBConst.WINDOW_BOX_DEPTH;
      panel.renderQueue = UIPanel.RenderQueue.StartAt;
      panel.startingRenderQueue = 4000;

      gameObject.transform.localPosition = new Vector3(0, 0, -300);
    }
    
    private void createSprites()
    {
      var black = "Images/black";
      var bar = "Images/Customization/bar";
      var texture = Resources.Load(bar, typeof(Texture2D)) as Texture2D;
      if (texture == null)
      {
        texture = Resources.Load(black, typeof(Texture2D)) as Texture2D;
      }
      sprites.Add(new TBWindowBoxSprite("Left", texture, TBWindowBoxSprite.LayoutPosition.Left));
      sprites.Add(new TBWindowBoxSprite("Right", texture, TBWindowBoxSprite.LayoutPosition.Right));
      sprites.Add(new TBWindowBoxSprite("Top", texture, TBWindowBoxSprite.LayoutPosition.Top));
      sprites.Add(new TBWindowBoxSprite("Bottom", texture, TBWindowBoxSprite.LayoutPosition.Bottom));
    }

    private void addSpritesToLayout()
    {
      foreach (var sprite in this.sprites)
      {
        AddSprite(sprite);
      }
    }

    private void layoutSprites()
    {
      foreach (var sprite in this.sprites)
      {
        layoutSprite(sprite);
        updateSpriteVisibility(sprite);
        // Returns false after the first pass, so each bar keeps a single touch area.
        sprite.AddTouchArea();
        sprite.AutoresizeBoxCollider();
      }
    }

    private void layoutSprite(TBWindowBoxSprite sprite)
    {
      switch (sprite.layoutPosition)
      {
        case TBWindowBoxSprite.LayoutPosition.Left:
          // Each side bar fills its half of the horizontal gap and is centered in it. With screen
          // width 1024 and viewport width 800, the width is ceil(224 / 2) = 112 and x = round(-400
          // - 56) = -456, so the bar spans -512 to -400.
          var cSizeLeft = new Vector2(Mathf.CeilToInt((screen.width - viewPort.width) / 2), viewPort.height);
          sprite.Size = cSizeLeft;
          sprite.Position = new Vector2(Mathf.RoundToInt(-(viewPort.width / 2) - (screen.width - viewPort.width) / 4), 0);          
          sprite.Anchor.transform.localScale = Vector3.one;
          break;
        case TBWindowBoxSprite.LayoutPosition.Right:
          var cSizeRight = new Vector2(Mathf.CeilToInt((screen.width - viewPort.width) / 2), viewPort.height);
          sprite.Size = cSizeRight;
          sprite.Position = new Vector2(Mathf.RoundToInt((viewPort.width / 2) + (screen.width - viewPort.width) / 4), 0);
          sprite.Anchor.transform.localScale = Vector3.one;
          break;
        case TBWindowBoxSprite.LayoutPosition.Top:
          // Top and bottom bars take the viewport width, so they cover only the band above or
          // below the viewport and leave the corners open.
          var cSizeTop = new Vector2(viewPort.width, Mathf.CeilToInt((screen.height - viewPort.height) / 2));
          sprite.Size = cSizeTop;
          sprite.Position = new Vector2(0, Mathf.RoundToInt((viewPort.height / 2) + (screen.height - viewPort.height) / 4));
          sprite.Anchor.transform.localScale = Vector3.one;
          break;
        case TBWindowBoxSprite.LayoutPosition.Bottom:
          var cSizeBottom = new Vector2(viewPort.width, Mathf.CeilToInt((screen.height - viewPort.height) / 2));
          sprite.Size = cSizeBottom;
          sprite.Position = new Vector2(0, Mathf.RoundToInt(-(viewPort.height / 2) - (screen.height - viewPort.height) / 4));
          sprite.Anchor.transform.localScale = Vector3.one;
          break;
      }
    }

    private void updateSpriteVisibility(TBWindowBoxSprite sprite)
    {
      // A viewport as large as or larger than the screen on an axis gives a zero or negative bar
      // size, and that hides the bar.
      bool visible = sprite.Size.x > 0 && sprite.Size.y > 0;
      sprite.Anchor.SetActive(visible);
    }

    /// <summary>
    /// Yields once and loads nothing, since every bar is built and laid out in the constructor.
    /// </summary>
    public override IEnumerator Load()
    {
      yield return null;
    }
  }
}
