// Stand-in for Unity's YieldInstruction family: what a coroutine may yield (WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Waits this much game time (scaled by Time.timeScale).
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes after the frame's OnGUI pass, before deferred destroys.
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Resources.UnloadUnusedAssets answers one that is already done.
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
	}
}
