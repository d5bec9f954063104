/*
 * Drives the forge screen. DisplayCurrentItems empties the inventory cells, fills them with the
 * player's chests first and then the non-trophy items, and empties the forge cells. It runs on
 * every enable and after each successful forge. HandleForge opens the forge canvas and matches the
 * items in the forge cells against allRecipes. On a match it swaps the ingredients in PlayerItems
 * for the result and hands that result to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crusher.Core;
using UnityEngine;
using UnityEngine.UI;

public class RefinesController : MonoBehaviour
{
    public List<Recipe> allRecipes;

    public DragAndDropItem itemPrefab;
    public DragAndDropChest chestPrefab;
    public Button forgeButton;
    public List<DragAndDropCell> forgeCells;

    public List<DragAndDropCell> availableCells;

    public ForgeController forgeCanvas;


    // Start is called before the first frame update
    void Start()
    {
        forgeButton.onClick.AddListener(HandleForge);
    }

    void OnEnable()
    {
        DisplayCurrentItems();
    }

    public void DisplayCurrentItems()
    {
        var chests = Player.Instance.PlayerChests;
        var items = Player.Instance.PlayerItems;

        foreach (var cell in availableCells)
        {
            cell.RemoveItem();
        }

        if (chests.Count > 0)
        {
            for (int i = 0; i < availableCells.Count; i++)
            {
                var c = chests[i];

                var display = Instantiate(chestPrefab);
                display.CurrentChest = c;
                display.controller = this;

                var cell = availableCells[i];
                cell.AddItem(display);

                // Stopping at the last chest keeps chests[i] in range when there are more cells
                // than chests. Chests beyond the cell count are not shown.
                if (i >= chests.Count - 1)
                {
                    break;
                }
            }
        }

        if (items.Count > 0)
        {
            var startCell = chests.Count;
            // i runs over the combined chest-then-item index, but cells are filled through
            // startCell. A skipped trophy does not use up a cell. For example, with 2 chests and
            // items [A, T, B] where T is a trophy, A goes to cell 2 and B to cell 3.
            for (int i = chests.Count; i < availableCells.Count && i < chests.Count + items.Count; i++)
            {
                var item = items[i - chests.Count];
                // An item counts as a trophy when its name matches a trophy's name, not when it is
                // the same object.
                var trophy = Player.Instance.trophies.trophiesList.FirstOrDefault(t => t.name == item.name);
                if (trophy != null)
                {
                    continue;
                }

                var display = Instantiate(itemPrefab);
                display.CurrentItem = item;

                var cell = availableCells[startCell];
                cell.AddItem(display);

                startCell++;

                if (i >= chests.Count + items.Count - 1)
                {
                    break;
                }
            }
        }

        foreach (var cell in forgeCells)
        {
            cell.RemoveItem();
        }
    }

    private void HandleForge()
    {
        forgeCanvas.gameObject.SetActive(true);
        // Cleared first, so the canvas gets null when no recipe matches.
        forgeCanvas.SuccessItem = null;
        // This is a deferred LINQ query, so it is read again from the forge cells each time it is
        // enumerated.
        var indigriends = forgeCells.Where(c => c.GetItem() != null).Select(ic => ic.GetItem().CurrentItem);
        // A recipe matches when it has the same number of requirements as the ingredients and each
        // requirement is among them as many times as the recipe names it.
        var query = allRecipes.Where(rec => rec.requirements.Count() == indigriends.Count()).Where(rec =>
        {
            var allValid = true;
            foreach (var req in rec.requirements)
            {
                if (indigriends.Count(i => i == req) != rec.requirements.Count(r => r == req))
                {
                    allValid = false;
                    break;
                }
            }
            return allValid;

        });

        if (query != null && query.Count() > 0)
        {
            var player = Player.Instance;
            foreach (var ind in indigriends)
            {
                // List.Remove takes out one occurrence per ingredient, so two copies of an item in
                // the forge remove two copies from PlayerItems.
                player.PlayerItems.Remove(ind);
            }

            // If several recipes match, the first in allRecipes is used.
            var recepie = query.FirstOrDefault();
            player.PlayerItems.Add(recepie.result);
            forgeCanvas.SuccessItem = recepie.result;

            DisplayCurrentItems();
        }
    }
}
