using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Crusher.Core.Saving;
using Crusher.Enums;
using Crusher.UI;
using Facebook.Unity;
using UnityEngine;

namespace Crusher.Core
{
    public class Player : MonoBehaviour
    {
        public List<Ore> AllAvailableOres;
        public List<WheelObject> AllAvailableWheels;
        public List<WheelObject> AllPremiumWheels;
        public List<Item> AllAvailableItems;
        public List<Recipe> AllRecipes;
        public Trophies trophies;
        public int allChestCount;

        public List<Item> PlayerItems { get; set; } = new List<Item>();
        public List<Chest> PlayerChests { get; set; } = new List<Chest>();

        public int chestNumber;

        public Wheel Wheel { get; set; } = new Wheel();
        public Generator Generator { get; set; } = new Generator();
        public ProductionLine ProductionLine { get; set; } = new ProductionLine();

        /// <summary>
        /// Setting this stops OreGenerator before swapping the pooled resource and restarts it
        /// afterwards, so generation resumes with the new ore. It needs OreGenerator.Instance to
        /// exist, including when Awake sets it.
        /// </summary>
        public Ore CurrentOre
        {
            get => _CurrentOre;
            set
            {
                OreGenerator.Instance.StopGeneration();
                _CurrentOre = value;
                OreGenerator.Instance.Pool.ChangePooledResource(value);
                OreGenerator.Instance.StartGeneration();
            }
        }

        public Ore LastUnlockedOre { get; set; }

        public bool TurboActive { get; set; }

        /// <summary>
        /// True once the sixth ore (index 5) or a later one is unlocked. If LastUnlockedOre is not
        /// in the list, IndexOf returns -1 and this is false.
        /// </summary>
        public bool TurboAvailable
        {
            get
            {
                int unlockedValue = AllAvailableOres.IndexOf(LastUnlockedOre);
                return unlockedValue > 4;
            }
        }

        /// <summary>
        /// Same check with a higher bar: the tenth ore (index 9) or later.
        /// </summary>
        public bool PressAvailable
        {
            get
            {
                int unlockedValue = AllAvailableOres.IndexOf(LastUnlockedOre);
                return unlockedValue > 8;
            }
        }

        /// <summary>
        /// Cap on AdRemainingTime, checked only before AddBonusFromAd adds more time.
        /// </summary>
        float MaxAdTime = 2 * 60 * 60;   // 2 hours in seconds

        public float AdRemainingTime { get; set; }
        public float AdBonus { get; set; }

        public bool PressWorking { get; set; }

        public static Player Instance;
        public double crushedAmount = 0;

        public WheelObject selectedWheel;

        public PurchesManager InAppManager;

        private WheelHolder[] wheelsOnScene;

        private float idleTime;

        private Ore _CurrentOre;
        private float _volume = 1f;

        public BigInteger playerMoney = new BigInteger(0);

        Coroutine idleCoroutine;

        /// <summary>
        /// Instance is assigned first, before anything else runs here. LoadPlayer runs after the
        /// defaults for CurrentOre and LastUnlockedOre are set, and its result is kept as idleTime
        /// for ShowIdleIncome.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            InitFacebook();

            CurrentOre = AllAvailableOres[0];
            LastUnlockedOre = AllAvailableOres[0];

            idleTime = PlayerDataLogic.LoadPlayer();
            InAppManager = new PurchesManager(AllPremiumWheels);
        }

        private void Start()
        {
            OreGenerator.Instance.MyStart();
            // Fills only the first two holders found with the "wheel" tag, so the scene needs at
            // least two such objects or the indexing throws.
            GameObject[] wheelObjects = GameObject.FindGameObjectsWithTag("wheel");
            wheelsOnScene = new WheelHolder[wheelObjects.Length];
            wheelsOnScene[0] = wheelObjects[0].GetComponent<WheelHolder>();
            wheelsOnScene[1] = wheelObjects[1].GetComponent<WheelHolder>();

            RefreshPanels();
            RefreshWheels();

            idleCoroutine = StartCoroutine(ShowIdleIncome());
            StartCoroutine(ProgressTime());
            StartCoroutine(ChestsCountdown());
        }

        /// <summary>
        /// Runs forever, one tick per second. Each tick adds one to the time-based achievements and
        /// sets the unlock achievements. "The Collector" gets the unlocked ore's index plus one,
        /// e.g. index 4 gives 5.
        /// </summary>
        IEnumerator ProgressTime()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);

                GameGrind.Journal.Increment("Short-term Crushing", 1);
                GameGrind.Journal.Increment("Long running Crushing Task", 1);
                GameGrind.Journal.Increment("Daily Work Shift", 1);
                GameGrind.Journal.Increment("Crushing Marathon", 1);

                if (TurboAvailable)
                {
                    GameGrind.Journal.SetValue("Furious Power", 1, true, true);
                }

                if (PressAvailable)
                {
                    GameGrind.Journal.SetValue("Hydraulic Behemoth", 1, true, true);
                }

                GameGrind.Journal.SetValue("The Collector", AllAvailableOres.IndexOf(LastUnlockedOre) + 1, true, false);

                // All-Master is granted once every other achievement is completed.
                if (GameGrind.Journal.achievementMaster.TrueForAll((a) => a.completed || a.title == "All-Master"))
                {
                    GameGrind.Journal.SetValue("All-Master", 1, true, true);
                }
            }
        }

        /// <summary>
        /// The 2.5 s delay runs before idleCoroutine is cleared. A resume inside that window starts
        /// no second payout, but a resume later on, even while this waits for an ad, can start one.
        /// </summary>
        IEnumerator ShowIdleIncome()
        {
            yield return new WaitForSeconds(2.5f);

            idleCoroutine = null;

            if (idleTime > 1)
            {
                BigInteger bonus = new BigInteger(0);

                // Capped at 5 days (432000 s). Example: 3600 s at Speed 2.5 gives 1440 ores; with
                // oreValue 10 the bonus is 1440 × 5 = 7200.
                float idleSeconds = Math.Min(idleTime, 5 * 24 * 3600f); // 5 days in seconds

                float ores = idleSeconds / Generator.Speed;

                bonus += (BigInteger)(ores * (CurrentOre.oreValue / 2));

                idleTime = 0;
                // The bonus is paid here whether or not an ad ever loads. The dialog's confirm
                // action pays the same bonus and crushed weight again, which is what doubles it.
                playerMoney += bonus;

                float idleCrushed = ores * (CurrentOre.weight / 2);
                crushedAmount += idleCrushed;

                int tries = 0;

                // Waits up to four 10 s tries (40 s) for the rewarded ad. If it still isn't
                // loaded, no dialog is shown.
                while (!GoogleAds.Instance.RewardedAd.IsLoaded() && tries < 4)
                {
                    yield return new WaitForSeconds(10f);
                    tries++;
                }

                if (GoogleAds.Instance.RewardedAd.IsLoaded())
                {
                    // The crushed weight is divided by 1000 and shown with three decimals,
                    // labelled T.
                    ConfirmationDialog.Instance.ShowDialog("Idle Income", $"While you were away your crusher produced:\r\n\r\n<sprite=\"gold_coin\" index=0> {bonus}\r\n<size=70%>Crushed {string.Format("{0:#,0.000}", idleCrushed / 1000)}<size=40%>T",
                        () =>
                        {
                            Instance.playerMoney += bonus;
                            Instance.crushedAmount += idleCrushed;
                            GoogleAds.Instance.RewardedAd.Show();
                        }, null, "x2 income!\r\n(Ad)", "Cancel");
                }
            }
        }

        /// <summary>
        /// Counts down only chests whose opened flag is set, one per second, with no lower bound on
        /// timeToOpen.
        /// </summary>
        IEnumerator ChestsCountdown()
        {
            while (true)
            {
                foreach (var chest in PlayerChests)
                {
                    if (chest.opened)
                    {
                        chest.timeToOpen--;
                    }
                }
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// While time remains it drains by frame time. Once it reaches zero, every frame pins it at
        /// 0 and resets AdBonus to 1, which ends any doubled bonus.
        /// </summary>
        void Update()
        {
            if (AdRemainingTime > 0)
            {
                AdRemainingTime -= Time.deltaTime;
            }
            else
            {
                AdRemainingTime = 0;
                AdBonus = 1;
            }
        }

        #region Focus & Quit
        /// <summary>
        /// Saves on pause. On resume it reloads and reschedules the idle payout, unless a
        /// ShowIdleIncome is still in its opening delay.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                PlayerDataLogic.SavePlayer();
            }
            else
            {
                if (idleCoroutine == null)
                {
                    idleTime = PlayerDataLogic.LoadPlayer();
                    idleCoroutine = StartCoroutine(ShowIdleIncome());
                }
            }
        }

        void OnApplicationQuit()
        {
            PlayerDataLogic.SavePlayer();
        }
        #endregion       

        #region Player Related
        /// <summary>
        /// Replacing the three upgrade objects resets all their stats and levels. LastUnlockedOre
        /// only moves forward, and money goes back to zero before the panels are redrawn.
        /// </summary>
        public void ResetPlayer(Ore targetOre)
        {
            Wheel = new Wheel();
            Generator = new Generator();
            ProductionLine = new ProductionLine();

            CurrentOre = targetOre;
            if (AllAvailableOres.IndexOf(targetOre) > AllAvailableOres.IndexOf(LastUnlockedOre))
            {
                LastUnlockedOre = targetOre;
            }
            playerMoney = new BigInteger(0);

            RefreshPanels();
            GameGrind.Journal.Increment("Always in the move", 1);
            GameGrind.Journal.Increment("The Collector", 1);
        }

        /// <summary>
        /// Adds 5 minutes while under the 2-hour cap. The check runs before adding, so the total
        /// can overshoot, e.g. 7000 s becomes 7300 s.
        /// </summary>
        public void AddBonusFromAd()
        {
            if (AdRemainingTime < MaxAdTime)
            {
                AdRemainingTime += 5 * 60;
                AdBonus = 2f;
            }
        }

        /// <summary>
        /// Charges only when the balance covers the cost, and runs the action after deducting it.
        /// Returns false without charging or calling the action.
        /// </summary>
        public bool BuyElement(BigInteger cost, Action upgradeAction)
        {
            if (playerMoney >= cost)
            {
                playerMoney -= cost;
                upgradeAction();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the other overload, but the action is called with true.
        /// </summary>
        public bool BuyElement(BigInteger cost, Action<bool> upgradeAction)
        {
            if (playerMoney >= cost)
            {
                playerMoney -= cost;
                upgradeAction(true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// rotationPower is RotationSpeed / 100, so 150 gives 1.5. Crushed weight uses the same
        /// rotation and teeth factors, but not value, turbo or ad bonus.
        /// </summary>
        public void Collect(Ore ore)
        {
            // Money is ore value times the production multiplier and the ad bonus, then times
            // turbo, rotation and teeth.
            float money = ore.oreValue * ProductionLine.ProductionValue * AdBonus;

            if (TurboActive)
            {
                money *= Wheel.TurboPower;
            }

            float rotationPower = Wheel.RotationSpeed / 100;
            float toothCount = Wheel.ToothCount / 3;

            money *= rotationPower;
            money *= toothCount;

            playerMoney += (BigInteger)money;

            float crushed = ore.weight * rotationPower * toothCount;
            crushedAmount += crushed;

            // Clamped so a very large total does not overflow the int the achievement journal
            // takes.
            int converted = crushedAmount > int.MaxValue ? int.MaxValue : (int)crushedAmount;

            GameGrind.Journal.SetValue("Crushing Apprentiece", converted, true, true);
            GameGrind.Journal.SetValue("Crushing Novice", converted, true, true);
            GameGrind.Journal.SetValue("Advanced Crusher", converted, true, true);
            GameGrind.Journal.SetValue("Crushing Master", converted, true, true);
        }
        #endregion       

        #region Chests 

        /// <summary>
        /// Grows with the square of number: 0 → 20, 3 → 9 × 25 + 20 = 245.
        /// </summary>
        public int CalculateChestPrice(int number)
        {
            int chestPrice = (int)(Math.Pow(number, 2) * 25 + 20);
            return chestPrice;
        }

        public bool SpecialConditionsFinished(WheelCondition conditions)
        {
            // The key is the enum member's name. Only a stored value of 2 counts as finished, and
            // an unset key reads as 0.
            int value = PlayerPrefs.GetInt(Enum.GetName(typeof(WheelCondition), conditions), 0);
            return (value == 2);
        }

        public void FinishCondition(WheelCondition condition)
        {
            PlayerPrefs.SetInt(Enum.GetName(typeof(WheelCondition), condition), 2);
        }
        #endregion

        #region Refresh methods
        /// <summary>
        /// Each panel is refreshed only if its Instance exists, so this can run before the panels
        /// are created.
        /// </summary>
        void RefreshPanels()
        {
            if (WheelBonusPanel.Instance != null)
                WheelBonusPanel.Instance.DisplayAll();

            if (LineBonusPanel.Instance != null)
                LineBonusPanel.Instance.DisplayAll();

            if (GeneratorBonusPanel.Instance != null)
                GeneratorBonusPanel.Instance.DisplayAll();
        }

        /// <summary>
        /// Gives every wheel holder the selected wheel's parts, so selectedWheel must be set.
        /// </summary>
        void RefreshWheels()
        {
            foreach (var wheel in wheelsOnScene)
            {
                wheel.ChangeWheelGraphics
                    (selectedWheel.wheelShield, selectedWheel.fireAdd, selectedWheel.arm, selectedWheel.tooth);
            }
        }

        #endregion

        /// <summary>
        /// Clears only in-memory items and chests and resets the chest counter. This method makes
        /// no PlayerPrefs call.
        /// </summary>
        public void DeleatePlayerPrefs()
        {
            PlayerItems.Clear();
            PlayerChests.Clear();
            chestNumber = 0;
        }

        /// <summary>
        /// The setter applies the value to AudioSources that exist at that moment; sources created
        /// later keep their own volume. Any exception is logged, not rethrown.
        /// </summary>
        public float Volume
        {
            get => _volume;
            set
            {
                try
                {
                    _volume = value;
                    AudioSource[] sources = FindObjectsOfType<AudioSource>();
                    foreach (var source in sources)
                    {
                        source.volume = value;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Initialises the Facebook SDK once. If it is already initialised, this only records an
        /// app activation.
        /// </summary>
        void InitFacebook()
        {
            try
            {
                if (!FB.IsInitialized)
                {
                    FB.Init(InitCallback, OnHideUnity);
                }
                else
                {
                    FB.ActivateApp();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        /// <summary>
        /// Stops game time while the Facebook UI hides the game, and restores it at scale 1 when
        /// the game is shown again.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                Time.timeScale = 0;
            }
            else
            {
                Time.timeScale = 1;
            }
        }
    }
}
