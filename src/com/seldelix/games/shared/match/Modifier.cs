/*
 * Base for piece behaviours; CopyValues copies a template's settings into a new instance.
 */
using UnityEngine;

namespace com.seldelix.games.shared.match
{
	public abstract class Modifier : MonoBehaviour
	{
		public abstract void CopyValues(Modifier other);
	}
}
