/*
 * Persists the player's progress to PlayerPrefs as one JSON string and rebuilds it on load. Saving
 * copies Player.Instance into a PlayerSaveData graph, one step per subsystem, stamps the leave
 * time and writes the text under saveKey. Loading parses that text and measures the time since the
 * stored leave time. It then restores basic values, replays saved upgrade levels on fresh
 * Generator, ProductionLine and Wheel objects, rebuilds owned items, and advances chest timers by
 * the time away. Both paths begin with the matching GameGrind.Journal call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crusher.Core.Saving
{
    /// <summary>
    /// Holder of static save and load routines; no member shown uses instance state.
    /// </summary>
    public class PlayerDataLogic
    {
        /// <summary>
        /// PlayerPrefs key for the whole save. Changing it makes earlier saves unreachable, because
        /// LoadPlayer then reads an empty string and returns 0.
        /// </summary>
        const string saveKey = "IdleMineCrusherSave";

        public PlayerDataLogic() { }

        /// <summary>
        /// Save player stats (upgrades, money etc.)
        /// </summary>
        public static void SavePlayer()
        {
            // Journal progress is stored by its own call, separately from the JSON written below.
            GameGrind.Journal.Save();

            var player = Player.Instance;
            PlayerSaveData gameData = new PlayerSaveData();
            MapPlayerToGameData(player, gameData);
            var json = JsonUtility.ToJson(gameData);
            Debug.Log("--SAVE--" + json);
            // This is the only write. If SaveBasicValues throws earlier, nothing new is stored and
            // the previous save stays.
            PlayerPrefs.SetString(saveKey, json);
        }

        /// <summary>
        /// Loads the player.
        /// </summary>
        /// <returns>returns seconds since last game</returns>
        public static float LoadPlayer()
        {
            GameGrind.Journal.Load();

            var json = PlayerPrefs.GetString(saveKey);
            Debug.Log("--LOAD--" + json);
            // With no save yet (first run or cleared prefs), this reports zero seconds away and
            // leaves the player's current state untouched.
            if (string.IsNullOrEmpty(json))
                return 0f;

            // Malformed text is not caught here, so a parse exception reaches the caller.
            var savedData = JsonUtility.FromJson<PlayerSaveData>(json);

            if (savedData == null)
                return 0f;
            var player = Player.Instance;
            // The returned value is the time away in seconds, taken from leaveTime in LoadDate.
            return MapGameSaveDataToPlayerState(savedData, player);
        }

        /// <summary>
        /// Copies the wheel's six levels using the key strings that Wheel.GetLevels builds with
        /// nameof. Renaming a Wheel level field changes its key, and the lookup then throws
        /// KeyNotFoundException. The catch logs it, and every field from that point on stays 0,
        /// which LoadWheel replays as no upgrades.
        /// </summary>
        private static void PrepareWheelSaveData(Player player, PlayerSaveData gameData)
        {
            try
            {
                //-Wheel save
                gameData.wheelData = new WheelLevelsSaveData();
                var wheelLevels = player.Wheel.GetLevels();
                gameData.wheelData.speed = wheelLevels["speedUpgradeLevel"];
                gameData.wheelData.toothSize = wheelLevels["sizeLevel"];
                gameData.wheelData.toothCount = wheelLevels["countLevel"];
                gameData.wheelData.turboTime = wheelLevels["timeLevel"];
                gameData.wheelData.turboPower = wheelLevels["powerLevel"];
                gameData.wheelData.turboRechargeTime = wheelLevels["rechargeLevel"];
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Same pattern for the generator. Values are levels, not stat values, and the keys must
        /// match the strings returned by Generator.GetLevels. After a failed lookup, the remaining
        /// fields stay 0.
        /// </summary>
        private static void PrepareGeneratorSaveData(Player player, PlayerSaveData gameData)
        {
            try
            {
                //-Generator save
                gameData.generatorData = new GeneratorLevelsSaveData();
                var generatorLevels = player.Generator.GetLevels();
                gameData.generatorData.gravity = generatorLevels["gravityLevel"];
                gameData.generatorData.count = generatorLevels["countLevel"];
                gameData.generatorData.speed = generatorLevels["speedLevel"];
                gameData.generatorData.pressTime = generatorLevels["pressTimeLevel"];
                gameData.generatorData.pressRegen = generatorLevels["pressRegenLevel"];
                gameData.generatorData.pressSpeed = generatorLevels["pressSpeedLevel"];
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Production line levels. A key missing from ProductionLine.GetLevels leaves that field
        /// and the ones after it at 0.
        /// </summary>
        private static void PrepareLineSaveData(Player player, PlayerSaveData gameData)
        {
            try
            {
                //-Line save
                gameData.lineData = new LineLevelsSaveData();
                var lineLevels = player.ProductionLine.GetLevels();
                gameData.lineData.speed = lineLevels["speedLevel"];
                gameData.lineData.toothSize = lineLevels["sizeLevel"];
                gameData.lineData.toothCount = lineLevels["countLevel"];
                gameData.lineData.value = lineLevels["valueLevel"];
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Only each owned item's name is stored. LoadRefines resolves names against
        /// AllAvailableItems, so an item's name is its identity in the save. A null PlayerItems
        /// saves an empty list.
        /// </summary>
        private static void PrepareRefinesData(Player player, PlayerSaveData gameData)
        {
            try
            {
                //-Refines save
                gameData.refinesData = new RefinesSaveData();
                gameData.refinesData.refinesNames = new List<string>();
                if (player.PlayerItems != null)
                {
                    foreach (var itemsItem in player.PlayerItems)
                    {
                        gameData.refinesData.refinesNames.Add(itemsItem.name);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Stores each pending chest with its item by name, plus the chestNumber counter. If
        /// reading one chest throws, the chests added before it are kept and the rest are dropped.
        /// </summary>
        private static void PrepareChestsData(Player player, PlayerSaveData gameData)
        {
            try
            {
                gameData.chestsData = new ChestsDataContainer();
                gameData.chestsData.chestsSaveData = new List<ChestsSaveData>();
                gameData.chestsData.collectedChestsCount = player.chestNumber;
                if (player.PlayerChests != null)
                {
                    foreach (var item in player.PlayerChests)
                    {
                        var chest = new ChestsSaveData();
                        chest.alreadyOpened = item.opened;
                        chest.itemName = item.item.name;
                        chest.oreName = item.oreName;
                        chest.chestNumber = item.chestNumber;
                        chest.timeToOpen = item.timeToOpen;
                        gameData.chestsData.chestsSaveData.Add(chest);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// The leave time is stamped first, as a Windows file time from DateTime.Now.ToFileTime.
        /// SaveBasicValues has no catch, so its exceptions abort the whole save. Each Prepare step
        /// catches its own, so one failing subsystem does not stop the others.
        /// </summary>
        private static void MapPlayerToGameData(Player player, PlayerSaveData gameData)
        {
            gameData.leaveTime = DateTime.Now.ToFileTime();
            //-Misc 
            SaveBasicValues(player,gameData);
            PrepareLineSaveData(player, gameData);
            PrepareGeneratorSaveData(player, gameData);
            PrepareWheelSaveData(player, gameData);
            PrepareRefinesData(player, gameData);
            PrepareChestsData(player, gameData);
        }

        private static void SaveBasicValues(Player player, PlayerSaveData gameData)
        {
            // Money is kept as the text from ToString and rebuilt by the BigInteger string
            // constructor in LoadBasicValues.
            gameData.playerMoney = player.playerMoney + "";
            gameData.crushedAmount = player.crushedAmount;
            // Ores and the wheel are saved by name. A null CurrentOre, selectedWheel or
            // LastUnlockedOre throws here.
            gameData.currentOre = player.CurrentOre.name;
            gameData.selectedWheel = player.selectedWheel.name;
            gameData.unlockedOre = player.LastUnlockedOre.name;
            gameData.adBonus = player.AdBonus;
            gameData.adRemainingTime = player.AdRemainingTime;
            gameData.soundVolume = player.Volume;

        }

        /// <summary>
        /// Returns the span between the saved leave time and now. A leaveTime of 0, as in a save
        /// without that field, converts to the year 1601 and hits the year check, which gives a
        /// zero span instead of centuries away. The span is not clamped, so a clock set back gives
        /// a negative value. Conversion errors are logged and give zero.
        /// </summary>
        private static TimeSpan LoadDate(PlayerSaveData gameData)
        {
            try
            {
                var savedTime = DateTime.FromFileTime(gameData.leaveTime);
                var currentTime = DateTime.Now;
                if (savedTime.Year < 1800)
                {
                    savedTime = currentTime;
                }
                var timeSpan = (currentTime - savedTime);
                return timeSpan;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// An exception is logged and skips the remaining assignments, so those player fields keep
        /// their values from before loading.
        /// </summary>
        private static void LoadBasicValues(PlayerSaveData gameData, Player player)
        {
            try
            {
                player.playerMoney = new BigInteger(gameData.playerMoney);
                player.crushedAmount = gameData.crushedAmount;
                // When a saved name no longer exists, the ores set in Awake stay and the first wheel
                // is taken.
                player.CurrentOre = player.AllAvailableOres.FirstOrDefault(t => t.name == gameData.currentOre) ?? player.CurrentOre;
                player.LastUnlockedOre = player.AllAvailableOres.FirstOrDefault(t => t.name == gameData.unlockedOre) ?? player.LastUnlockedOre;
                // The wheel lookup falls back in steps: regular wheels, then premium wheels, then
                // the first regular wheel. AllAvailableWheels therefore needs at least one entry.
                player.selectedWheel = player.AllAvailableWheels.FirstOrDefault(w => w.name == gameData.selectedWheel);
                if (player.selectedWheel == null)
                {
                    player.selectedWheel = player.AllPremiumWheels.FirstOrDefault(w => w.name == gameData.selectedWheel) ?? player.AllAvailableWheels[0];
                }
                player.AdRemainingTime = gameData.adRemainingTime;
                player.AdBonus = gameData.adBonus;
                player.Volume = gameData.soundVolume;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Replaces the wheel with a fresh base-level Wheel and replays each saved level as
        /// upgrades. The first two upgrades pass false, so replaying does not add to the Journal
        /// counters again. Example: saved speed 4 gives three UpgradeRotationSpeed calls, raising
        /// RotationSpeed from 100 to 124 and the level from 1 to 4.
        /// </summary>
        private static void LoadWheel(PlayerSaveData gameData, Player player)
        {
            try
            {
                player.Wheel = new Wheel();
                DoInLoop(gameData.wheelData.speed, () => { player.Wheel.UpgradeRotationSpeed(false); });
                DoInLoop(gameData.wheelData.toothCount, () => { player.Wheel.UpgradeToothCount(false); });
                DoInLoop(gameData.wheelData.toothSize, () => { player.Wheel.UpgradeToothSize(); });
                DoInLoop(gameData.wheelData.turboPower, () => { player.Wheel.UpgradeTurboPower(); });
                DoInLoop(gameData.wheelData.turboRechargeTime, () => { player.Wheel.UpgradeRechangeTime(); });
                DoInLoop(gameData.wheelData.turboTime, () => { player.Wheel.UpgradeTurboTime(); });
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        /// <summary>
        /// Same replay for the production line. Nothing here catches, so an exception leaves
        /// through MapGameSaveDataToPlayerState to LoadPlayer's caller.
        /// </summary>
        private static void LoadProductionLine(PlayerSaveData gameData, Player player)
        {
            player.ProductionLine = new ProductionLine();
            DoInLoop(gameData.lineData.speed, () => { player.ProductionLine.UpgradeSpeed(); });
            DoInLoop(gameData.lineData.toothCount, () => { player.ProductionLine.UpgradeToothCount(); });
            DoInLoop(gameData.lineData.toothSize, () => { player.ProductionLine.UpgradeToothSize(); });
            DoInLoop(gameData.lineData.value, () => { player.ProductionLine.UpgradeValueLevel(); });

        }
        /// <summary>
        /// Same replay for the generator, also without a catch.
        /// </summary>
        private static void LoadGenerator(PlayerSaveData gameData, Player player)
        {
            player.Generator = new Generator();
            DoInLoop(gameData.generatorData.count, () => { player.Generator.UpgradeMaxCount(); });
            DoInLoop(gameData.generatorData.gravity, () => { player.Generator.UpgradeGravity(); });
            DoInLoop(gameData.generatorData.speed, () => { player.Generator.UpgradeSpeed(); });
            DoInLoop(gameData.generatorData.pressTime, () => { player.Generator.UpgradePressTime(); });
            DoInLoop(gameData.generatorData.pressRegen, () => { player.Generator.UpgradePressRegen(); });
            DoInLoop(gameData.generatorData.pressSpeed, () => { player.Generator.UpgradePressSpeed(); });
        }
        /// <summary>
        /// Replaces the owned list with the items matched by saved name. A name with no match adds
        /// FirstOrDefault's default. This must run before LoadChests, which appends to this list.
        /// </summary>
        private static void LoadRefines(PlayerSaveData gameData, Player player)
        {
            player.PlayerItems = new List<Item>();
            foreach (var name in gameData.refinesData.refinesNames)
            {
                var item = player.AllAvailableItems.FirstOrDefault(r => r.name == name);
                player.PlayerItems.Add(item);
            }
        }

        /// <summary>
        /// Restores chests against the time away. An opened chest whose timer ran out goes straight
        /// into PlayerItems and is not kept. Otherwise its timer shrinks by the whole seconds away:
        /// for example, timeToOpen 600 after 250 s away leaves 350. Unopened chests keep their
        /// timer, so only opened ones count down while away.
        /// </summary>
        private static void LoadChests(PlayerSaveData gameData, Player player, TimeSpan timeSpan)
        {
            player.PlayerChests = new List<Chest>();
            // The counter is restored as saved, however many chests end up pending.
            player.chestNumber = gameData.chestsData.collectedChestsCount;
            var chests = gameData.chestsData.chestsSaveData;
            foreach (var chest in chests)
            {
                var item = player.AllAvailableItems.FirstOrDefault(r => r.name == chest.itemName);
                if (chest.alreadyOpened)
                {
                    // Because the test is >=, a timer exactly equal to the time away delivers the
                    // item.
                    if (timeSpan.TotalSeconds >= chest.timeToOpen)
                    {
                        player.PlayerItems.Add(item);
                    }
                    else
                    {
                        var c = new Chest();
                        c.opened = chest.alreadyOpened;
                        c.item = item;
                        c.oreName = chest.oreName;
                        c.chestNumber = chest.chestNumber;
                        c.timeToOpen = chest.timeToOpen - (int)timeSpan.TotalSeconds;
                        player.PlayerChests.Add(c);
                    }
                }
                else
                {
                    var c = new Chest();
                    c.opened = chest.alreadyOpened;
                    c.item = item;
                    c.oreName = chest.oreName;
                    c.chestNumber = chest.chestNumber;
                    c.timeToOpen = chest.timeToOpen;
                    player.PlayerChests.Add(c);
                }
            }
        }
        /// <summary>
        /// Order matters here. The span is taken first because LoadChests needs it. LoadRefines
        /// builds PlayerItems before LoadChests adds delivered items to it.
        /// </summary>
        private static float MapGameSaveDataToPlayerState(PlayerSaveData gameData, Player player)
        {
            var timeSpan = LoadDate(gameData);
            LoadBasicValues(gameData, player);
            LoadGenerator(gameData, player);
            LoadProductionLine(gameData, player);
            LoadWheel(gameData, player);
            LoadRefines(gameData, player);
            LoadChests(gameData, player, timeSpan);
            return (float)timeSpan.TotalSeconds;
        }

        /// <summary>
        /// Saved levels start at 1 for the base state, so the action runs reps - 1 times. A count
        /// of 0 or less runs nothing, and the reps == 1 check gives the same result the loop would.
        /// </summary>
        private static void DoInLoop(int reps, Action action)
        {
            if (reps == 1) return; //because we gave basic by default
            for (int i = 1; i < reps; i++)
                action.Invoke();
        }
    }

    /// <summary>
    /// Shape that JsonUtility stores. Field names are the JSON keys, so renaming one drops that
    /// value when older saves are loaded.
    /// </summary>
    [Serializable]
    public class PlayerSaveData
    {
        public long leaveTime;
        public string playerMoney;
        public string unlockedOre;
        public double crushedAmount;
        public bool firstGame;
        public string selectedWheel;
        public string currentOre;
        public float adRemainingTime;
        public float adBonus;
        public float soundVolume;
        public WheelLevelsSaveData wheelData;
        public LineLevelsSaveData lineData;
        public GeneratorLevelsSaveData generatorData;
        public RefinesSaveData refinesData;
        public ChestsDataContainer chestsData;
    }

    [Serializable]
    public class RefinesSaveData
    {
        /// <summary>
        /// Item names in owned order, resolved again by LoadRefines.
        /// </summary>
        public List<string> refinesNames;
    }
    /// <summary>
    /// Upgrade levels of the wheel, each starting at 1. LoadWheel replays level minus one upgrades.
    /// </summary>
    [Serializable]
    public class WheelLevelsSaveData
    {
        public int speed;
        public int toothCount;
        public int toothSize;
        public int turboPower;
        public int turboRechargeTime;
        public int turboTime;
    }
}
