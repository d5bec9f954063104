using Crusher.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory display of a collected chest. A click pays for an unopened chest and starts its
/// countdown; once the countdown has run out, a click hands its item to the player.
/// </summary>
public class DragAndDropChest : DragAndDropItem
{
    public Chest CurrentChest;
    public RefinesController controller;
    public Text label;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OpenChest);
    }

    void Update()
    {
        var player = Player.Instance;
        label.text = !CurrentChest.opened ? $"{player.CalculateChestPrice(CurrentChest.chestNumber)}"
            : CurrentChest.timeToOpen > 0 ? $"{CurrentChest.timeToOpen}s" : "Open";
    }

    void OpenChest()
    {
        var player = Player.Instance;
        if (!CurrentChest.opened)
        {
            player.BuyElement(player.CalculateChestPrice(CurrentChest.chestNumber), () => { CurrentChest.opened = true; });
        }
        else if (CurrentChest.timeToOpen <= 0)
        {
            player.PlayerItems.Add(CurrentChest.item);
            player.PlayerChests.Remove(CurrentChest);
            controller.DisplayCurrentItems();
        }
    }
}
