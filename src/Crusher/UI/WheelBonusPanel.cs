/*
 * Drives six wheel upgrade buttons, covering rotation speed, teeth and turbo: each shows the
 * current stat and its cost, and a click tries to buy the next level. Start wires the clicks and
 * calls DisplayAll once; afterwards a button is redrawn only when its own purchase succeeds, or
 * when other code calls DisplayAll through the static Instance. Each Display method writes the
 * stat to descriptionPro, the compact cost to cost, and the exact cost to
 * UpgradeButton.UpgradeCost, which that component compares with the player's money to dim the
 * button.
 */
using Crusher.Core;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher.UI
{
    public class WheelBonusPanel : MonoBehaviour
    {
        [Header("References")]
        public Button wheelSpeedUpgradeButton;
        public Button wheelToothCount;
        public Button wheelToothSize;
        public Button wheelTurboPower;
        public Button wheelTurboRechargeTime;
        public Button wheelTurboTime;

        /// <summary>
        /// Assigned in Awake, so it points to the panel that woke last and is ready for other
        /// objects by their Start.
        /// </summary>
        public static WheelBonusPanel Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            wheelSpeedUpgradeButton.onClick.AddListener(UpgradeWheelSpeed);
            wheelToothCount.onClick.AddListener(UpgradeWheelToothCount);
            wheelToothSize.onClick.AddListener(UpgradeWheelToothSize);
            wheelTurboPower.onClick.AddListener(UpgradeWheelTurboPower);
            wheelTurboRechargeTime.onClick.AddListener(UpgradeTurboRechargeTime);
            wheelTurboTime.onClick.AddListener(UpgradeTurboTime);
            // Runs after the listeners are attached to fill each button with its starting stat and
            // cost.
            DisplayAll();
        }

        public void DisplayAll()
        {
            DisplayWheelSpeed();
            DisplayWheelToothCount();
            DisplayWheelToothSize();
            DisplayTurboPower();
            DisplayTurboRechargeTime();
            DisplayTurboTime();
        }

        #region Stats

        void DisplayWheelSpeed()
        {
            var button = wheelSpeedUpgradeButton.GetComponent<UI.UpgradeButton>();
            // RotationSpeed is multiplied by 0.2 for display, so a speed of 30 shows 6 rev/min.
            button.descriptionPro.text = $"{(Player.Instance.Wheel.RotationSpeed * 0.2).ToString("0.##")}\n<size=70%> rev/min";
            button.cost.text = $"{Player.Instance.Wheel.SpeedUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.SpeedUpgradeCost;
        }

        void DisplayWheelToothCount()
        {
            var button = wheelToothCount.GetComponent<UI.UpgradeButton>();
            button.descriptionPro.text = $"{Player.Instance.Wheel.ToothCount}";
            button.cost.text = $"{Player.Instance.Wheel.ToothCountUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.ToothCountUpgradeCost;
        }

        void DisplayWheelToothSize()
        {
            var button = wheelToothSize.GetComponent<UI.UpgradeButton>();
            // The 0.## format drops trailing zeros, so a size of 0.50 shows as 0.5 m.
            button.descriptionPro.text = $"{Player.Instance.Wheel.ToothSize.ToString("0.##")}<size=70%> m";
            button.cost.text = $"{Player.Instance.Wheel.ToothSizeUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.ToothSizeUpgradeCost;
        }

        void DisplayTurboPower()
        {
            var button = wheelTurboPower.GetComponent<UI.UpgradeButton>();
            // The multiplier gets an x prefix, so a power of 1.5 shows x1.5.
            button.descriptionPro.text = $"x{Player.Instance.Wheel.TurboPower.ToString("0.##")}\n";
            button.cost.text = $"{Player.Instance.Wheel.TurboPowerUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.TurboPowerUpgradeCost;
        }

        void DisplayTurboRechargeTime()
        {
            var button = wheelTurboRechargeTime.GetComponent<UI.UpgradeButton>();
            // The value reaches string.Format already as text, so the digits come from the inner
            // 0.## format: a TurboRechargeTime of 0.25 shows 15 s/min.
            button.descriptionPro.text = $"{string.Format("{0:#,0.00}", (Player.Instance.Wheel.TurboRechargeTime * 60f).ToString("0.##"))}\n<size=70%> s/min";
            button.cost.text = $"{Player.Instance.Wheel.TurboRechargeUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.TurboRechargeUpgradeCost;
        }

        void DisplayTurboTime()
        {
            var button = wheelTurboTime.GetComponent<UI.UpgradeButton>();
            // A turbo time of 10 shows as 10 s; fractions keep at most two decimals.
            button.descriptionPro.text = $"{Player.Instance.Wheel.TurboTime.ToString("0.##")}<size=70%> s";
            button.cost.text = $"{Player.Instance.Wheel.TurboTimeUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Wheel.TurboTimeUpgradeCost;
        }
        #endregion

        #region Upgrades

        void UpgradeWheelSpeed()
        {
            // BuyElement gets the cost as read before the purchase and the upgrade method as a
            // delegate, and returns whether the purchase went through; only then is this one
            // button redrawn with its new level and cost.
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.SpeedUpgradeCost, Player.Instance.Wheel.UpgradeRotationSpeed);
            if (result)
            {
                DisplayWheelSpeed();
            }
        }

        void UpgradeWheelToothCount()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.ToothCountUpgradeCost, Player.Instance.Wheel.UpgradeToothCount);
            if (result)
            {
                DisplayWheelToothCount();
            }
        }

        void UpgradeWheelToothSize()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.ToothSizeUpgradeCost, Player.Instance.Wheel.UpgradeToothSize);
            if (result)
            {
                DisplayWheelToothSize();
            }
        }

        void UpgradeWheelTurboPower()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.TurboPowerUpgradeCost, Player.Instance.Wheel.UpgradeTurboPower);
            if (result)
            {
                DisplayTurboPower();
            }
        }

        private void UpgradeTurboRechargeTime()
        {
            // The upgrade method is passed under its name UpgradeRechangeTime; as elsewhere, only
            // a successful purchase redraws the button.
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.TurboRechargeUpgradeCost, Player.Instance.Wheel.UpgradeRechangeTime);
            if (result)
            {
                DisplayTurboRechargeTime();
            }
        }

        private void UpgradeTurboTime()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Wheel.TurboTimeUpgradeCost, Player.Instance.Wheel.UpgradeTurboTime);
            if (result)
            {
                DisplayTurboTime();
            }
        }
        #endregion

    }
}
