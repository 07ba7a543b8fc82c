/*
 * Rotates the object by one mark each time more than 1/Speed seconds have passed.
 */
using UnityEngine;

namespace com.next.nguiextensions
{
	public class ActivityIndicator : MonoBehaviour
	{
		public int Speed = 20;
		public int NumberOfMarksInGraphic = 12;
		private float time = 0;
		float timeDelay;
		
		private void Awake()
		{
			// Read only once. Speed 20 gives 0.05 s, and Speed 0 gives infinity, so the object
			// never turns.
			timeDelay = 1f / Speed;
		}
		
		private void Update()
		{
			if (time > timeDelay)
			{
				// Integer division: 12 marks give 30 degrees and 7 marks give 51.
				gameObject.transform.localEulerAngles = new Vector3(0, 0, gameObject.transform.localEulerAngles.z - 360 / NumberOfMarksInGraphic);
				time = 0;
			}
			time += Time.deltaTime;
		}
	}	
}
