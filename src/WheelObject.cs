/*
 * Asset describing a wheel. It holds its sprites and required ore, and store data: ProductType
 * defaulting to NonConsumable, the Key that BuyDialog sends, per-store keys and a display Cost
 * string. It also has a specialCondition flag with a WheelCondition type.
 */
using UnityEngine;
using Crusher.Enums;
using UnityEngine.Purchasing;

[CreateAssetMenu(fileName = "WheelObject", menuName = "Wheels")]
public class WheelObject : ScriptableObject
{
    public bool Premium;
    public bool specialCondition;
    public new string name;
    public Sprite icon;
    public Sprite wheelShield;
    public Sprite arm;
    public Sprite fireAdd;
    public Sprite tooth;
    public Ore requiredOre;
    public ProductType ProductType = ProductType.NonConsumable;
    public string Key;
    public string GoogleplayKey;
    public string AppstoreKey;
    public string Cost;
    public Crusher.Enums.WheelCondition conditionType;
}
