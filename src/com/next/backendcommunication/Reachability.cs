/*
 * Tracks internet reachability by sending a HEAD request to Hostname on a BackgroundWorker and
 * combining the result with Unity's network type. Once Enabled is set true, Update advances a
 * timer. When the timer passes UpdateIntervalInSeconds, RefreshStatus resets it, starts a request
 * and starts a coroutine. That coroutine polls every half second until the completion handler
 * clears waitingForRequest, then sets Status. OnStatusChange fires only on a real change, while
 * OnStatusUpdate fires after every completed check.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Net;
using UnityEngine;
using com.next.utils;

namespace com.next.backendcommunication
{
	/// <summary>
	/// Reachability.
	/// Essentially a small wrapper around Unity's network reachability.
	/// Except for that it starts web requests every X seconds to amend for
	/// Unity's network connection sometimes getting non-reachable for some reason.
	/// Use event OnStatusChange to be informed of network changes.
	/// </summary>
	public class Reachability : MonoSingleton<Reachability>
	{
		public float UpdateIntervalInSeconds = 10f;
		public float UpdateIntervalForFirstUpdateInSeconds = 1f;
		public string Hostname = "http://www.google.com";
		public bool EnableDebug = false;
		
		public enum ReachabilityStatus
		{
			NotReachable,
			ReachableViaWifi,
			ReachableViaCarrier
		};
		
		public event Action<ReachabilityStatus> OnStatusChange;
		public event Action<ReachabilityStatus> OnStatusUpdate;
		
		private float timer;
		private bool isEnabled;
		private bool isInternetReachable;
		private BackgroundWorker backgroundWorker;
		private object lockObject = new object();
		private bool waitingForRequest = false;
		/// <summary>
		/// Defaults to NotReachable, the first enum member, until a check completes.
		/// </summary>
		private ReachabilityStatus status;
		
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Reachability"/> is enabled.
		/// </summary>
		/// <value>
		/// <c>true</c> if enabled; otherwise, <c>false</c>.
		/// </value>
		public bool Enabled
		{
			get { return isEnabled; }
			set 
			{
				isEnabled = value;
				
				// Starts a request now and sets the timer so the first scheduled refresh comes
				// after UpdateIntervalForFirstUpdateInSeconds. With the defaults, the timer starts
				// at 10 - 1 = 9 and passes 10 about one second later.
				if(isEnabled)
				{
					startNewRequest();
					updateTimerToReduceIntervalTimeOfFirstUpdate();
				}
				else
				{
					// Disabling reports NotReachable, firing OnStatusChange if the status was
					// anything else.
					Status = ReachabilityStatus.NotReachable;
				}
			}
		}
		
		public ReachabilityStatus Status
		{
			get { return status; }
			private set
			{
				if(status != value)
				{
					status = value;
					if(OnStatusChange != null)
					{
						OnStatusChange(status);
					}
				}
			}
		}
		
		/// <summary>
		/// Refreshes the status, updated the OnStatusChange event if status has changed.
		/// </summary>
		public void RefreshStatus()
		{
			if(Enabled)
			{
				resetTimer();
				// While the worker is still busy, the request started here is skipped. The
				// coroutine still waits for the running request and uses its result.
				startNewRequest();
				StartCoroutine(WaitForRequestToFinish());
			}
			else
			{
				// silently don't update.
				TBLog.LogWarning("Not enabled, won't do anything!");
			}
		}
		
		public bool IsReachable
		{
			get { return (Status != ReachabilityStatus.NotReachable); }
		}

        protected override void Init()
		{
			// A single worker serves every request: DoWork performs the HEAD request, and
			// RunWorkerCompleted stores its result.
			backgroundWorker = new BackgroundWorker();
			backgroundWorker.WorkerReportsProgress = false;
			backgroundWorker.WorkerSupportsCancellation = false;
			backgroundWorker.DoWork += startWebRequest;
			backgroundWorker.RunWorkerCompleted += onDidGetWebResponse;
		}

        protected override void Unload()
		{
			backgroundWorker.DoWork -= startWebRequest;
			backgroundWorker.RunWorkerCompleted -= onDidGetWebResponse;
			backgroundWorker = null;
		}
		
		#region web requests
		private void startNewRequest()
		{
			if(backgroundWorker != null && ! backgroundWorker.IsBusy)
			{
				// Set before the worker starts, so a coroutine started right after sees the
				// request as pending.
				waitingForRequest = true;
				backgroundWorker.RunWorkerAsync();
			}
		}
		
		private void startWebRequest(object sender, DoWorkEventArgs eventArgs)
		{
			bool result = false;
			WebRequest webRequest = WebRequest.Create(Hostname);
			webRequest.Method = "HEAD";
			// The timeout is a whole number of seconds below the update interval, in milliseconds.
			// With 10 s, (int)(10 - 1) = 9 gives 9000 ms.
			webRequest.Timeout = getTimeoutInSecondsForWebRequest() * 1000;
			
			try
			{
				// Only a 200 response counts as reachable. A WebException, which covers timeouts
				// and error status codes, yields false.
				HttpWebResponse response = (HttpWebResponse) webRequest.GetResponse();
				if(response.StatusCode == HttpStatusCode.OK)
				{
					result = true;
				}
				else
				{
					result = false;
				}
				
				response.Close();
			}
            catch (WebException we)
			{
				TBLog.LogInfo("Reachability: " + we.Message);
				result = false;
			}
			
			// Process http connection Status
			eventArgs.Result = result;
		}

        public int getTimeoutInSecondsForWebRequest()
        {
            return (int) (UpdateIntervalInSeconds - 1f);
        }
		
		private void onDidGetWebResponse(object sender, RunWorkerCompletedEventArgs eventArgs)
		{
			// The result and the flag are written together under the lock; the coroutine polls the
			// flag to learn that the result is ready.
			lock(lockObject)
			{
				isInternetReachable = (bool) eventArgs.Result;
				waitingForRequest = false;
			}
		}
		#endregion


		
		#region Timer
		private void updateTimerToReduceIntervalTimeOfFirstUpdate()
		{
			timer = UpdateIntervalInSeconds - UpdateIntervalForFirstUpdateInSeconds;
		}
		
		private void Update()
		{
			if(Enabled)
			{
				// The comparison is strictly greater, so the refresh runs on the first frame after
				// the timer passes the interval; RefreshStatus then resets it to zero.
				if(timer > UpdateIntervalInSeconds)
				{
					RefreshStatus();
				}
				
				updateTimer();
			}
		}
		
		private void updateTimer()
		{
			timer += Time.deltaTime;
		}

		private void resetTimer()
		{
			timer = 0;
		}



		#endregion
		
		#region check status
		private IEnumerator WaitForRequestToFinish()
		{
			while (waitingForRequest)
			{
				yield return new WaitForSeconds(0.5f);
            }
			
			updateStatus();
		}
		
		/// <summary>
		/// A failed HEAD request always means NotReachable. After a success, a local area network
		/// reading from Unity means Wifi, and anything else means Carrier, including Unity
		/// reporting no connection.
		/// </summary>
		private void updateStatus()
		{
			// update current reachability status.
			if(isInternetReachable == false)
			{
				Status = ReachabilityStatus.NotReachable;
			}
			else if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
			{
				Status = ReachabilityStatus.ReachableViaWifi;
			}
			else
			{
				Status = ReachabilityStatus.ReachableViaCarrier;
			}
			
			// update listeners.
			if(OnStatusUpdate != null)
			{
				OnStatusUpdate(Status);
			}
		}
		#endregion
		
		private void OnGUI()
		{
			if(EnableDebug)
			{
                // Scales the GUI matrix and places a 400 by 400 area centred on the screen in
                // scaled coordinates.
                Vector3 scale = TBUtils.GetOnGUIScale();
                GUI.matrix = Matrix4x4.Scale(scale);
				GUI.color = Color.magenta;
                GUILayout.BeginArea(new Rect(Screen.width / scale.x / 2 - 200, Screen.height / scale.y / 2 - 200, 400 ,400));
				GUILayout.Label("Current Reachability Status: " + Status.ToString());
				
				// Each forcing button first disables checks, which by itself sets NotReachable,
				// and then assigns the chosen status. Forcing Wifi from Carrier therefore fires
				// OnStatusChange twice: NotReachable, then Wifi.
				if(GUILayout.Button("Disable Reachability => NotReachable"))
				{
					Enabled = false;
					Status = ReachabilityStatus.NotReachable;
				}
				
				if(GUILayout.Button("Disable Reachability => ReachableViaWifi"))
				{
					Enabled = false;
					Status = ReachabilityStatus.ReachableViaWifi;
				}
				
				if(GUILayout.Button("Disable Reachability => ReachableViaCarrier"))
				{
					Enabled = false;
					Status = ReachabilityStatus.ReachableViaCarrier;
				}
				
				if(GUILayout.Button("Enable Reachability"))
				{
					Enabled = true;
				}
				
				GUILayout.EndArea();
			}
		}
	}
}
