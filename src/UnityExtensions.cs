/*
 * Runs an action later from a coroutine started on the given MonoBehaviour. A float delay waits
 * that many seconds, while an int, such as 3 instead of 3f, waits for that many frame ends.
 */
using UnityEngine;
using System.Collections;

public static class UnityExtensions
{
    public static Coroutine DoDelayed(this MonoBehaviour master, float delayInSeconds, System.Action action)
    {
        return master.StartCoroutine(Co_DoDelayed(delayInSeconds, action));
    }

    private static IEnumerator Co_DoDelayed(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    public static Coroutine DoDelayed(this MonoBehaviour master, int delayByFrames, System.Action action)
    {
        return master.StartCoroutine(Co_DoDelayed(delayByFrames, action));
    }

    private static IEnumerator Co_DoDelayed(int delayByFrames, System.Action action)
    {
        // A count of zero or less runs the action at once.
        for (int i = 0; i < delayByFrames; i++)
        {
            yield return new WaitForEndOfFrame();
        }
        action();
    }
}
