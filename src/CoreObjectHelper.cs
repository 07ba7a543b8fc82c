/*
 * Switches the core object between frozen and physics-driven: assigned properties with BecomeFree
 * set freeze it, BecomeFree unset releases it, and any press event releases it.
 */
using UnityEngine;

public class CoreObjectHelper : MonoBehaviour 
{
	private PhysicsProperties physicsProperties;
	
	public PhysicsProperties PhysicsProperties
	{
		set
		{
			physicsProperties = value;

			if(physicsProperties!= null) {
			    if(physicsProperties.BecomeFree) {
				    DisableCoreObjectPhysics(true) ;
			    } else {
				    DisableCoreObjectPhysics(false);
			    }
			}
		}
	}
	
	public void PressEventOccured (bool pressed)
	{
		DisableCoreObjectPhysics(false);
	}
	
	/// <summary>
	/// Passing true makes the body kinematic and turns off gravity and the collider; false turns
	/// all three back.
	/// </summary>
	public void DisableCoreObjectPhysics(bool disabled)
	{
		rigidbody.isKinematic = disabled;
		rigidbody.useGravity = !disabled;
		collider.enabled = !disabled;
    }
}
