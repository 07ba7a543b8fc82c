/*
 * Declares an empty MonoBehaviour in the samples namespace, with no fields or behaviour.
 */
using UnityEngine;

namespace com.next.samples
{
    public class UnzipEpubSample: MonoBehaviour 
    {
    }
}
