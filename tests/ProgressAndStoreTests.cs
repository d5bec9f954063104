/*
 * Checks progression and the store: unlocking and switching ores, wheel skins and premium wheels,
 * restoring purchases, ad and idle income, saving and loading, and achievements. State lives in
 * the PlayerPrefs file the base class points at, so quitting and calling Start again reloads what
 * the previous scene saved. QuitAndStartAfter moves the saved leave time back, so the idle income,
 * chest and ad timer checks see that much time away. The ore helper indexes Scene.Data.Ores from
 * zero, so Ore(1) is Copper, Ore(2) Iron and Ore(3) Tin.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Crusher;
using Crusher.Core;
using Crusher.UI;
using GameGrind;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ProgressAndStoreTests : GameTest
    {
        /// <summary>
        /// Looks up an achievement in the journal's list by its exact title; the list is reached
        /// through the type, so the same lookup works before and after a restart.
        /// </summary>
        static Achievement A(string title) => Journal.achievementMaster.First(a => a.title == title);

        Ore Ore(int index) => Scene.Data.Ores[index];

        /// <summary>
        /// Slots count from 1 in the panel's order, so Slot(2) is the Copper wheel and Slot(4) the
        /// Golden one.
        /// </summary>
        WheelSlot Slot(int n) => Get<WheelSlot>($"WheelSlot(Clone)#{n}");

        string Sprite(string name) => Get<SpriteRenderer>(name).sprite.name;

        /// <summary>
        /// Body text of the shared dialog, which both the new-ore and idle income prompts use.
        /// </summary>
        string Dialog => Get<TextMeshProUGUI>("Description").text;

        /// <summary>
        /// The quit command writes the save. Its leaveTime is then pushed back by the given span,
        /// written as a file-time number, and Start builds a new scene that loads it; a zero span
        /// is a plain restart.
        /// </summary>
        void QuitAndStartAfter(TimeSpan away)
        {
            Run("quit");
            var save = JsonNode.Parse(PlayerPrefs.GetString("IdleMineCrusherSave"));
            save["leaveTime"] = DateTime.Now.Subtract(away).ToFileTime();
            PlayerPrefs.SetString("IdleMineCrusherSave", save.ToJsonString());
            Start();
        }

        [Fact]
        public void OreList_NewOreAsksAndStartsNewCrusher()
        {
            // Before enough ore is crushed, tapping the next ore opens no dialog and no new-ore
            // mark shows.
            Run("open OresPanel", "wait 0.5", "click OreSlot(Clone)#2");
            Assert.Equal(10, Engine.SceneObjects().Count(o => o.name == "OreSlot(Clone)"));
            Assert.False(Find("Dialog").activeSelf);
            Assert.False(Find("Mark").activeSelf);

            Player.playerMoney = new BigInteger(500);
            Player.Wheel.UpgradeRotationSpeed();
            // A thousand crushed makes Copper available. After a second of frames, the mark, that
            // slot's new label and a partly filled bar on the Iron slot appear.
            Run("cheat Add1k_Crushed", "wait 1");
            Assert.True(Find("Mark").activeSelf);
            Assert.True(Get<OreSlotSetUp>("OreSlot(Clone)#2").newText.gameObject.activeInHierarchy);
            Assert.InRange(Get<OreSlotSetUp>("OreSlot(Clone)#3").progressBar.value, 0.33f, 0.4f);

            Run("click OreSlot(Clone)#2");
            Assert.Equal("Crush new Ore!", Get<Text>("Title").text);
            Assert.Contains("Copper gives +2", Dialog);
            // Accepting starts a new crusher on Copper: both ore fields move to it and the speed
            // bought above falls back to the base of 100.
            Run("click Accept");
            Assert.False(Find("Dialog").activeSelf);
            Assert.Equal("Copper", Player.CurrentOre.name);
            Assert.Equal("Copper", Player.LastUnlockedOre.name);
            Assert.True(Player.playerMoney < new BigInteger(500));
            Assert.Equal(100f, Player.Wheel.RotationSpeed);
            Run("wait 1");
            Assert.False(Find("Mark").activeSelf);
            Assert.True(Get<OreSlotSetUp>("OreSlot(Clone)#2").selected.gameObject.activeInHierarchy);

            // an earlier unlocked ore just becomes current, without a dialog or a reset
            var wheel = Player.Wheel;
            Run("click OreSlot(Clone)#1");
            Assert.False(Find("Dialog").activeSelf);
            Assert.Equal("Coal", Player.CurrentOre.name);
            Assert.Equal("Copper", Player.LastUnlockedOre.name);
            // Switching back keeps the same Wheel object, so its upgrades are not reset.
            Assert.Same(wheel, Player.Wheel);

            // the mark goes out once the final ore is unlocked
            Player.LastUnlockedOre = Ore(8);
            // With the ninth ore unlocked and 2,000,000 crushed, the mark shows the tenth is
            // ready. Once the tenth is unlocked nothing is left, and the mark goes out.
            Player.crushedAmount = 2000000;
            Run("wait 1");
            Assert.True(Find("Mark").activeSelf);
            Player.LastUnlockedOre = Ore(9);
            Run("wait 1");
            Assert.False(Find("Mark").activeSelf);
        }

        [Fact]
        public void WheelSkins_SelectionChangesBothWheels()
        {
            Run("open WheelsPanel", "wait 0.5");
            // The slots list the ten wheels in data order; each name ends in " Wheel", which is
            // stripped before comparing.
            var names = Engine.SceneObjects().Where(o => o.name == "WheelSlot(Clone)").Select(o => o.GetComponent<WheelSlot>().wheel.name);
            Assert.Equal(new[] { "Basic", "Copper", "Iron", "Golden", "Silver", "Diamond", "Social", "Ruby", "World", "Castle" },
                names.Select(n => n.Replace(" Wheel", "")));

            // While only Coal is unlocked, slots 2 and 7 cannot be picked and Basic stays
            // selected.
            Run("click WheelSlot(Clone)#2", "click WheelSlot(Clone)#7");
            Assert.Equal("Basic Wheel", Player.selectedWheel.name);

            // Unlocking Copper makes its wheel selectable. The skin reaches both wheels' shields,
            // the arm and the tooth sprites, and the selection marker moves from slot 1 to slot 2.
            Player.LastUnlockedOre = Ore(1);
            Run("click WheelSlot(Clone)#2", "wait 0.5");
            Assert.Equal("Copper Wheel", Player.selectedWheel.name);
            Assert.Equal("CopperWheelShield", Sprite("_WheelShield"));
            Assert.Equal("CopperWheelShield", Sprite("_WheelShield#2"));
            Assert.Equal("CopperWheelArm", Sprite("_WheelArm#2"));
            Assert.Equal("CopperWheelTooth", Find("LeftWheelVisual").GetComponentInChildren<SpriteRenderer>().sprite.name);
            Assert.True(Slot(2).selected.activeSelf);
            Assert.False(Slot(1).selected.activeSelf);
        }

        [Fact]
        public void PremiumWheel_UnpaidFailsApprovedUnlocks()
        {
            // The Golden wheel is premium, so its slot opens a purchase dialog instead of
            // selecting it.
            Run("open WheelsPanel", "wait 0.5", "click WheelSlot(Clone)#4");
            Assert.True(Find("BuyDialog").activeSelf);
            Assert.Equal("Golden Wheel", Get<TextMeshProUGUI>("_ProductName").text);
            Assert.Equal("GoldenWheelIcon", Get<Image>("_ProductIcon").sprite.name);

            // The buy shows Processing at first and settles within a second. Without approval it
            // fails, the padlock stays and the selection does not change.
            Run("click Buy");
            Assert.Equal("Processing", Get<TextMeshProUGUI>("_Description").text);
            Run("wait 1");
            Assert.Equal("Something went wrong, item was not bought.", Get<TextMeshProUGUI>("_Description").text);
            Run("click Confirm");
            Assert.False(Find("BuyDialog").activeSelf);
            Assert.True(Slot(4).padlock.gameObject.activeSelf);
            Assert.Equal("Basic Wheel", Player.selectedWheel.name);

            // Approving the next purchase makes this buy succeed. Success is stored as
            // wheel_golden = 1, and the slot then selects the wheel directly.
            UnityPurchasing.ApproveNextPurchaseInTest();
            Run("click WheelSlot(Clone)#4", "click Buy", "wait 1");
            Assert.Equal("Item succesfully bought.", Get<TextMeshProUGUI>("_Description").text);
            Assert.Equal(1, PlayerPrefs.GetInt("wheel_golden"));
            Run("click Confirm", "click WheelSlot(Clone)#4");
            Assert.False(Find("BuyDialog").activeSelf);
            Assert.False(Slot(4).padlock.gameObject.activeSelf);
            Assert.Equal("Golden Wheel", Slot(4).premiumName.text);
            Assert.Equal("Golden Wheel", Player.selectedWheel.name);
        }

        [Fact]
        public void RestorePurchases_OnlyOnIPhone()
        {
            // On the default platform the Restore button is hidden.
            Assert.Contains("Restore is hidden", Run("open SettingsPanel", "wait 0.1", "click Restore"));

            // The platform is read from CRUSHER_PLATFORM when the scene is built, so it is set
            // before Start. The finally block puts back the old value and the error stream even if
            // an assertion throws.
            var platform = Environment.GetEnvironmentVariable("CRUSHER_PLATFORM");
            var log = new StringWriter();
            var error = Console.Error;
            try
            {
                Environment.SetEnvironmentVariable("CRUSHER_PLATFORM", "IPhonePlayer");
                Start();
                Console.SetError(log);
                // An empty result means the click acted instead of printing a hidden message; the
                // restore outcome goes to standard error, which is captured in log.
                Assert.Equal("", Run("open SettingsPanel", "wait 0.1", "click Restore"));
            }
            finally
            {
                Console.SetError(error);
                Environment.SetEnvironmentVariable("CRUSHER_PLATFORM", platform);
            }
            Assert.True(Find("restoreLabel").activeSelf);
            Assert.Contains("Restoration success : True", log.ToString());
        }

        [Fact]
        public void AdReward_DoublesIncomeForFiveMinutesUpToCap()
        {
            Run("wait 1");
            Assert.Equal(1f, Player.AdBonus);
            // One ad gives a x2 bonus for 300 s.
            RewardBasedVideoAd.Instance.Show();
            Assert.Equal(2f, Player.AdBonus);
            Assert.Equal(300f, Player.AdRemainingTime, 1);

            var money = long.Parse(Player.playerMoney.ToString());
            var crushed = Player.crushedAmount;
            Run("wait 30");
            Assert.True(Player.crushedAmount > crushed);
            // Coal debris weighs 1 and is worth 2 at base stats, so the bonus doubles that to 4 a tonne
            Assert.Equal(4 * (Player.crushedAmount - crushed), long.Parse(Player.playerMoney.ToString()) - money);
            Assert.Contains("x2", Get<TextMeshProUGUI>("AdBonus").text);
            Assert.Contains("04:3", Get<TextMeshProUGUI>("AdBonus").text);
            // Times show as mm:ss, as hh:mm:ss from an hour up, and as seconds with two decimals
            // below one second; 299.6 truncates to 04:59.
            Assert.Equal(new[] { "04:59", "02:00", "01:02:05", "0.50" }, new[] { 299.6f, 120f, 3725f, 0.5f }.Select(DisplayAdBonus.GetTimeText));

            for (int i = 0; i < 30; i++)
            {
                RewardBasedVideoAd.Instance.Show();
            }
            // an ad adds 5 minutes only while under the 2 h cap
            float capped = Player.AdRemainingTime;
            RewardBasedVideoAd.Instance.Show();
            Assert.Equal(capped, Player.AdRemainingTime);
            // The last ad that counts can start just under 7200, so the capped total lands between
            // 7200 and 7500.
            Assert.InRange(capped, 7200f, 7500f);

            // With 1 s left, two seconds of frames use up the bonus: it falls back to 1 and the
            // label empties.
            Player.AdRemainingTime = 1;
            Run("wait 2");
            Assert.Equal(1f, Player.AdBonus);
            Assert.Equal("", Get<TextMeshProUGUI>("AdBonus").text);
        }

        [Fact]
        public void IdleIncome_PaysHalfValueCappedAndOffersDouble()
        {
            // Iron is made current before quitting, so the idle rate uses its value.
            Player.CurrentOre = Ore(2);
            QuitAndStartAfter(TimeSpan.FromHours(1));
            Run("wait 3");
            Assert.Equal("Idle Income", Get<Text>("Title").text);
            // 3600 s at one ore per 2.5 s is 1440 ores, each paying Iron's 10 / 2; the restart's own seconds add to it
            long shown = long.Parse(System.Text.RegularExpressions.Regex.Match(Dialog, @"> (\d+)").Groups[1].Value);
            Assert.True(shown >= 7200);
            Assert.StartsWith("x2 income!", Get<Text>("AcceptText").text);

            var money = Player.playerMoney;
            // Accepting pays at least the shown amount and also starts the x2 ad bonus.
            Run("click Accept");
            Assert.True(Player.playerMoney >= money + (int)shown);
            Assert.Equal(2f, Player.AdBonus);

            QuitAndStartAfter(TimeSpan.FromDays(10));
            Run("wait 3");
            // The hour paid at least 7200, which is 2 a second. Ten days at that rate would be
            // 1728000, so 864000 shows that the idle payout is capped.
            Assert.Contains("> 864000", Dialog);
        }

        [Fact]
        public void SaveAndLoad_RestoresEverything()
        {
            // a new game plays at full volume, and a restart keeps it
            QuitAndStartAfter(TimeSpan.Zero);
            // A new game starts at volume 1 on both the slider and the camera's audio source, and
            // the zero-length restart above kept it.
            Run("open SettingsPanel", "wait 0.1");
            Assert.Equal((1f, 1f), (Get<Slider>("Volume").value, Get<AudioSource>("MainCamera").volume));
            Run("close SettingsPanel");

            var data = Scene.Data;
            // This 30-digit value is far beyond the range of long and must round-trip through the
            // save as text.
            Player.playerMoney = new BigInteger("123456789012345678901234567890");
            Player.crushedAmount = 8500;
            Player.CurrentOre = Ore(1);
            Player.LastUnlockedOre = Ore(3);
            Player.selectedWheel = data.Wheels[1];
            Player.AdBonus = 2;
            Player.AdRemainingTime = 200;
            int n = 0;
            // Every Upgrade method on the three parts is called with its default arguments. The
            // k-th method found, counting from 0 across all parts, runs k + 1 times, so each stat
            // ends at a different level and any swap on load would show.
            foreach (object part in new object[] { Player.Wheel, Player.Generator, Player.ProductionLine })
            {
                foreach (var m in part.GetType().GetMethods().Where(m => m.Name.StartsWith("Upgrade")))
                {
                    for (int i = 0; i <= n; i++)
                    {
                        m.Invoke(part, m.GetParameters().Select(p => p.DefaultValue).ToArray());
                    }
                    n++;
                }
            }
            var levels = new[] { Player.Wheel.GetLevels(), Player.Generator.GetLevels(), Player.ProductionLine.GetLevels() };
            Player.PlayerItems.Add(data.Item("Coal Nugget"));
            // There are three chests: Coal opened with 60 s left, Iron opened with 7200 s left,
            // and Tin not opened with 60 s.
            Player.PlayerChests.Add(new Chest { item = data.Item("Coal Gem"), oreName = "Coal", chestNumber = 1, timeToOpen = 60, opened = true });
            Player.PlayerChests.Add(new Chest { item = data.Item("Iron Gem"), oreName = "Iron", chestNumber = 2, timeToOpen = 7200, opened = true });
            Player.PlayerChests.Add(new Chest { item = data.Item("Tin Gem"), oreName = "Tin", chestNumber = 3, timeToOpen = 60 });
            Player.chestNumber = 3;

            // The pause command writes the save, as the stored JSON containing the money shows.
            Run("pause");
            Assert.Contains("123456789012345678901234567890", PlayerPrefs.GetString("IdleMineCrusherSave"));
            Run("resume", "open SettingsPanel", "wait 0.1", "slide Volume 0.4");
            QuitAndStartAfter(TimeSpan.FromHours(1));

            Assert.Equal("123456789012345678901234567890", Player.playerMoney.ToString());
            Assert.Contains("123456789012345678901234567890", Get<TextMeshProUGUI>("Cash").text);
            Assert.Contains("8.500", Get<TextMeshProUGUI>("Cash").text);
            Assert.Equal(("Copper", "Tin"), (Player.CurrentOre.name, Player.LastUnlockedOre.name));
            Assert.Equal("Copper Wheel", Player.selectedWheel.name);
            Assert.Equal("CopperWheelShield", Sprite("_WheelShield#2"));
            Assert.Equal(2f, Player.AdBonus);
            // The ad timer does not run while the player is away: it was 200 before an hour away
            // and is 190 to 200 after.
            Assert.InRange(Player.AdRemainingTime, 190f, 200f);
            Assert.Equal(0.4f, Player.Volume);
            Assert.Equal(0.4f, Get<AudioSource>("MainCamera").volume);
            Assert.Equal(levels, new[] { Player.Wheel.GetLevels(), Player.Generator.GetLevels(), Player.ProductionLine.GetLevels() });

            // the chest opened 60 s before leaving has given its item; the other keeps its remaining time
            Assert.Equal(new[] { "Coal Nugget", "Coal Gem" }, Player.PlayerItems.Select(i => i.name));
            Assert.Equal(new[] { "Iron Gem", "Tin Gem" }, Player.PlayerChests.Select(c => c.item.name));
            // The opened Iron chest lost the hour, going from 7200 to about 3600; the unopened Tin
            // chest kept all 60 s.
            Assert.InRange(Player.PlayerChests[0].timeToOpen, 3590, 3600);
            Assert.Equal((60, false), (Player.PlayerChests[1].timeToOpen, Player.PlayerChests[1].opened));
            Assert.Equal(3, Player.chestNumber);

            // a save naming an ore or wheel that no longer exists loads the first ones and saves again
            Run("quit");
            // Unknown ore and wheel names in the save fall back to Coal and Basic Wheel, and the
            // next save writes those names back.
            var save = JsonNode.Parse(PlayerPrefs.GetString("IdleMineCrusherSave"));
            save["currentOre"] = "Uranium";
            save["unlockedOre"] = "Uranium";
            save["selectedWheel"] = "Plastic Wheel";
            PlayerPrefs.SetString("IdleMineCrusherSave", save.ToJsonString());
            Start();
            Player.playerMoney = new BigInteger(77);
            Run("pause");
            save = JsonNode.Parse(PlayerPrefs.GetString("IdleMineCrusherSave"));
            // Money is saved as a string, while the ore and wheel are saved by name.
            Assert.Equal(("77", "Coal", "Coal", "Basic Wheel"), ((string)save["playerMoney"], (string)save["currentOre"], (string)save["unlockedOre"], (string)save["selectedWheel"]));
        }

        [Fact]
        public void Achievements_AdvanceCompleteAndAreSaved()
        {
            Player.playerMoney = new BigInteger(1000);
            // Ore(5) is the sixth ore, so The Collector reaches 6. The 1000 in money pays for the
            // two upgrades, and the crushed cheat feeds the crushing achievements.
            Player.LastUnlockedOre = Ore(5);
            Run("cheat Add1k_Crushed", "click WheelSpeed", "click ToothCount", "open SettingsPanel", "wait 0.1");
            // Each settings link advances Discovery by one; two links leave it incomplete and the
            // third completes it.
            Run("click IdleWorldAtom", "click IdleWorld");
            Assert.Equal((2, false), (A("Discovery").progress, A("Discovery").completed));
            // Sixty-one seconds cover the timed crushing achievements, and the long-running one
            // counts about one per second.
            Run("click IdleCastle", "wait 61");

            Assert.True(A("Short-term Crushing").completed);
            Assert.InRange(A("Long running Crushing Task").progress, 60, 62);
            Assert.True(A("Crushing Apprentiece").completed);
            Assert.True(A("Furious Power").completed);
            Assert.Equal(6, A("The Collector").progress);
            Assert.Equal((1, 1), (A("Ultra Fast cutters").progress, A("Like the Jaws").progress));
            Assert.True(A("Discovery").completed);
            Assert.False(A("All-Master").completed);

            // Every other achievement is marked complete, and the game's own check completes
            // All-Master within 1.1 s.
            Journal.achievementMaster.ForEach(a => a.completed |= a.title != "All-Master");
            Run("wait 1.1");
            Assert.True(A("All-Master").completed);

            Run("quit");
            // After the restart, completion and progress come back from the save.
            Start();
            Assert.True(A("All-Master").completed);
            Assert.Equal(1, A("Ultra Fast cutters").progress);
            Assert.Equal(3, A("Discovery").progress);
        }

        [Fact]
        public void Rules_OreCancelSkipAheadAndWheelsFollowUnlockedOre()
        {
            Player.playerMoney = new BigInteger(500);
            // Three thousand crushed is enough to unlock Iron straight away, skipping Copper.
            Run("cheat Add1k_Crushed", "cheat Add1k_Crushed", "cheat Add1k_Crushed", "open OresPanel", "wait 0.5");
            // Cancel closes the dialog with nothing changed and no money spent.
            Run("click OreSlot(Clone)#3", "click Cancel");
            Assert.False(Find("Dialog").activeSelf);
            Assert.Equal(("Coal", "Coal"), (Player.CurrentOre.name, Player.LastUnlockedOre.name));
            Assert.True(Player.playerMoney >= new BigInteger(500));

            Run("click OreSlot(Clone)#3", "click Accept");
            Assert.Equal("Iron", Player.LastUnlockedOre.name);
            // Copper was never chosen but lies before the last unlocked ore: it switches without a reset
            Player.playerMoney = new BigInteger(500);
            // Money is reset to 500 first, so the check below shows the switch cost nothing.
            Run("click OreSlot(Clone)#2");
            Assert.False(Find("Dialog").activeSelf);
            Assert.Equal(("Copper", "Iron"), (Player.CurrentOre.name, Player.LastUnlockedOre.name));
            Assert.True(Player.playerMoney >= new BigInteger(500));

            // wheels follow the last unlocked ore, not the current one
            Run("close OresPanel", "open WheelsPanel", "wait 0.5", "click WheelSlot(Clone)#3");
            Assert.Equal("Iron Wheel", Player.selectedWheel.name);
            Run("click WheelSlot(Clone)#5");
            Assert.Equal("Iron Wheel", Player.selectedWheel.name);
        }
    }
}
