/*
 * Asset grouping a list of items under an ore name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ItemGroup", menuName = "ItemGroups")]
public class ItemGroup : ScriptableObject
{
    public string oreName;
    public List<Item> items;
}
