using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory display of one of the player's items.
/// </summary>
public class DragAndDropItem : MonoBehaviour
{
    public Item CurrentItem;

    void Start()
    {
        if (CurrentItem != null)
        {
            GetComponent<Image>().sprite = CurrentItem.sprite;
        }
    }
}
