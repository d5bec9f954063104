/*
 * Asset for one ore type: value, required tons, weight, sprites, big-ore prefab, and the clip
 * whose name SoundChanger loads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Ore", menuName = "Ores")]
public class Ore : ScriptableObject
{
    public new string name;
    public long oreValue;
    public long requiredTons;
    public float weight;
    public Sprite sprite;
    public Sprite requirementSprite;
    public GameObject bigOre;
    public AudioClip audioClip;
}
