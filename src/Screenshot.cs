/*
 * Holds a RenderTexture and its ScreenableObject, which Init sets and which must be set first.
 * GetScreenshotTexture wraps the texture in a new UITexture under the given parent, inside its own
 * UIPanel at the requested depth.
 */
using UnityEngine;
using com.next.utils;

public class Screenshot : MonoBehaviour
{
    private RenderTexture renderTexture;
    public ScreenableObject Model;

    public void Init(RenderTexture texture, ScreenableObject model)
    {
        renderTexture = texture;
        Model = model;
    }

    public UITexture GetScreenshotTexture(GameObject parent, int depthOrder)
    {
        UITexture tex = NGUITools.AddChild<UITexture>(parent);
        tex.gameObject.AddComponent<UIPanel>().depth = depthOrder;
        tex.width = renderTexture.width;
        tex.height = renderTexture.height;

        tex.mainTexture = renderTexture;
        return tex;
    }
}
