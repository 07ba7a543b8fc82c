/*
 * On Awake, instantiates the assigned Prefab as a child of this GameObject.
 */
using UnityEngine;

public class PrefabSlot : MonoBehaviour
{
    public GameObject Prefab;

    void Awake()
    {
        NGUITools.AddChild(this.gameObject, Prefab);
    }
}
