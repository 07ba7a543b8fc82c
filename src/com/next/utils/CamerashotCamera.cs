/*
 * After each render, copies the camera's target RenderTexture into a readable Texture2D and passes
 * it to CreateTexFinished. The texture is recreated only when the target's size changes.
 */
using UnityEngine;
using System;

namespace com.next.utils
{
    public class CamerashotCamera : MonoBehaviour
    {
        public Texture2D tex;
        public Action<Texture2D> CreateTexFinished;
		
        void Awake()
        {
            RenderTexture rt = GetComponent<Camera>().targetTexture;
            // ARGB32 without mipmaps; the final true makes the texture linear rather than sRGB.
            // This needs the camera to have a targetTexture.
            tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false, true);
        }
		
        void OnPostRender()
        {
            RenderTexture rt = GetComponent<Camera>().targetTexture;
            if (tex.width != rt.width || tex.height != rt.height)
                tex = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false, true);
            // During OnPostRender the camera's target is the active render target, and ReadPixels
            // reads from it.
            tex.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
            tex.Apply();
            // Invoked every rendered frame, passing the same texture object until a resize.
            CreateTexFinished(tex);
        }
    }
}
