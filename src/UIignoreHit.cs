/*
 * Always rejects raycasts, so this element never receives touches.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// UIがタップの判定を受けないようにする
/// </summary>
public class UIignoreHit : MonoBehaviour, ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        return false;
    }
}
