/*
 * Holds the production line's stats, a private level counter per stat, and the cost of each stat's
 * next upgrade. Each Upgrade method adds a fixed step to its stat and raises the matching level.
 * Each cost property passes that level to CalculateExponentialCost from Upgradeable. Player reads
 * ProductionValue as a multiplier on every collected ore's money.
 */
using System.Collections.Generic;

namespace Crusher.Core
{
    public class ProductionLine : Upgradeable
    {
        public float Speed { get; set; } = 0.5f;
        public int ToothCount { get; set; } = 1;
        public float ToothSize { get; set; } = 1.3f;
        public float ProductionValue { get; set; } = 1;

        /// <summary>
        /// Levels start at 1 and only grow; they are exposed only through GetLevels.
        /// </summary>
        int speedLevel = 1;
        int countLevel = 1;
        int sizeLevel = 1;
        int valueLevel = 1;

        public Dictionary<string, int> GetLevels()
        {
            Dictionary<string, int> levels = new Dictionary<string, int>();
            levels.Add("speedLevel", speedLevel);
            levels.Add("countLevel", countLevel);
            levels.Add("sizeLevel", sizeLevel);
            levels.Add("valueLevel", valueLevel);
            return levels;
        }

        #region Upgrades
        public void UpgradeSpeed()
        {
            Speed += 0.05f;
            speedLevel++;
        }

        public void UpgradeToothCount()
        {
            ToothCount += 1;
            countLevel++;
        }

        public void UpgradeToothSize()
        {
            ToothSize += 0.05f;
            sizeLevel++;
        }

        public void UpgradeValueLevel()
        {
            // Each upgrade adds 0.2 to the money multiplier, e.g. two upgrades take it from 1 to
            // 1.4, or 40% more per ore.
            ProductionValue += 0.2f;
            valueLevel++;
        }
        #endregion
        #region Costs
        public BigInteger SpeedUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(20), 1.9f, speedLevel, 10f);
            }
        }
        public BigInteger CountUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(20), 2.1f, countLevel, 3f);
            }
        }
        public BigInteger ToothSizeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(15), 2.5f, sizeLevel, 15f);
            }
        }
        public BigInteger ValueCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(200), 2.2f, valueLevel, 4f);
            }
        }
        #endregion
    }

}
