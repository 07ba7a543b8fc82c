/*
 * Logs each call to ReceivedMemoryWarning and raises LowMemoryWarningReceived for any subscribers;
 * the message argument is ignored, and Init only renames the singleton's GameObject.
 */
using UnityEngine;
using com.next.utils;
using System;

public class LowMemoryEventObserver : MonoSingleton<LowMemoryEventObserver>
{
    public event Action LowMemoryWarningReceived;

    protected override void Init()
    {
        gameObject.name = "LowMemoryEventObserver";
    }

    public void ReceivedMemoryWarning(string message)
    {
        TBLog.LogInfo("Memory Manager RECEIVED LOW MEMORY WARNING!");
        if (LowMemoryWarningReceived != null)
        {
            LowMemoryWarningReceived();
        }
    }
}
