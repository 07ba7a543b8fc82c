/*
 * Modifier that spins its piece about its local z axis each frame. CopyValues takes the speed
 * range and direction from a template of the same type and ignores any other type with a warning.
 */
using UnityEngine;

namespace com.seldelix.games.shared.match
{
	public class RotateObject : Modifier {
	
		public Vector3 Direction = Vector3.forward;
		public float MinRotationSpeed;
		public float MaxRotationSpeed;
		
		public Transform RotateAround;
	
		float rotationSpeed;
	
		// Use this for initialization
		void Start () {
		
			if(RotateAround == null)
				RotateAround = transform;
			
			// The speed is picked in Start, after AddModifier has copied the range, and is in
			// degrees per second.
			rotationSpeed = UnityEngine.Random.Range(MinRotationSpeed, MaxRotationSpeed);
		}
		
		// Update is called once per frame
		void Update () {
		
			transform.Rotate(Vector3.forward, Time.deltaTime * rotationSpeed);
		
		}
		
		public override void CopyValues(Modifier other)
		{
			if(other.GetType() != GetType())
			{
				TBLog.LogWarning("Modifier types don't match, can't copy values!");
					return;
			}
			
			RotateObject tmp = other as RotateObject;
			MinRotationSpeed=tmp.MinRotationSpeed;
			MaxRotationSpeed = tmp.MaxRotationSpeed;
			Direction=tmp.Direction;
		}
	}
}
