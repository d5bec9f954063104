/*
 * Asset for one item, holding a display name and sprite, used by recipes and trophies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item", menuName = "Items")]
public class Item : ScriptableObject
{
    public new string name;
    public Sprite sprite;
}
