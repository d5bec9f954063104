/*
 * Drives the four production line upgrade buttons in the same way as the wheel and generator
 * panels: each shows a stat and its cost, a click tries to buy the next level, and only a
 * successful purchase redraws that button. The class sits outside any namespace, so UpgradeButton
 * is reached through its full name, and DisplayAll, reachable through the static Instance, redraws
 * every button at once.
 */
using Crusher;
using Crusher.Core;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LineBonusPanel : MonoBehaviour
{
    [Header("References")]
    public Button lineSpeed;
    public Button lineToothCount;
    public Button lineToothSize;
    public Button lineValue;

    public static LineBonusPanel Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        lineSpeed.onClick.AddListener(UpgradeLineSpeed);
        lineToothCount.onClick.AddListener(UpgradeLineToothCount);
        lineToothSize.onClick.AddListener(UpgradeLineToothSize);
        lineValue.onClick.AddListener(UpgradeLineValue);
        DisplayAll();
    }

    public void DisplayAll()
    {
        DisplayLineSpeed();
        DisplayToothCount();
        DisplayToothSize();
        DisplayLineSpeed();
        DisplayLineValue();
    }

    #region Stats
    void DisplayLineSpeed()
    {
        var button = lineSpeed.GetComponent<Crusher.UI.UpgradeButton>();
        // The 0.## format drops trailing zeros, so a speed of 1.50 shows as 1.5 m/s.
        button.descriptionPro.text = $"{Player.Instance.ProductionLine.Speed.ToString("0.##")}<size=70%> m/s";
        button.cost.text = $"{Player.Instance.ProductionLine.SpeedUpgradeCost.Compact()}";
        button.UpgradeCost = Player.Instance.ProductionLine.SpeedUpgradeCost;
    }

    void DisplayToothCount()
    {
        var button = lineToothCount.GetComponent<Crusher.UI.UpgradeButton>();
        button.descriptionPro.text = $"{Player.Instance.ProductionLine.ToothCount}";
        button.cost.text = $"{Player.Instance.ProductionLine.CountUpgradeCost.Compact()}";
        button.UpgradeCost = Player.Instance.ProductionLine.CountUpgradeCost;
    }

    void DisplayToothSize()
    {
        var button = lineToothSize.GetComponent<Crusher.UI.UpgradeButton>();
        button.descriptionPro.text = $"{Player.Instance.ProductionLine.ToothSize.ToString("0.##")}<size=70%> m";
        button.cost.text = $"{Player.Instance.ProductionLine.ToothSizeCost.Compact()}";
        button.UpgradeCost = Player.Instance.ProductionLine.ToothSizeCost;
    }

    void DisplayLineValue()
    {
        var button = lineValue.GetComponent<Crusher.UI.UpgradeButton>();
        // ProductionValue is shown as a multiplier with an x prefix, so 2.25 shows x2.25.
        button.descriptionPro.text = $"x{Player.Instance.ProductionLine.ProductionValue.ToString("0.##")}";
        button.cost.text = $"{Player.Instance.ProductionLine.ValueCost.Compact()}";
        button.UpgradeCost = Player.Instance.ProductionLine.ValueCost;
    }
    #endregion

    #region Upgrades
    void UpgradeLineSpeed()
    {
        // BuyElement gets the cost as read before the purchase and the upgrade method as a
        // delegate, and returns whether it went through; only then is this button redrawn with its
        // new level and cost.
        var result = Player.Instance.BuyElement(Player.Instance.ProductionLine.SpeedUpgradeCost, Player.Instance.ProductionLine.UpgradeSpeed);
        if (result)
        {
            DisplayLineSpeed();
        }
    }

    void UpgradeLineToothCount()
    {
        var result = Player.Instance.BuyElement(Player.Instance.ProductionLine.CountUpgradeCost, Player.Instance.ProductionLine.UpgradeToothCount);
        if (result)
        {
            DisplayToothCount();
        }
    }

    void UpgradeLineToothSize()
    {
        var result = Player.Instance.BuyElement(Player.Instance.ProductionLine.ToothSizeCost, Player.Instance.ProductionLine.UpgradeToothSize);
        if (result)
        {
            DisplayToothSize();
        }
    }

    void UpgradeLineValue()
    {
        // The value upgrade uses ValueCost and UpgradeValueLevel; a failed purchase leaves the
        // button unchanged.
        var result = Player.Instance.BuyElement(Player.Instance.ProductionLine.ValueCost, Player.Instance.ProductionLine.UpgradeValueLevel);
        if (result)
        {
            DisplayLineValue();
        }
    }
    #endregion
}
