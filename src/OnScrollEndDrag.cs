/*
 * Receives end-of-drag events on this UI object; the handler takes no action.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnScrollEndDrag : MonoBehaviour, IEndDragHandler
{
    public ScrollRect scrollRect;

    public void OnEndDrag(PointerEventData eventData)
    {
    }

}
