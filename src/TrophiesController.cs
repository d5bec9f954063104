/*
 * On each enable, finds the trophies whose name matches an item the player holds and shows them in
 * the slots in order.
 */
using System.Collections.Generic;
using System.Linq;
using Crusher.Core;
using UnityEngine;

public class TrophiesController : MonoBehaviour
{
    public List<GameObject> trophiesSlots;
    private List<Item> collectedTrophies;

    void OnEnable()
    {
        GetCollectedTrophies();
        PassTrophiesInfo();
    }

    private void GetCollectedTrophies()
    {
        var trophies = Player.Instance.trophies.trophiesList;
        collectedTrophies = new List<Item>();
        foreach (var trophie in trophies)
        {
            // Trophies are matched to the player's items by name, so any held item with a trophy's
            // name counts as collected.
            if (Player.Instance.PlayerItems.FirstOrDefault(i => i.name == trophie.name) != null)
            {
                collectedTrophies.Add(trophie);
            }
        }
    }

    private void PassTrophiesInfo()
    {
        // Slots are filled from index 0 in trophy-list order, so there must be at least as many
        // slots as collected trophies. Cells are never reset here.
        for (int i = 0; i < collectedTrophies.Count; i++)
        {
            var trophie = trophiesSlots[i].GetComponent<TrophieCell>();
            trophie.trophieName = collectedTrophies[i].name;
            trophie.DisplayTrophie();
        }
    }
}
