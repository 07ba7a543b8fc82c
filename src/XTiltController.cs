/*
 * On each physics step, pushes TargetToFollow along x according to device tilt, then copies its
 * local pose. Tilt up to 0.2 in magnitude is ignored; beyond that, a fixed force of 5 is applied
 * in the direction of the tilt, so 0.35 and 0.9 push equally.
 */
using System;
using UnityEngine;

public class XTiltController : MonoBehaviour {

	public Transform TargetToFollow;
	
	private float movex;
	private float deviceXAcceleration;
	
	private float speed = 5;
	private float moveThreshold = 0.2f;

	private void FixedUpdate()
	{
		if(enabled) {
			// moving
			movex = 0;
			
			deviceXAcceleration = Input.acceleration.x;
			if(Math.Abs(deviceXAcceleration) > moveThreshold) {
					
				movex =Mathf.Sign(deviceXAcceleration) *  speed;
				TargetToFollow.rigidbody.AddForce(movex,0,0);
			}

			transform.localPosition = TargetToFollow.localPosition;
			transform.localRotation = TargetToFollow.localRotation;
		}
	}
}
