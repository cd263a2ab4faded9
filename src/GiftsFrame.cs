/*
 * Closes the gifts popup by running the menu's popup callback, then unloading the "GiftsFrame"
 * scene.
 */
using UnityEngine;

public class GiftsFrame : PFScene
{
    public static void OnClose()
    {
        Menu.PopupCallback();
        PRIROVEL.Engine.SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("GiftsFrame");
    }
}
