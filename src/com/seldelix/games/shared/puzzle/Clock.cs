/*
 * Counts time up by each frame's delta and shows it as mm:ss on Label; Reset sets it back to zero.
 */
using UnityEngine;

namespace com.seldelix.games.shared.puzzle
{
	public class Clock : MonoBehaviour
	{
	
		public UILabel Label;
		
		public float CurrentTime { get; set;}
	
		void Update ()
		{
			CurrentTime += Time.deltaTime;
			Label.text = GetTimeAsString (CurrentTime);
		}
	
		public void Reset ()
		{
			CurrentTime = 0.0f;
			Label.text = GetTimeAsString (CurrentTime);
		}
		
		public string GetTimeAsString (float time)
		{
			// It rounds first, so 59.6 s becomes 60 and is shown as "01:00".
			string minutes = (Mathf.RoundToInt (time) / 60).ToString ();
			string seconds = (Mathf.RoundToInt (time) % 60).ToString ();
			if (seconds.Length == 1) {
				seconds = "0" + seconds;
			}
			if (minutes.Length == 1) {
				minutes = "0" + minutes;
			}
			return minutes + ":" + seconds;
		}
	}

}
