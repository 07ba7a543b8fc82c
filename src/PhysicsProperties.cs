/*
 * Serializable set of physics settings keyed by a sprite reference id; the constructor takes the
 * id and fills every other field from TBConst defaults.
 */
using System;
using UnityEngine;
using com.seldelix.reader.utils;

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
		BecomeFree = TBConst.DEFAULT_BECOME_FREE;
		Gravity = TBConst.DEFAULT_GRAVITY;
		Elasticity = TBConst.DEFAULT_ELASTICITY;
		Friction = TBConst.DEFAULT_FRICTION;
	}
	
}
