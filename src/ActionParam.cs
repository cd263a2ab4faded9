/*
 * Spawns the ActionParam prefab through the shared ResourceManager, names it, parents it and
 * returns its ActionParam component. OnDestroy releases the "ActionParam" resource entry again, so
 * each instance made here is paired with one Unload.
 */
using UnityEngine;

using PRIROVEL.Engine;

public class ActionParam : MonoBehaviour
{
    public static ActionParam Create(Transform parent = null, bool worldPositionStays = false)
    {
        Object o = SingletonBehaviour<ResourceManager>.Instance.Load("ActionParam", typeof(GameObject), "ActionParam");
        var tr = (Instantiate(o) as GameObject).transform;
        tr.gameObject.name = "ActionParam";
        tr.SetParent(parent, worldPositionStays);
        return tr.gameObject.GetComponent<ActionParam>();
    }

    private void OnDestroy()
    {
        if (SingletonBehaviour<ResourceManager>.Instance != null)
        {
            SingletonBehaviour<ResourceManager>.Instance.Unload("ActionParam");
        }
    }
}
