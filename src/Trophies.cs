/*
 * Asset listing the trophy items that ThrophiesLogic breaks down through recipes.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Trophies", menuName = "TrophiesList")]
public class Trophies : ScriptableObject
{
    public List<Item> trophiesList;
}
