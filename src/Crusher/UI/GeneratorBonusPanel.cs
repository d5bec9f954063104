/*
 * Drives six upgrade buttons for the generator and the press: each shows the current stat and its
 * cost, and a click tries to buy the next level. Start wires the clicks and calls DisplayAll once;
 * after that a button is redrawn only when its own purchase succeeds, or when other code calls
 * DisplayAll through the static Instance. Each Display method writes the stat to descriptionPro,
 * the compact cost to cost, and the exact cost to UpgradeButton.UpgradeCost, which that component
 * compares with the player's money to dim the button.
 */
using Crusher.Core;
using System.Numerics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher.UI
{
    public class GeneratorBonusPanel : MonoBehaviour
    {
        [Header("References")]
        public Button generatorSpeed;
        public Button generatorCount;
        public Button generatorGravity;
        public Button pressTime;
        public Button pressRegen;
        public Button pressSpeed;

        /// <summary>
        /// Assigned in Awake, so it points to the panel that woke last and is ready for other
        /// objects by their Start.
        /// </summary>
        public static GeneratorBonusPanel Instance;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            generatorSpeed.onClick.AddListener(UpgradeGeneratorSpeed);
            generatorCount.onClick.AddListener(UpgradeGeneratorCount);
            generatorGravity.onClick.AddListener(UpgradeGeneratorGravity);
            pressTime.onClick.AddListener(UpgradePressTime);
            pressRegen.onClick.AddListener(UpgradePressRegen);
            pressSpeed.onClick.AddListener(UpgradePressSpeed);
            // Runs after the listeners are attached to fill each button with its starting stat and
            // cost.
            DisplayAll();
        }

        public void DisplayAll()
        {
            DisplayGeneratorSpeed();
            DisplayGeneratorCount();
            DisplayGravity();
            DisplayPressTime();
            DisplayPressRegenTime();
            DisplayPressSpeed();
        }

        #region Stats

        void DisplayGeneratorSpeed()
        {
            var button = generatorSpeed.GetComponent<UI.UpgradeButton>();
            // Shows 60 divided by Speed, so a Speed of 2 displays 30 /min and 0.75 displays 80
            // /min.
            button.descriptionPro.text = $"{(60f / Player.Instance.Generator.Speed).ToString("0.##")}<size=70%> /min";
            button.cost.text = $"{Player.Instance.Generator.SpeedUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.SpeedUpgradeCost;
        }

        void DisplayGeneratorCount()
        {
            var button = generatorCount.GetComponent<UI.UpgradeButton>();
            button.descriptionPro.text = $"{Player.Instance.Generator.MaxCount}";
            button.cost.text = $"{Player.Instance.Generator.CountUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.CountUpgradeCost;
        }

        void DisplayGravity()
        {
            var button = generatorGravity.GetComponent<UI.UpgradeButton>();
            // Gravity is scaled by 9.81 for display, so a value of 2 shows 19.62 m/s2.
            button.descriptionPro.text = $"{(Player.Instance.Generator.Gravity * 9.81f).ToString("0.##")}\n<size=70%> m/s2";
            button.cost.text = $"{Player.Instance.Generator.GravityUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.GravityUpgradeCost;
        }

        void DisplayPressTime()
        {
            var button = pressTime.GetComponent<UI.UpgradeButton>();
            // The 0.## format drops trailing zeros, so 1.50 shows as 1.5s and 3 as 3s.
            button.descriptionPro.text = $"{Player.Instance.Generator.PressTime.ToString("0.##")}<size=70%>s";
            button.cost.text = $"{Player.Instance.Generator.PressTimeUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.PressTimeUpgradeCost;
        }

        void DisplayPressRegenTime()
        {
            var button = pressRegen.GetComponent<UI.UpgradeButton>();
            // The value reaches string.Format already as text, so the digits come from the inner
            // 0.## format: a PressRegen of 0.5 shows 30 s/min.
            button.descriptionPro.text = $"{string.Format("{0:#,0.00}", (Player.Instance.Generator.PressRegen * 60f).ToString("0.##"))}\n<size=70%> s/min";
            button.cost.text = $"{Player.Instance.Generator.PressRegenUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.PressRegenUpgradeCost;
        }

        void DisplayPressSpeed()
        {
            var button = pressSpeed.GetComponent<UI.UpgradeButton>();
            button.descriptionPro.text = $"{Player.Instance.Generator.PressSpeed.ToString("0.##")}<size=70%>m/s";
            button.cost.text = $"{Player.Instance.Generator.PressSpeedUpgradeCost.Compact()}";
            button.UpgradeCost = Player.Instance.Generator.PressSpeedUpgradeCost;
        }
        #endregion

        #region Upgrades

        void UpgradeGeneratorSpeed()
        {
            // BuyElement gets the cost as read before the purchase and the upgrade method as a
            // delegate, and returns whether the purchase went through; only then is this one
            // button redrawn with its new level and cost.
            var result = Player.Instance.BuyElement(Player.Instance.Generator.SpeedUpgradeCost, Player.Instance.Generator.UpgradeSpeed);
            if (result)
            {
                DisplayGeneratorSpeed();
            }
        }

        void UpgradeGeneratorCount()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Generator.CountUpgradeCost, Player.Instance.Generator.UpgradeMaxCount);
            if (result)
            {
                DisplayGeneratorCount();
            }
        }

        void UpgradeGeneratorGravity()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Generator.GravityUpgradeCost, Player.Instance.Generator.UpgradeGravity);
            if (result)
            {
                DisplayGravity();
            }
        }

        void UpgradePressTime()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Generator.PressTimeUpgradeCost, Player.Instance.Generator.UpgradePressTime);
            if (result)
            {
                DisplayPressTime();
            }
        }

        void UpgradePressRegen()
        {
            var result = Player.Instance.BuyElement(Player.Instance.Generator.PressRegenUpgradeCost, Player.Instance.Generator.UpgradePressRegen);
            if (result)
            {
                DisplayPressRegenTime();
            }
        }

        void UpgradePressSpeed()
        {
            // As with the other upgrades, a failed purchase leaves the button text and cost
            // unchanged.
            var result = Player.Instance.BuyElement(Player.Instance.Generator.PressSpeedUpgradeCost, Player.Instance.Generator.UpgradePressSpeed);
            if (result)
            {
                DisplayPressSpeed();
            }
        }
        #endregion
    }
}
