/*
 * An empty MonoBehaviour that declares only a parameterless constructor and holds no state.
 */
using UnityEngine;

namespace Finn
{
	public class Mail : MonoBehaviour {
		public Mail()
		{
		}
	}
}
