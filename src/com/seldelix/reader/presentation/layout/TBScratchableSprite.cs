/*
 * Builds a scratchable image node. The constructor creates an anchor GameObject named by id,
 * instantiates the scratchable-texture prefab under it, and fills that prefab with the texture
 * TBTextureLoader holds for the same id. The TBNode update hooks then place and size the prefab's
 * UITexture relative to the anchor. Destroy removes the GameObjects and releases the loaded
 * texture. The prefab must carry ScratchableTexture, UITexture and BoxCollider components, because
 * each is fetched with GetComponent and used without a null check.
 */
using com.seldelix.reader.utils;
using com.next.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.layout
{
  public class TBScratchableSprite : TBNode
  {

    protected string path;    
    protected ScratchableTexture uiScratchableTexture;
    private UITexture uiTexture;

    public TBScratchableSprite(int sortCounter, string id, string path)
    {
      this.sortCounter = sortCounter;
      this.id = id;
      this.path = path;

      anchor = new GameObject(id);



      GameObject scrathPrefab =
        Resources.Load(TBConst.SCRATCHABLE_TEXTURE_PREFAB, typeof(GameObject)) as GameObject;
      uiScratchableTexture = NGUITools.AddChild(anchor, scrathPrefab)
        .GetComponent<ScratchableTexture>();
      uiScratchableTexture.name = id + "[SCRATCHABLE_TEXTURE]";

      uiTexture = uiScratchableTexture.gameObject.GetComponent<UITexture>();
      setTexture(MonoSingleton<TBTextureLoader>.Instance.GetTextureWithId(id));
    }

    #region implemented abstract members of TBNode

    protected override void updatePosition()
    {
      anchor.transform.localPosition =
        new Vector3(position.x + anchorPoint.x, position.y + anchorPoint.y, 0);
      // Edges are offsets from the anchor, shifted by anchorPoint: size 200x100 with anchorPoint
      // (10, 0) gives left -110, right 90, bottom -50 and top 50.
      int left = Mathf.RoundToInt(-(size.x / 2) - anchorPoint.x);
      int bottom = Mathf.RoundToInt(-(size.y / 2) - anchorPoint.y);
      int right = Mathf.RoundToInt((size.x / 2) - anchorPoint.x);
      int top = Mathf.RoundToInt((size.y / 2) - anchorPoint.y);
      uiTexture.SetAnchor(anchor, left, bottom, right, top);
      uiTexture.depth = ZOrder;
    }

    protected override void updateSize()
    {
      anchor.transform.localScale = new Vector3(scale.x, scale.y, 0);
      uiTexture.gameObject.GetComponent <BoxCollider>().size = new Vector3(size.x, size.y, 0);
      // The cast truncates, so a width of 99.7 becomes 99, while the collider above takes the
      // unrounded size.
      uiTexture.width = (int)size.x;
      uiTexture.height = (int)size.y;
    }

    protected override void updateAlpha()
    {
 
    }

    #endregion

    protected void setTexture(Texture texture)
    {
      // A null texture leaves the current texture in place and the object stays active.
      if (texture != null)
      {
        uiScratchableTexture.MainTexture = texture;

        uiScratchableTexture.transform.localScale = Vector3.one;
      }
    }

    public override string ToString()
    {
      return string.Format("[TBScratchableSprite: _path={0}, _uiScratchableTexture={1}, ID={2}]", path,
        uiScratchableTexture, ID);
    }

    public string ID
    {
      get { return id; }
    }

    public override void Destroy()
    {
      NGUITools.Destroy(anchor);
      MonoSingleton<TBTextureLoader>.Instance.UnloadTexture(id);
      NGUITools.Destroy(uiScratchableTexture);
    }
  }

}
