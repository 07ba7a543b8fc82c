using System;
using UnityEngine;

namespace com.next.utils
{
	/// <summary>
	/// Unity timer.
	/// Call "Elapsed" action every "IntervalInSeconds" seconds.
	/// </summary>
	public class UnityTimer : MonoBehaviour
	{
		/// <summary>
		/// Called after the interval in seconds has elapsed.
		/// </summary>
	    public Action Elapsed;

		/// <summary>
		/// The time the timer was started.
		/// </summary>
	    DateTime startTime;

		/// <summary>
		/// Gets the elapsed time.
		/// </summary>
		/// <value>The elapsed time in seconds (measured since StartTimer() ws called last.</value>
	    public double ElapsedTime { get; private set; }
		
		/// <summary>
		/// Gets a value indicating whether this <see cref="com.next.utils.UnityTimer"/> is active.
		/// </summary>
		/// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
	    public bool Active { get; private set; }

		/// <summary>
		/// Interval in seconds.
		/// The interval after which Action Elapsed will be called.
		/// </summary>
	    public float IntervalInSeconds = 5f;

		public void StartTimer()
		{
			ElapsedTime = 0;
			startTime = DateTime.Now;
			Active = true;
		}
		
		public void StopTimer()
		{
			// ElapsedTime keeps its last value while stopped.
			startTime = DateTime.Now;
			Active = false;
		}

		public void ResetTimer()
		{
			StopTimer();
			StartTimer();
		}

	    void Update()
	    {
	        if (Active)
	        {
	            // Uses the wall clock, so it keeps counting while Time.timeScale is 0. It can only
	            // fire on a frame while the component is enabled.
	            ElapsedTime = (DateTime.Now - startTime).TotalSeconds;
	
	            if (ElapsedTime > IntervalInSeconds)
	            {
	                // The next interval starts from the firing frame, so any overshoot is dropped:
	                // with interval 5 and a frame at 5.03 s, the next interval counts from 5.03.
	                startTime = DateTime.Now;
	                if (Elapsed != null)
	                {
	                    Elapsed();
	                }
	            }
	        }
	    }
	
	}
}
