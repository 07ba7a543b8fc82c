/*
 * Tags a window-box bar with the screen side it covers; TBWindowBoxLayout switches on
 * layoutPosition to size and place it.
 */
using com.seldelix.reader.presentation.layout;
using UnityEngine;

namespace com.seldelix.reader.presentation.window
{
  public class TBWindowBoxSprite : TBSprite
  {
    public TBWindowBoxSprite(string id, Texture2D tex, LayoutPosition layoutPosition) : base(0, id, tex)
    {
      this.layoutPosition = layoutPosition;
    }

    public LayoutPosition layoutPosition { get; private set; }

    public enum LayoutPosition
    {
      Left,
      Right,
      Top,
      Bottom
    }
  }
}
