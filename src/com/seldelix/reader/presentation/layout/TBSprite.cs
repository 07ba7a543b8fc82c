/*
 * Defines the reader's basic image node, plus a marker component that links a GameObject back to
 * that node. Each TBSprite owns an anchor GameObject carrying a TBSpriteComponent and an NGUI
 * UITexture, whose texture comes from TBTextureLoader by id or from the caller. The TBNode update
 * hooks copy position, size, scale, alpha and ZOrder onto that texture. They also update an
 * optional child touch area, which AddTouchArea builds once with its own widget collider. Destroy
 * removes the anchor and asks the loader to release the texture under the sprite's id.
 */
using System;
using com.next.utils;
using com.seldelix.reader.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.layout
{
  /// <summary>
  /// Init attaches this to each sprite's anchor, so code that holds only the anchor GameObject can
  /// get back to the owning TBSprite.
  /// </summary>
  public class TBSpriteComponent : MonoBehaviour
  {
    public TBSprite TBSprite;
  }

    [Serializable]
  public class TBSprite : TBNode
  {

    /// <summary>
    /// Read only while AddTouchArea runs: when true, the touch area is drawn with the debug texture
    /// at half alpha, otherwise it is an invisible UIWidget. Changing the flag later does not alter
    /// touch areas that already exist.
    /// </summary>
    public static bool ShowTouchArea = false;

    [SerializeField]
    protected string _path;

    [SerializeField]
    protected UITexture _uiTexture;

    [SerializeField]
    private GameObject _touchArea = null;

    [SerializeField]
    private UIWidget _touchAreaWidget = null;

    public TBSprite(int sortCounter, string id)
    {
      Init(sortCounter, id); 

      setTexture(MonoSingleton<TBTextureLoader>.Instance.GetTextureWithId(id));
    }

    public TBSprite(int sortCounter, string id, Texture tex)
    {
      Init(sortCounter, id);
      setTexture(tex);      
    }

    /// <summary>
    /// Writes straight to the UITexture, and the next updatePosition overwrites the value with
    /// ZOrder.
    /// </summary>
    public int depth
    {
      get { return _uiTexture.depth; }
      set { _uiTexture.depth = value; }
    }

    public string SpriteID
    {
      get { return id; }
    }

    public UITexture SpriteTexture
    {
      get { return _uiTexture; }
    }

    public GameObject TouchArea
    {
      get { return _touchArea; }
    }

    public UIWidget TouchAreaWidget
    {
      get { return _touchAreaWidget; }
    }
    private void Init(int sortCounter, string id)
    {
      this.sortCounter = sortCounter; 
      this.id = id;
      anchor = new GameObject(id);

      var sprite = anchor.AddComponent<TBSpriteComponent>();
      sprite.TBSprite = this;

      _uiTexture = TBUIUtils.AddTextureToGameObject(id, anchor);
    }
      
    protected override void updatePosition()
    {
      anchor.transform.localPosition = new Vector3(position.x + anchorPoint.x,
        position.y + anchorPoint.y, 0);
      int left = Mathf.RoundToInt(-(size.x / 2) - anchorPoint.x);
      int bottom = Mathf.RoundToInt(-(size.y / 2) - anchorPoint.y);
      int right = Mathf.RoundToInt((size.x / 2) - anchorPoint.x);
      int top = Mathf.RoundToInt((size.y / 2) - anchorPoint.y);
      _uiTexture.SetAnchor(anchor, left, bottom, right, top);
      _uiTexture.depth = ZOrder;

      // AddTouchArea assigns _touchArea and _touchAreaWidget together, so a non-null area means
      // the widget exists too.
      if (_touchArea != null)
      {
        _touchAreaWidget.SetAnchor(anchor, left, bottom, right, top);
        _touchAreaWidget.depth = ZOrder;
        _touchAreaWidget.ResizeCollider(); // to update the physical box
      }
    }
      
    protected override void updateSize()
    {
      anchor.transform.localScale = new Vector3(scale.x, scale.y, 0);
      _uiTexture.width = Mathf.RoundToInt(size.x);
      _uiTexture.height = Mathf.RoundToInt(size.y);
      if (_touchAreaWidget != null)
      {
        _touchAreaWidget.width = Mathf.RoundToInt(size.x);
        _touchAreaWidget.height = Mathf.RoundToInt(size.y);
      }
    }
      
    protected override void updateAlpha()
    {
      // Only the main texture fades; a touch area keeps its own alpha, which is 0.5 in debug mode.
      _uiTexture.alpha = this.alpha;
    }


    public bool AddTouchArea()
    {
      // A second call finds the area already built and returns false, so callers may invoke this
      // on every layout pass.
      if (_touchArea == null)
      {       
        _touchArea = new GameObject("_TouchArea");
        _touchArea.transform.parent = anchor.transform;
        _touchArea.transform.localScale = Vector3.one;
        NGUITools.AddWidgetCollider(_touchArea);
         
        if (ShowTouchArea)
        {
          _touchAreaWidget = _touchArea.AddComponent<UITexture>();
          _touchAreaWidget.mainTexture = Resources.Load(TBConst.DEBUG_TOUCH_AREA, typeof(Texture)) as Texture;
          _touchAreaWidget.alpha = 0.5f;
        }
        else
        {
          _touchAreaWidget = _touchArea.AddComponent<UIWidget>();
        }
          
        // The new widget starts with default dimensions, so size and anchors are applied at once,
        // and updatePosition then resizes its collider to the anchored rectangle.
        updateSize();
        updatePosition();
        return true;
      }
      return false;
    }
      
    protected void setTexture(Texture texture)
    {
      if(texture != null)
      {
        this._uiTexture.mainTexture = texture;
        _uiTexture.transform.localScale = Vector3.one;
        _uiTexture.gameObject.SetActive(true);
      }
      else
      {
        // A null texture hides the texture object, and a later non-null texture reactivates it.
        _uiTexture.gameObject.SetActive(false);
      }
    }
      
    public override string ToString()
    {
      return string.Format("[TBSprite: Position={0}, Size={1}, Scale={2}, AnchorPoint={3}, Rotation={4}, Alpha={5}, SpriteID={6}]", Position, Size, Scale, AnchorPoint, Rotation, Alpha, SpriteID);
    }
      
    public void AutoresizeBoxCollider()
    {
      if (_uiTexture != null)
      {
        _uiTexture.ResizeCollider();
      }

      if (_touchAreaWidget != null)
      {
        _touchAreaWidget.ResizeCollider();
      }
    }
      
    public override void Destroy()
    {
      NGUITools.Destroy(anchor);
      MonoSingleton<TBTextureLoader>.Instance.UnloadTexture(id);
    }
  }
}
