/*
 * Holds the generator's tunable stats, one private level counter per stat, and the cost of each
 * stat's next upgrade. Each Upgrade method changes its stat and raises the matching level by one.
 * Each cost property passes that level to CalculateExponentialCost from Upgradeable, so buying an
 * upgrade raises the next quote. UpgradeGravity also writes the global 2D physics gravity, so it
 * affects every Rigidbody2D in the scene, not just this object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crusher.Core
{
    public class Generator : Upgradeable
    {
        public float Speed { get; set; } = 2.5f;
        public int MaxCount { get; set; } = 1;
        public float Gravity { get; set; } = 1f;
        public float PressTime { get; set; } = 10f;
        public float PressRegen { get; set; } = 0.1f;
        public float PressSpeed { get; set; } = 1f;

        /// <summary>
        /// Levels start at 1 and only grow; they are private and are read back only through
        /// GetLevels.
        /// </summary>
        int speedLevel = 1;
        int countLevel = 1;
        int gravityLevel = 1;
        int pressTimeLevel = 1;
        int pressRegenLevel = 1;
        int pressSpeedLevel = 1;

        /// <summary>
        /// Builds a fresh dictionary on each call, so callers can change it without touching the
        /// counters. The key strings must match whatever code reads them.
        /// </summary>
        public Dictionary<string, int> GetLevels()
        {
            Dictionary<string, int> levels = new Dictionary<string, int>();
            levels.Add("speedLevel", speedLevel);
            levels.Add("countLevel", countLevel);
            levels.Add("gravityLevel", gravityLevel);
            levels.Add("pressTimeLevel", pressTimeLevel);
            levels.Add("pressRegenLevel", pressRegenLevel);
            levels.Add("pressSpeedLevel", pressSpeedLevel);
            return levels;
        }

        #region Upgrades
        /// <summary>
        /// Speed shrinks by 6% per upgrade, e.g. 2.5 → 2.35 → 2.209. Player divides idle seconds by
        /// this value, so a smaller Speed gives more idle ores.
        /// </summary>
        public void UpgradeSpeed()
        {
            Speed *= 0.94f;
            speedLevel++;
        }

        public void UpgradeMaxCount()
        {
            MaxCount += 1;
            countLevel++;
        }

        /// <summary>
        /// The log prints the gravity in effect before the change. The assignment then scales Earth
        /// gravity by Gravity, e.g. 1.2 gives (0, -11.76, 0).
        /// </summary>
        public void UpgradeGravity()
        {
            Gravity += 0.2f;
            gravityLevel++;
            Debug.Log("Current Gravity : " + Physics2D.gravity);
            Physics2D.gravity = new Vector3(0, -9.8f * Gravity, 0);
        }

        public void UpgradePressTime()
        {
            PressTime += 0.25f;
            pressTimeLevel++;
        }

        public void UpgradePressRegen()
        {
            PressRegen += 0.05f;
            pressRegenLevel++;
        }

        public void UpgradePressSpeed()
        {
            PressSpeed += 0.1f;
            pressSpeedLevel++;
        }
        #endregion
        #region Costs
        public BigInteger SpeedUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(20), 1.8f, speedLevel, 25f);
            }
        }

        public BigInteger CountUpgradeCost
        {
            get
            {
                // The flat 5000 is added after the calculated cost, so even the first count
                // upgrade costs more than 5000.
                return CalculateExponentialCost(new BigInteger(30), 2.7f, countLevel, 3f) + 5000;
            }
        }

        public BigInteger GravityUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(150), 2.7f, gravityLevel, 15f);
            }
        }

        public BigInteger PressTimeUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(500), 2.4f, pressTimeLevel, 20f);
            }
        }

        public BigInteger PressRegenUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(550), 2.5f, pressRegenLevel, 20);

            }
        }

        public BigInteger PressSpeedUpgradeCost
        {
            get
            {
                return CalculateExponentialCost(new BigInteger(700), 2.7f, pressSpeedLevel, 20);
            }
        }
        #endregion
    }
}
