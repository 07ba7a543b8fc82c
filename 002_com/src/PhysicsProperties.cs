using System;
using UnityEngine;

[System.Serializable]
public class PhysicsProperties
{
	public string SpriteReferenceId;
	public bool BecomeFree;
	public float Gravity;
	public float Elasticity;
	public float Friction;
	
	public PhysicsProperties (string spriteReferenceId)
	{
		SpriteReferenceId = spriteReferenceId;
		// Defaults: free, 9.8 gravity, 0.1 elasticity and friction 1.
		BecomeFree = true;
		Gravity = 9.8f;
		Elasticity = 0.1f;
		Friction = 1f;
	}
	
}
