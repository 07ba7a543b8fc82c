/*
 * Two containment tests for Bounds: Encapsulates checks that both corner points of the other box
 * lie inside this one on all three axes, while Encapsulates2D compares only x and y with strict
 * inequalities, so a shared edge returns false.
 */
using UnityEngine;
namespace com.seldelix.games.shared.helper {
	
	public static class BoundsExtension {
		public static bool Encapsulates (this Bounds instance, Bounds Encapsulating) {
			return instance.Contains (Encapsulating.min) && instance.Contains (Encapsulating.max);
		}
		
		public static bool Encapsulates2D (this Bounds instance, Bounds Encapsulating) {
			return instance.min.x < Encapsulating.min.x && instance.min.y < Encapsulating.min.y && instance.max.x > Encapsulating.max.x && instance.max.y > Encapsulating.max.y;
		}
	}
}
