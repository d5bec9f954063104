/*
 * Asset mapping a list of required items, where duplicates count, to one result item.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Recipe", menuName = "Recipes")]
public class Recipe : ScriptableObject
{
    public List<Item> requirements;
    public Item result;
}
