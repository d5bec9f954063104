/*
 * MyStart fills the panel from successItem, so that field must be set first. The headline says
 * trophy when a trophy has the same name as the item.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SuccesPanelController : MonoBehaviour
{
    public Item successItem;
    public Text itemName;
    public Text headLine;
    public Image itemImage;

    public void MyStart()
    {
        itemImage.sprite = successItem.sprite;
        itemName.text = successItem.name;

        var trophie = Crusher.Core.Player.Instance.trophies.trophiesList.FirstOrDefault(t => t.name == successItem.name);
        if (trophie != null)
        {
            headLine.text = "New trophy:";
        }
        else
        {
            headLine.text = "New item:";
        }
    }
}
