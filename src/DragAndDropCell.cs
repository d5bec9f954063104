using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An inventory or forge cell that holds at most one display as its child.
/// </summary>
public class DragAndDropCell : MonoBehaviour, IDropHandler
{
    public void AddItem(DragAndDropItem item)
    {
        RemoveItem();
        item.transform.SetParent(transform, false);
    }

    public void RemoveItem()
    {
        var item = GetItem();
        if (item != null)
        {
            item.transform.SetParent(null, false);
            Destroy(item.gameObject);
        }
    }

    public DragAndDropItem GetItem()
    {
        return GetComponentInChildren<DragAndDropItem>();
    }

    /// <summary>
    /// An empty cell takes the display that is dropped on it.
    /// </summary>
    public void OnDrop(PointerEventData eventData)
    {
        var item = eventData.pointerDrag?.GetComponent<DragAndDropItem>();
        if (item != null && GetItem() == null)
        {
            item.transform.SetParent(transform, false);
        }
    }
}
