// Stand-in for NGUI's RealTime: time that ignores Time.timeScale, from the loop's unscaled clock.
using UnityEngine;

public class RealTime : MonoBehaviour
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
