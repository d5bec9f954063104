/*
 * Works out which base items can still drop for the player. Each trophy is broken down through the
 * recipe list into the leaf items it is made from. Leaf items already tied up in the player's held
 * items are then removed, one occurrence per match. GenerateDroppableItems sets the player field
 * that AlreadyUsedItems reads, so it is the entry point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code
{
    class ThrophiesLogic
    {
        List<Recipe> recipes;
        Crusher.Core.Player player;

        public ThrophiesLogic(List<Recipe> recipes)
        {
            this.recipes = recipes;
        }

        public List<Item> GenerateDroppableItems()
        {
            // Cached here because AlreadyUsedItems reads this field, so that helper only works
            // after this call.
            player = Crusher.Core.Player.Instance;
            var possibleToCollect = GeneratePossibleItems(player.trophies);

            var usedItems = AlreadyUsedItems();

            // List.Remove drops one occurrence per used item, so counts matter: if trophies need
            // two of an ore and held items account for one, one copy stays droppable.
            foreach (var used in usedItems)
            {
                if (possibleToCollect.Contains(used))
                {
                    possibleToCollect.Remove(used);
                }
            }

            return possibleToCollect;
        }

        private List<Item> AlreadyUsedItems()
        {
            var result = new List<Item>();

            if (player.PlayerItems != null)
            {
                foreach (var item in player.PlayerItems)
                {
                    result.AddRange(GetRequirements(item));
                }
            }

            return result;
        }

        List<Item> GeneratePossibleItems(Trophies trophies)
        {
            List<Item> result = new List<Item>();
            foreach (var trophie in trophies.trophiesList)
            {
                List<Item> requirements = GetRequirements(trophie);
                result.AddRange(requirements);
            }
            return result;
        }

        private List<Item> GetRequirements(Item item)
        {
            List<Item> result = new List<Item>();
            // Only the first recipe producing this item is expanded, recursively. An item with no
            // recipe is a leaf and comes back as itself. For example, if A is made from B and C,
            // and B from D, the result for A is [D, C].
            var rec = recipes.Where(r => r.result == item);
            if(rec != null && rec.Count() > 0)
            {
                foreach (var req in rec.First().requirements)
                {
                    result.AddRange(GetRequirements(req));
                }
            }
            else
            {
                result.Add(item);
            }

            return result;
        }
    }
}
