// Helper of the audio device stand-ins: a hidden object whose Update drives them on the frame loop's clock and delivers their
// UnitySendMessage callbacks one frame later, as the Java side does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.weltenex.audio
{
	internal sealed class DeviceClock : MonoBehaviour
	{
		Action tick;
		List<string[]> outbox = new List<string[]>();

		internal static DeviceClock Create(string name, Action tick)
		{
			GameObject go = new GameObject(name);
			go.hideFlags = HideFlags.HideAndDontSave;
			DeviceClock clock = go.AddComponent<DeviceClock>();
			clock.tick = tick;
			return clock;
		}

		/// <summary>UnitySendMessage(target, method, message): delivered in the next frame.</summary>
		internal void Send(string target, string method, string message)
		{
			outbox.Add(new string[] { target, method, message });
		}

		void Update()
		{
			tick();
			List<string[]> now = outbox;
			outbox = new List<string[]>();
			foreach (string[] m in now)
			{
				GameObject target = m[0] == null ? null : GameObject.Find(m[0]);
				if (target != null) target.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
				else Debug.LogWarning("UnitySendMessage: no object " + m[0] + " for " + m[1]);
			}
		}
	}
}
