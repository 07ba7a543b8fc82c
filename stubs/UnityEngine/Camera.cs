// Stand-in for Unity's UnityEngine.Camera and CameraClearFlags: projection maths from the transform and the screen; rendering only clears the target and sends OnPostRender.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public RenderTexture targetTexture;
		/// <summary>The viewport rectangle, 0..1 of the target.</summary>
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
					if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
				}
				return list.ToArray();
			}
		}

		public static Camera current { get; private set; }

		public Rect pixelRect
		{
			get
			{
				float tw = targetTexture != null ? targetTexture.width : Screen.width;
				float th = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * tw, rect.y * th, rect.width * tw, rect.height * th);
			}
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }
		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		// Half extents of the view at distance z in front of the camera.
		Vector2 HalfSize(float z)
		{
			float hh = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			return new Vector2(hh * aspect, hh);
		}

		// Camera space: x right, y up, z forward; scale of the transform is ignored, as in Unity.
		Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }
		Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = HalfSize(v.z);
			return ToWorld(new Vector3((v.x * 2f - 1f) * half.x, (v.y * 2f - 1f) * half.y, v.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = ToLocal(p);
			Vector2 half = HalfSize(local.z);
			return new Vector3((local.x / half.x + 1f) * 0.5f, (local.y / half.y + 1f) * 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { return ViewportToScreenPoint(WorldToViewportPoint(p)); }

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
			clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture; rect = other.rect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		/// <summary>Renders into the target texture: clears it to backgroundColor (Color clear flags) and calls
		/// OnPostRender on the enabled behaviours of this object while the target is active.</summary>
		public void Render() { Render(true); }

		void Render(bool clear)
		{
			RenderTexture before = RenderTexture.active;
			RenderTexture.active = targetTexture;
			current = this;
			try
			{
				if (clear && targetTexture != null && clearFlags == CameraClearFlags.Color) targetTexture.Fill(backgroundColor);
				foreach (MonoBehaviour b in GetComponents<MonoBehaviour>())
				{
					if (!b.enabled) continue;
					for (Type t = b.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					{
						MethodInfo m = t.GetMethod("OnPostRender", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
						if (m == null) continue;
						try { m.Invoke(b, null); }
						catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
						break;
					}
				}
			}
			finally
			{
				current = null;
				RenderTexture.active = before;
			}
		}

		// Enabled cameras render once a frame, after the Updates, as the engine does; as nothing is drawn, the
		// target keeps what Blit and GL.Clear put there (a clear here would wipe the paint game's combined canvas).
		void LateUpdate() { Render(false); }
	}
}
