/*
 * Gives this object's renderer, or its particle system's renderer, a copied material with the
 * chosen render queue once in Start, leaving the shared material unchanged for other objects.
 */
using UnityEngine;

namespace com.seldelix.games.shared.helper {
	public class SetRenderQueue : MonoBehaviour {
		
		public int renderQueue = 3000;
		
		private int currentQueue;
		
		private Material mMat;
		
		private void Start () {
			UpdateRenderQueue();
		}
		
		
		private void UpdateRenderQueue () {
			// currentQueue starts at 0, so a renderQueue of 0 leaves the material untouched.
			if(currentQueue != renderQueue)
			{
				Renderer renderer = this.renderer;
				if (renderer == null) {
					ParticleSystem particleSystem = this.GetComponent<ParticleSystem>();
					if (particleSystem != null) {
						renderer = particleSystem.renderer;
					}
				}
				if (renderer != null) {
					mMat = new Material(renderer.sharedMaterial);
					mMat.renderQueue = renderQueue;
					renderer.material = mMat;
				}
				currentQueue = renderQueue;
			}
		}
	}
}
