/*
 * Draws an on-screen texture memory report with two buttons. Cleanup runs a garbage collection and
 * unloads unused assets, and Take Sample rebuilds the report. A sample lists Mono heap sizes and,
 * with its own size, each texture whose name contains SD or HD. Other named textures and unnamed
 * textures are summed into two totals, which are shown above the list. Sizes are byte counts
 * divided by Mega, so they are in megabytes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileHelperDebug : DebugBehaviour
{
    /// <summary>
    /// 1024 * 1024, which turns byte counts into megabytes.
    /// </summary>
    const float Mega = 1048576F;

    List<string> Info = new List<string>();
    float UnnamedBytes;
    float NonAtlasBytes;

    void OnGUI()
    {
        GUI.color = Color.magenta;
        // Counts the lines already drawn, so each list entry sits 20 pixels below the one before,
        // starting at y = 100; e.g. with both totals shown, the first entry lands at y = 140.
        int cnt = 0;
        if (UnnamedBytes > 0)
        {
            GUI.Label(new Rect(300, 100, 400, 20), "Unnamed Textures using: " + UnnamedBytes.ToString("f2") + "MB");
            cnt++;
        }
        if (NonAtlasBytes > 0)
        {
            GUI.Label(new Rect(300, 120, 400, 20), "NonAtlas Textures using: " + NonAtlasBytes.ToString("f2") + "MB");
            cnt++;
        }
        foreach (string s in Info)
        {
            GUI.Label(new Rect(300, 100 + cnt * 20, 400, 20), s);
            cnt++;
        }
        if (GUI.Button(new Rect(300, 40, 200, 60), "Cleanup"))
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }
        if (GUI.Button(new Rect(500, 40, 200, 60), "Take Sample"))
        {
            Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture));

            Info.Clear();

            UnnamedBytes = 0;
            NonAtlasBytes = 0;
            // Outside development builds the report shows only this notice, and both totals stay
            // zero.
            if (!Debug.isDebugBuild)
            {
                Info.Add("This is only working in development builds!");
                return;
            }

            Info.Add("Mono Heap Size: " + (Profiler.GetMonoHeapSize() / Mega).ToString("f4") + "MB");
            Info.Add("Mono Used Size: " + (Profiler.GetMonoUsedSize() / Mega).ToString("f4") + "MB");
            foreach (Texture tex in textures)
            {
                if (!string.IsNullOrEmpty(tex.name))
                {
                    if (tex.name.Contains("SD") || tex.name.Contains("HD"))
                    {
                        float s = Profiler.GetRuntimeMemorySize(tex) / Mega;
                        Info.Add(tex.name + " using: " + s.ToString("f2") + "MB");
                    }
                    else
                    {
                        NonAtlasBytes += Profiler.GetRuntimeMemorySize(tex) / Mega;
                    }
                }
                else
                {
                    UnnamedBytes += Profiler.GetRuntimeMemorySize(tex) / Mega;
                }
            }

        }
    }
}
