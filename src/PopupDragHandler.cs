/*
 * Forwards a pointer click on this object to the assigned popHandler, doing nothing when none is
 * set.
 */
using UnityEngine;

using PRIROVEL.Engine ;
using UnityEngine.EventSystems;      // Required when using Event data.

public class PopupDragHandler : MonoBehaviour, IPointerClickHandler
{
    public PopDelegate popHandler;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (popHandler != null)
        {
            popHandler();
        }
    }
}
