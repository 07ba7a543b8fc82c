// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase and IMECompositionMode: input state that the player or a test feeds in.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum IMECompositionMode { Auto, On, Off }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }

		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
			tapCount = 1;
		}
	}

	public static class Input
	{
		static List<Touch> touchList = new List<Touch>();
		static bool mouseDown, mouseDownThisFrame, mouseUpThisFrame;
		static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; private set; }
		public static Vector3 acceleration = Vector3.zero;
		public static bool multiTouchEnabled = true;
		public static IMECompositionMode imeCompositionMode = IMECompositionMode.Auto;
		public static string compositionString = "";
		/// <summary>Characters typed this frame; cleared at the end of the frame.</summary>
		public static string inputString = "";

		/// <summary>Moves the mouse and sets button 0; a change of the button gives GetMouseButtonDown/Up for the next frame.</summary>
		public static void SetMouse(Vector3 pos, bool down)
		{
			mousePosition = pos;
			if (down && !mouseDown) mouseDownThisFrame = true;
			if (!down && mouseDown) mouseUpThisFrame = true;
			mouseDown = down;
		}

		/// <summary>Replaces the touches. After each frame Began/Moved become Stationary and Ended/Canceled ones are dropped.</summary>
		public static void SetTouches(params Touch[] touches) { touchList = new List<Touch>(touches); }

		/// <summary>A key press and release: GetKey, GetKeyDown and GetKeyUp answer true during the next frame.</summary>
		public static void PressKey(KeyCode key) { keysPressed.Add(key); }

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }

		public static bool GetMouseButton(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDownThisFrame; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUpThisFrame; }

		public static bool GetKey(KeyCode key) { return keysPressed.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysPressed.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysPressed.Contains(key); }
		public static bool anyKeyDown { get { return keysPressed.Count > 0 || mouseDownThisFrame; } }

		internal static void EndFrame()
		{
			mouseDownThisFrame = mouseUpThisFrame = false;
			keysPressed.Clear();
			inputString = "";
			List<Touch> next = new List<Touch>();
			foreach (Touch t in touchList)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
				Touch s = t;
				s.phase = TouchPhase.Stationary;
				s.deltaPosition = Vector2.zero;
				next.Add(s);
			}
			touchList = next;
		}

		internal static void Reset()
		{
			touchList.Clear();
			keysPressed.Clear();
			mouseDown = mouseDownThisFrame = mouseUpThisFrame = false;
			mousePosition = Vector3.zero;
			acceleration = Vector3.zero;
			inputString = "";
		}
	}
}
