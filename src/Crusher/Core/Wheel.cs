/*
 * Defines the crusher wheel's stats, its upgrade levels and the shared cost formula. Each Upgrade
 * method raises one stat by a fixed step and its level by one. Cost properties recompute from the
 * current level through Upgradeable. GetLevels exposes the levels under field names that
 * PlayerDataLogic reads when saving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crusher.Core
{
    public class Upgradeable
    {
        /// <summary>
        /// The cost is baseCost times (level + 1) raised to costIncrease, with the power converted
        /// to BigInteger before the multiplication. Example: level 1 with 1.7 gives 2^1.7, about
        /// 3.25.
        /// </summary>
        protected BigInteger CalculateExponentialCost(BigInteger baseCost, float costIncrease, int currentLevel)
        {
            var mathCost = Mathf.Pow(currentLevel + 1, costIncrease);
            return baseCost * (BigInteger)mathCost;
        }

        /// <summary>
        /// The exponent also grows by level / divider, so costs steepen as levels rise. For speed
        /// at level 1 this is 1.72, and 2^1.72 is about 3.29. At level 10 it is 1.9, and 11^1.9 is
        /// about 95.
        /// </summary>
        protected BigInteger CalculateExponentialCost(BigInteger baseCost, float costIncrease, int currentLevel, float exponentialInceaseDivider)
        {
            var mathCost = Mathf.Pow(currentLevel + 1, costIncrease + (currentLevel / exponentialInceaseDivider));
            return baseCost * (BigInteger)mathCost;
        }
    }

    public class Wheel : Upgradeable
    {
        public float RotationSpeed { get; set; } = 100;
        public int ToothCount { get; set; } = 3;
        public float ToothSize { get; set; } = 1f;
        public float TurboPower { get; set; } = 1.5f;
        public float TurboRechargeTime { get; set; } = 0.1f;
        public float TurboTime { get; set; } = 5f;

        /// <summary>
        /// Levels start at 1 for the base stats above. Save data stores these levels, not the stat
        /// values.
        /// </summary>
        int speedUpgradeLevel = 1;
        int countLevel = 1;
        int sizeLevel = 1;
        int powerLevel = 1;
        int rechargeLevel = 1;
        int timeLevel = 1;



        public Wheel() {}

        /// <summary>
        /// Keys come from nameof, so they follow the field names; PrepareWheelSaveData looks them
        /// up by these exact strings.
        /// </summary>
        public Dictionary<string, int> GetLevels()
        {
            var dict = new Dictionary<string, int>();
            dict.Add(nameof(speedUpgradeLevel), speedUpgradeLevel);
            dict.Add(nameof(countLevel), countLevel);
            dict.Add(nameof(sizeLevel), sizeLevel);
            dict.Add(nameof(powerLevel), powerLevel);
            dict.Add(nameof(rechargeLevel), rechargeLevel);
            dict.Add(nameof(timeLevel), timeLevel);
            return dict;
        }



        /// <summary>
        /// LoadWheel passes false when replaying a save, so only upgrades made in play increment
        /// the Journal entry.
        /// </summary>
        public void UpgradeRotationSpeed(bool incrementAchievment = true)
        {
            RotationSpeed += 8;
            speedUpgradeLevel++;
            if(incrementAchievment)
                GameGrind.Journal.Increment("Ultra Fast cutters", 1);
        }

        public void UpgradeToothCount(bool incrementAchievment = true)
        {
            ToothCount++;
            countLevel++;
            if (incrementAchievment)
                GameGrind.Journal.Increment("Like the Jaws", 1);
        }

        public void UpgradeToothSize()
        {
            ToothSize += 0.035f;
            sizeLevel++;
        }

        public void UpgradeTurboPower()
        {
            TurboPower += 0.1f;
            powerLevel++;
        }

        public void UpgradeRechangeTime()
        {
            TurboRechargeTime += 0.035f;
            rechargeLevel++;
        }


        public void UpgradeTurboTime()
        {
            TurboTime += 0.35f;
            timeLevel++;
        }

        /// <summary>
        /// Each cost is computed on read from the current level, so it rises right after the
        /// matching Upgrade call.
        /// </summary>
        public BigInteger SpeedUpgradeCost => CalculateExponentialCost(20, 1.7f, speedUpgradeLevel, 50f);

        public BigInteger ToothCountUpgradeCost => CalculateExponentialCost(30, 1.8f, countLevel, 50f);

        public BigInteger ToothSizeUpgradeCost => CalculateExponentialCost(25, 2.2f, sizeLevel, 30f);

        public BigInteger TurboPowerUpgradeCost => CalculateExponentialCost(500, 2.4f, powerLevel, 20f);

        public BigInteger TurboRechargeUpgradeCost => CalculateExponentialCost(550, 2.5f, rechargeLevel, 20f);

        public BigInteger TurboTimeUpgradeCost => CalculateExponentialCost(700, 2.7f, timeLevel, 20f);
    }
}
