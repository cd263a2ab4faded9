/*
 * Instantiates either the button prefab or the AreaAbilityFrame prefab through ResourceManager.
 * Both loads pass "AreaAbilityButton" as their third argument, and OnDestroy hands that same
 * string to Unload when a button is destroyed.
 */
using UnityEngine;

using PRIROVEL.Engine;

public class AreaAbilityButton : MonoBehaviour
{
    public static AreaAbilityButton Create(Transform parent = null, bool worldPositionStays = false)
    {
        Object o = SingletonBehaviour<ResourceManager>.Instance.Load("AreaAbilityButton", typeof(GameObject), "AreaAbilityButton");
        var tr = (Instantiate(o) as GameObject).transform;
        tr.gameObject.name = "AreaAbilityButton";
        tr.SetParent(parent, worldPositionStays);
        return tr.gameObject.GetComponent<AreaAbilityButton>();
    }

    /// <summary>
    /// Unlike Create, this returns the bare GameObject rather than a component and lets the caller
    /// choose its name.
    /// </summary>
    public static GameObject CreateSubWindow(Transform parent = null, bool worldPositionStays = false, string name = "AreaAbilityFrame")
    {
        Object o = SingletonBehaviour<ResourceManager>.Instance.Load("AreaAbilityFrame", typeof(GameObject), "AreaAbilityButton");
        var tr = (Instantiate(o) as GameObject).transform;
        tr.gameObject.name = name;
        tr.SetParent(parent, worldPositionStays);
        return tr.gameObject;
    }

    private void OnDestroy()
    {
        // The null check keeps destruction from calling Unload when no ResourceManager instance
        // exists.
        if (SingletonBehaviour<ResourceManager>.Instance != null)
        {
            SingletonBehaviour<ResourceManager>.Instance.Unload("AreaAbilityButton");
        }
    }
}
