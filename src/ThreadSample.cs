/*
 * Stress-tests background threads from on-screen buttons. Starting builds 20 idle threads that log
 * every 100 ms and 10 threads that each stream one HTTP download into a file under the persistent
 * data path. Every worker checks the shared abortPending flag between 100 ms sleeps and leaves its
 * loop once the flag is true. Stopping sets that flag and joins each thread in turn. Download
 * threads write their byte counts into a dictionary that the status button prints, and both sides
 * lock on the component while doing so.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;

public class ThreadSample: MonoBehaviour
{
    private const string downloadURL = "http://download.thinkbroadband.com/1GB.zip";  

    /// <summary>
    /// Idle threads occupy indices 0–19 and download threads 20–29; each thread receives its index
    /// as its name.
    /// </summary>
    private List<Thread> threads = new List<Thread>();
    /// <summary>
    /// The key is the thread name, e.g. "23". It is written through updateDict and read in OnGUI,
    /// both under lock(this).
    /// </summary>
    private Dictionary<string, long> downloadedBytesPerThread = new Dictionary<string, long>();
    private bool abortPending;

    private string downloadPath;

    private const int numberOfThreads = 20;
    private const int numberOfDownloadThreads = 10;

    void OnGUI()
    {

        GUI.matrix = Matrix4x4.Scale(Vector3.one * 4);
        GUI.color = Color.magenta;

        if (GUILayout.Button("start test"))
        {
            startTest();
        }
        if (GUILayout.Button("print status"))
        {
            foreach (var thread in threads)
            {
                TBLog.LogWarning(thread.ThreadState.ToString());
            }
        }
        if (GUILayout.Button("print download status"))
        {
            lock (this)
            {
                foreach (var pair in downloadedBytesPerThread)
                {
                    // Integer division truncates, so 5000 bytes prints as 4 kb.
                    TBLog.LogWarning(pair.Key + ": " + (pair.Value / 1024) + " kb");
                }
            }
        }
        if (GUILayout.Button("stop test"))
        {
            stopTest();
        }
    }

    void Start()
    {
        // Lets all 10 download requests hold connections to the same host at once; a lower limit
        // would make some requests wait for others.
        ServicePointManager.DefaultConnectionLimit = numberOfDownloadThreads;
        downloadPath = Application.persistentDataPath;
    }

    void OnApplicationQuit()
    {
        stopTest();
    }

    private void createThreads()
    {
        for (int i = 0; i < numberOfThreads; i++)
        {
            ParameterizedThreadStart pts = new ParameterizedThreadStart(backgroundDoSomething);
            Thread thread = new Thread(pts);
            thread.IsBackground = true;

            threads.Add(thread);
        }
    }

    private void createDownloadThreads()
    {
        for (int i = 0; i < numberOfDownloadThreads; i++)
        {
            ParameterizedThreadStart pts = new ParameterizedThreadStart(backgroundDownload);
            Thread thread = new Thread(pts);
            thread.IsBackground = true;

            threads.Add(thread);
        }
    }

    private void startTest()
    {
        // Idle threads are added before download threads, which fixes the mapping from index to
        // thread kind that Start receives.
        threads.Clear();
        createThreads();
        createDownloadThreads();

        // Cleared before any thread starts, so no thread exits at once because of an earlier stop.
        abortPending = false;
        for (int i = 0; i < threads.Count; i++)
        {
            threads[i].Start(i);
        }
    }

    private void stopTest()
    {
        // Set before joining so every loop can see it. Join then waits for each thread in list
        // order and blocks the caller until all have finished.
        abortPending = true;
        foreach (var thread in threads)
        {
            thread.Join();
        }
    }

    private void backgroundDoSomething(object name)
    {
        while (true)
        {
            TBLog.LogInfo("thread " + name + ": just hanging around here ;-)");
            Thread.Sleep(100);
            // Checked after the sleep, so a thread logs once more after the flag is set.
            if (abortPending)
                break;
        }
    }

    private void backgroundDownload(object name)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(downloadURL);
            request.Method = "GET";

            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            Stream stream = response.GetResponseStream();

            int bufferSize = 1024 * 4; // 4kb
            byte[] buffer = new byte[bufferSize];

            int readBytes = 0;
            long downloadedBytes = 0;

            // The file is named by the thread index, so index 23 writes "<persistentDataPath>/23".
            // File.Create replaces any existing file.
            FileStream fileStream = File.Create(downloadPath + "/" + name);

            while ((readBytes = stream.Read(buffer, 0, bufferSize)) > 0)
            {
                fileStream.Write(buffer, 0, readBytes);

                downloadedBytes += readBytes;
                TBLog.LogInfo("thread " + name + ": downloading => " + (downloadedBytes / 1024) + " kb");
                updateDict(name.ToString(), downloadedBytes);
                // With at most 4 KB per read and a 100 ms pause, each thread advances by at most
                // about 40 KB per second.
                Thread.Sleep(100);
                if (abortPending)
                    break;
            }

            stream.Close();
            fileStream.Close();
        }
        catch (System.Exception e)
        {
            // Any failure in the request, the response, the file or a read ends this thread after
            // logging.
            Debug.LogException(e);
        }
    }

    private void updateDict(string threadName, long downloadedBytes)
    {
        lock (this)
        {
            // Remove followed by Add replaces the value; Add alone would throw on an existing key.
            if (downloadedBytesPerThread.ContainsKey(threadName))
                downloadedBytesPerThread.Remove(threadName);

            downloadedBytesPerThread.Add(threadName, downloadedBytes);
        }
    }
}
