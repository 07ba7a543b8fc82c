/*
 * Draws IMGUI buttons that raise sample exceptions either on a new Thread or directly inside OnGUI
 * on the main thread. Each background button starts a new, unnamed foreground thread that runs one
 * helper method. The main-thread buttons call the same helpers synchronously, so their exceptions
 * propagate out of OnGUI. The catch case handles its own exception and only logs it.
 */
using System;
using System.Threading;
using UnityEngine;

namespace com.next.samples
{
    public class NMExceptionHandlerSample: MonoBehaviour
    {
        void OnGUI()
        {

            GUILayout.Label("--- In Background ---");
            if (GUILayout.Button("Application Exception"))
            {
                Thread customThread = new Thread(new ThreadStart(throwApplicationException));
                customThread.Start();
            }
            else if (GUILayout.Button("Null Reference"))
            {
                Thread customThread = new Thread(new ThreadStart(throwNullPointerException));
                customThread.Start();
            }
            else if (GUILayout.Button("Float Divide By Zero"))
            {
                Thread customThread = new Thread(new ThreadStart(divideByZero));
                customThread.Start();
            }
            if (GUILayout.Button("Index out Of Bounds"))
            {
                Thread customThread = new Thread(new ThreadStart(indexOutOfBounds));
                customThread.Start();
            }
            if (GUILayout.Button("Catch in Background"))
            {
                Thread customThread = new Thread(new ThreadStart(catchInBackground));
                customThread.Start();
            }

            GUILayout.Label("--- On Main Thread ---");
            if (GUILayout.Button("Application Exception"))
            {
                throwApplicationException();
            }
            else if (GUILayout.Button("Null Reference"))
            {
                throwNullPointerException();
            }
            else if (GUILayout.Button("Float Divide By Zero"))
            {
                divideByZero();
            }
            if (GUILayout.Button("Index out Of Bounds"))
            {
                indexOutOfBounds();
            }
            if (GUILayout.Button("Catch in Background"))
            {
                catchInBackground();
            }
        }

        private void throwApplicationException()
        {
            throw new ApplicationException();
        }

        private void throwNullPointerException()
        {
            GameObject go = null;
            // Reading name through the null reference throws NullReferenceException.
            TBLog.LogInfo(go.name);
        }

        private void divideByZero()
        {
            float f = 3.14f;
            float f2 = 0;
            // Float division by zero does not throw: 3.14f / 0 yields positive infinity, which is
            // then logged.
            float result = f / f2;
            TBLog.LogInfo("divide by zero result: " + result);
        }

        private void indexOutOfBounds()
        {
            int[] a = new int[1];
            // Index 2 on a one-element array throws IndexOutOfRangeException before anything is
            // logged.
            TBLog.LogInfo(a[2].ToString());
        }

        private void catchInBackground()
        {
            try
            {
                throw new Exception();
            }
            catch (Exception e)
            {
                // e.GetType() prints System.Exception.
                TBLog.LogInfo(e.GetType() + " didn't reach the Handler!");
            }
        }
    }
}
