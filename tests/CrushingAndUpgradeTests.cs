/*
 * Drives a freshly built crusher scene with timed waits, clicks and holds, then checks crushing
 * income, wheel and line animation, the three upgrade panels, turbo and press mechanics, and how
 * upgrade buttons respond to money. Each test sets player state directly (money, last unlocked
 * ore, stat levels), lets frames run through Run, then reads both the models on Player and UI
 * objects found by name. A command aimed at a hidden object does not act, and Run returns its
 * printed message instead, which the lock tests match. The money sums assume first-level prices,
 * so the order and count of purchases within a test matter.
 */
using System.Linq;
using Crusher;
using Crusher.Core;
using Crusher.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CrushingAndUpgradeTests : GameTest
    {
        /// <summary>
        /// Reads the UpgradeButton on the named object; its descriptionPro and cost texts are what
        /// the buy tests compare.
        /// </summary>
        UpgradeButton B(string name) => Get<UpgradeButton>(name);

        /// <summary>
        /// Degrees turned from one angle to another, folded into 0..360 so that wrapping past 360
        /// still counts forward: from 350 to 10 gives ((-340 % 360) + 360) % 360 = 20. A wheel
        /// turning the other way reads as 360 minus its turn.
        /// </summary>
        static float Turned(float from, float to) => ((to - from) % 360 + 360) % 360;

        /// <summary>
        /// Every scene object with exactly this name, inactive ones included; pooled prefab copies
        /// carry the (Clone) suffix.
        /// </summary>
        GameObject[] Named(string name) => Engine.SceneObjects().Where(o => o.name == name).ToArray();

        /// <summary>
        /// Takes a one-based ore number: Unlock(6) makes AllAvailableOres[5] the last unlocked ore,
        /// which opens the turbo, and Unlock(10) opens the press.
        /// </summary>
        void Unlock(int ore) => Player.LastUnlockedOre = Player.AllAvailableOres[ore - 1];

        [Fact]
        public void Start_LoadsFirstOreAndShowsCash()
        {
            // Startup must already have initialised Facebook and set the store's extension
            // provider.
            Assert.True(Facebook.Unity.FB.IsInitialized);
            Assert.Equal("Coal", Player.CurrentOre.name);
            Assert.Equal("Coal", Player.LastUnlockedOre.name);
            Assert.NotNull(Player.InAppManager.ExtensionProvider);
            Assert.Equal(new BigInteger(0), Player.playerMoney);
            Player.playerMoney = new BigInteger(1234);
            Player.crushedAmount = 5678;
            // The Cash label is read after 0.2 s of frames, by which time it shows the values set
            // just above.
            Run("wait 0.2");
            var cash = Get<TextMeshProUGUI>("Cash").text;
            // Money follows a '>' and ends its line, while the crushed count has a dot between
            // thousands, so 5678 shows as 5.678 even under the invariant culture set by the base
            // class.
            Assert.Contains(">1234\n", cash);
            Assert.Contains("5.678 ", cash);
        }

        [Fact]
        public void Crushing_BreaksOreAndPaysDebris()
        {
            // Twenty seconds let the generator drop ores and the wheels break several of them.
            Run("wait 20");
            // One pooled big ore (max count 1) reused, each breaking into 2 medium and 6 small.
            Assert.Single(Named("CoalBig(Clone)"));
            Assert.Equal(2, Named("CoalMedium(Clone)").Length);
            Assert.Equal(6, Named("CoalSmall(Clone)").Length);
            Assert.True(Player.crushedAmount >= 12);
            // Each crushed tonne pays 2 at base stats with no ad bonus, so money is exactly twice
            // the crushed amount.
            Assert.Equal(new BigInteger(2 * (int)Player.crushedAmount), Player.playerMoney);
            // The achievement is looked up by its exact title, spelling included, and its progress
            // matches the crushed total one for one.
            var apprentice = GameGrind.Journal.achievementMaster.First(a => a.title == "Crushing Apprentiece");
            Assert.Equal((int)Player.crushedAmount, apprentice.progress);
        }

        [Fact]
        public void WheelVisuals_FollowStats()
        {
            // One level of each wheel and line stat is bought straight on the models, so no money
            // is needed.
            Player.Wheel.UpgradeRotationSpeed();
            Player.Wheel.UpgradeToothCount();
            Player.Wheel.UpgradeToothSize();
            Player.ProductionLine.UpgradeToothCount();
            Player.ProductionLine.UpgradeToothSize();
            // Frames must run so the visuals rebuild for the new stats before the baselines below
            // are taken.
            Run("wait 0.2");
            var left = Find("LeftWheelVisual").transform;
            var right = Find("RightWheelVisual").transform;
            // The start angles and the tooth's x are taken after that wait, so the one-second
            // measurement covers only the upgraded speed.
            float l0 = left.eulerAngles.z, r0 = right.eulerAngles.z;
            var lineTooth = Named("CollectorTooth(Clone)")[0].transform;
            float x0 = lineTooth.position.x;
            Run("wait 1");
            // At RotationSpeed 108 (one upgrade) the left wheel turns about 108 degrees in the
            // second. The right one reads near 360 - 108 = 252, so it spins the opposite way.
            Assert.InRange(Turned(l0, left.eulerAngles.z), 106f, 110f);
            Assert.InRange(Turned(r0, right.eulerAngles.z), 250f, 254f);
            // The tooth count of 4 shows as four children on both the visual and the rotor, and
            // each tooth's height follows ToothSize 1.035.
            Assert.Equal(4, left.childCount);
            Assert.Equal(4, Find("LeftWheelRotor").transform.childCount);
            Assert.Equal(1.035f, left.GetChild(0).localScale.y, 3);
            // The line's count and size upgrades show as two collector teeth of height 1.35, and
            // the tooth moved about half a unit in the second.
            Assert.Equal(2, Named("CollectorTooth(Clone)").Length);
            Assert.Equal(1.35f, lineTooth.localScale.y, 3);
            Assert.InRange(lineTooth.position.x - x0, 0.45f, 0.55f);
            float max = 0, min = 0;
            // Eighty samples 0.1 s apart cover 8 s of slope motion. Max and min start at 0, so
            // each one moves only once the slope tilts that way.
            for (int i = 0; i < 80; i++)
            {
                Run("wait 0.1");
                float z = Find("OreSlope").transform.eulerAngles.z;
                // eulerAngles.z runs from 0 to 360; folding values above 180 makes a reading of
                // 335 become -25, so the minimum can be found.
                z = z > 180 ? z - 360 : z;
                max = Mathf.Max(max, z);
                min = Mathf.Min(min, z);
            }
            // The slope rocks between about 25 and -25 degrees.
            Assert.InRange(max, 24f, 26f);
            Assert.InRange(min, -26f, -24f);
            // 8 s on, the line's teeth have looped back from the end marker (x = 4) to the start.
            Assert.All(Named("CollectorTooth(Clone)"), t => Assert.InRange(t.transform.position.x, -4f, 4.1f));
        }

        [Fact]
        public void WheelUpgrades_BuyRaisesStatAndCost()
        {
            // Turbo upgrades can be clicked only from the sixth ore on.
            Unlock(6);
            Player.playerMoney = new BigInteger(20000);
            Run("wait 0.3");
            foreach (var name in new[] { "WheelSpeed", "ToothCount", "ToothSize", "TurboPower", "TurboRecharge", "TurboTime" })
            {
                Run("click " + name);
            }
            var wheel = Player.Wheel;
            // The first-level prices in click order are 60, 90, 100, 2500, 2750 and 4200, which
            // total 9700 and leave 10300.
            Assert.Equal(new BigInteger(20000 - 60 - 90 - 100 - 2500 - 2750 - 4200), Player.playerMoney);
            Assert.Equal(108f, wheel.RotationSpeed);
            Assert.Equal(4, wheel.ToothCount);
            Assert.Equal(1.035f, wheel.ToothSize, 3);
            Assert.Equal(1.6f, wheel.TurboPower, 3);
            Assert.Equal(0.135f, wheel.TurboRechargeTime, 3);
            Assert.Equal(5.35f, wheel.TurboTime, 3);
            // The speed text is a fifth of RotationSpeed: 100 shows 20 and 108 shows 21.6. Prices
            // of a thousand or more shorten to one decimal and a K, as in 7.5K.
            Assert.Equal("21.6\n<size=70%> rev/min", B("WheelSpeed").descriptionPro.text);
            Assert.Equal("120", B("WheelSpeed").cost.text);
            Assert.Equal("4", B("ToothCount").descriptionPro.text);
            Assert.Equal("210", B("ToothCount").cost.text);
            Assert.Equal("x1.6\n", B("TurboPower").descriptionPro.text);
            Assert.Equal("7.5K", B("TurboPower").cost.text);
            Assert.Equal("9.3K", B("TurboRecharge").cost.text);
            Assert.Equal("14.7K", B("TurboTime").cost.text);
            // Three more speed levels are bought out of the money left, which moves the next price
            // to 500.
            Run("click WheelSpeed", "click WheelSpeed", "click WheelSpeed");
            Assert.Equal("500", B("WheelSpeed").cost.text);
        }

        [Fact]
        public void LineUpgrades_BuyRaisesStatAndCost()
        {
            Player.playerMoney = new BigInteger(5000);
            // The line buttons sit on the LineTab panel, which is opened before they are clicked.
            Run("click LineTab");
            foreach (var name in new[] { "LineSpeed", "LineToothCount", "LineToothSize", "LineValue" })
            {
                Run("click " + name);
            }
            var line = Player.ProductionLine;
            // The first prices 80, 100, 75 and 1000 total 1255, leaving 3745.
            Assert.Equal(new BigInteger(5000 - 80 - 100 - 75 - 1000), Player.playerMoney);
            Assert.Equal(0.55f, line.Speed, 3);
            Assert.Equal(2, line.ToothCount);
            Assert.Equal(1.35f, line.ToothSize, 3);
            Assert.Equal(1.2f, line.ProductionValue, 3);
            Assert.Equal("0.55<size=70%> m/s", B("LineSpeed").descriptionPro.text);
            Assert.Equal("200", B("LineSpeed").cost.text);
            Assert.Equal("400", B("LineToothCount").cost.text);
            Assert.Equal("x1.2", B("LineValue").descriptionPro.text);
            Assert.Equal("3.8K", B("LineValue").cost.text);
        }

        [Fact]
        public void GeneratorUpgrades_BuyRaisesStatAndGravity()
        {
            // The press upgrades need the tenth ore, and the production tab is opened so its
            // buttons can be clicked.
            Unlock(10);
            Player.playerMoney = new BigInteger(20000);
            Run("click ProductionTab");
            foreach (var name in new[] { "GeneratorSpeed", "GeneratorCount", "Gravity", "PressTime", "PressRegen", "PressSpeed" })
            {
                Run("click " + name);
            }
            var gen = Player.Generator;
            // The first prices 60, 5240, 900, 2500, 2750 and 4200 total 15650, leaving 4350.
            Assert.Equal(new BigInteger(20000 - 60 - 5240 - 900 - 2500 - 2750 - 4200), Player.playerMoney);
            Assert.Equal(2.35f, gen.Speed, 3);
            Assert.Equal(2, gen.MaxCount);
            Assert.Equal(1.2f, gen.Gravity, 3);
            Assert.Equal(10.25f, gen.PressTime, 3);
            Assert.Equal(0.15f, gen.PressRegen, 3);
            Assert.Equal(1.1f, gen.PressSpeed, 3);
            // Buying Gravity changes the physics engine's global gravity as well as the model
            // value.
            Assert.Equal(-11.76f, Physics2D.gravity.y, 2);
            Assert.Equal("11.77\n<size=70%> m/s2", B("Gravity").descriptionPro.text);
            Assert.Equal("2", B("GeneratorCount").descriptionPro.text);
            Assert.Equal("6.2K", B("GeneratorCount").cost.text);
            Assert.Equal("7.5K", B("PressTime").cost.text);
            // The generator singleton shows MaxCount and Speed in its own fields only after frames
            // have run.
            Run("wait 0.2");
            Assert.Equal(2, OreGenerator.Instance.maxItemsCount);
            Assert.Equal(2.35f, OreGenerator.Instance.generationTime, 3);
        }

        [Fact]
        public void Tabs_SwitchPanelsAndSprites()
        {
            // Each tab click shows its panel, hides the one shown before, and swaps the tab images
            // between their Active and Inactive sprites.
            Run("click LineTab");
            Assert.True(Find("LineUpgrades").activeSelf);
            Assert.False(Find("WheelUpgrades").activeSelf);
            Assert.Equal("LineTabActive", Get<Image>("LineTab").sprite.name);
            Assert.Equal("WheelsTabInactive", Get<Image>("WheelsTab").sprite.name);
            Run("click ProductionTab");
            Assert.True(Find("ProductionUpgrades").activeSelf);
            Assert.False(Find("LineUpgrades").activeSelf);
            Assert.Equal("ProductionTabActive", Get<Image>("ProductionTab").sprite.name);
            Assert.Equal("LineTabInactive", Get<Image>("LineTab").sprite.name);
            Run("click WheelsTab");
            Assert.True(Find("WheelUpgrades").activeSelf);
            Assert.False(Find("ProductionUpgrades").activeSelf);
            Assert.Equal("WheelsTabActive", Get<Image>("WheelsTab").sprite.name);
        }

        [Fact]
        public void Turbo_LockedUntilSixthOreThenBoostsAndDrains()
        {
            Player.playerMoney = new BigInteger(100000);
            Run("wait 0.3");
            // Before the sixth ore, both the turbo button and its upgrade are hidden, so these
            // commands only print a message.
            Assert.Contains("TurboButton is hidden", Run("hold TurboButton"));
            Assert.Contains("TurboPower is hidden", Run("click TurboPower"));
            Unlock(6);
            Run("wait 0.3");
            Assert.True(Find("TurboPower").activeInHierarchy);
            // Three seconds of holding drain the bar to about 0.4, while the wheels run at a turbo
            // modifier of 1.5 and the fire effect shows.
            Run("hold TurboButton", "wait 3");
            Assert.True(Player.TurboActive);
            Assert.Equal(1.5f, Get<WheelRotator>("LeftWheelRotor").TurboModifier);
            Assert.True(Find("TurboFire").activeSelf);
            Assert.InRange(Get<Slider>("TurboBar").value, 0.35f, 0.45f);
            Assert.Contains("x1.50", Get<TextMeshProUGUI>("TurboBonus").text);
            // Debris collected by the teeth stays far above the collect zone (y = -8).
            Assert.Contains(Named("CoalSmall(Clone)"), s => !s.activeSelf && s.transform.position.y > -5);
            // Debris crushed during the hold still pays out.
            Assert.True(Player.playerMoney > new BigInteger(100000));
            Run("release TurboButton");
            // This is the bar level at release. Two seconds later it has refilled by about 0.04,
            // roughly 0.02 a second, and the turbo text is empty.
            float bar = Get<Slider>("TurboBar").value;
            Run("wait 2");
            Assert.False(Player.TurboActive);
            Assert.Equal(1f, Get<WheelRotator>("LeftWheelRotor").TurboModifier);
            Assert.Equal("", Get<TextMeshProUGUI>("TurboBonus").text);
            Assert.InRange(Get<Slider>("TurboBar").value - bar, 0.035f, 0.045f);
        }

        [Fact]
        public void Press_LockedUntilTenthOreThenLowersAndRefills()
        {
            Run("click ProductionTab");
            // Before the tenth ore, the press button is hidden and a requirement note takes the
            // place of PressTime.
            Assert.Contains("PressButton is hidden", Run("hold PressButton"));
            Assert.False(Find("PressTime").activeInHierarchy);
            Assert.True(Find("PressTimeRequirement").activeInHierarchy);
            Unlock(10);
            // After the unlock, 2.1 s of frames run before the press controls replace the
            // requirement note.
            Run("wait 2.1");
            Assert.True(Find("PressTime").activeInHierarchy);
            Assert.False(Find("PressTimeRequirement").activeInHierarchy);
            Run("hold PressButton", "wait 3");
            var head = Find("PressHead");
            Assert.True(Player.PressWorking);
            Assert.True(head.activeSelf);
            // After a 3 s hold the head has come down from its rest height of 5 to about 2, and
            // the bar has lost about 0.3 of the 10 s base PressTime.
            Assert.InRange(head.transform.position.y, 1.8f, 2.2f);
            Assert.InRange(Get<Slider>("PressBar").value, 0.68f, 0.72f);
            Run("release PressButton");
            // On release the head hides and returns to 5 at once; the bar then refills at about
            // 0.01 a second.
            float bar = Get<Slider>("PressBar").value;
            Run("wait 2");
            Assert.False(Player.PressWorking);
            Assert.False(head.activeSelf);
            Assert.Equal(5f, head.transform.position.y, 3);
            Assert.InRange(Get<Slider>("PressBar").value - bar, 0.015f, 0.025f);
        }

        [Fact]
        public void Press_UsesBoughtPressTimeAndSpeed()
        {
            Unlock(10);
            Player.playerMoney = new BigInteger(100000);
            Run("click ProductionTab", "wait 2.1");
            // Four PressTime levels at +0.25 each take the budget from 10 to 11, and two
            // PressSpeed levels take the speed from 1 to 1.2.
            Run("click PressTime", "click PressTime", "click PressTime", "click PressTime", "click PressSpeed", "click PressSpeed");
            Assert.Equal(11f, Player.Generator.PressTime, 3);
            // Twelve seconds refill the bar completely before the hold starts.
            Run("wait 12");
            Assert.Equal(1f, Get<Slider>("PressBar").value, 3);
            Run("hold PressButton", "wait 4");
            // At 1.2 m/s the head is 4.8 m down (1 m/s would leave it at y = 1).
            Assert.InRange(Find("PressHead").transform.position.y, 0f, 0.5f);
            Run("wait 4");
            // The 8 m travel took 6.7 s of the 11 s budget.
            Assert.Equal(-3f, Find("PressHead").transform.position.y, 2);
            // With 6.7 s of the 11 s used, 1 - 6.7 / 11 ≈ 0.39 of the bar is left.
            Assert.InRange(Get<Slider>("PressBar").value, 0.37f, 0.42f);
        }

        [Fact]
        public void Buy_TooLittleMoneyChangesNothing()
        {
            // This is one short of the first speed price of 60, so the click leaves money, speed,
            // price and both texts unchanged.
            Player.playerMoney = new BigInteger(59);
            Run("click WheelSpeed");
            Assert.Equal(new BigInteger(59), Player.playerMoney);
            Assert.Equal(100f, Player.Wheel.RotationSpeed);
            Assert.Equal(new BigInteger(60), Player.Wheel.SpeedUpgradeCost);
            Assert.Equal("20\n<size=70%> rev/min", B("WheelSpeed").descriptionPro.text);
            Assert.Equal("60", B("WheelSpeed").cost.text);
        }

        [Fact]
        public void UpgradeButtons_DimWhenUnaffordable()
        {
            // With 70, WheelSpeed (60) is affordable and stays opaque, while ToothCount (90) dims
            // to alpha 0.6. Buying leaves 10 against the next speed price of 120, so that button
            // dims too.
            Player.playerMoney = new BigInteger(70);
            Run("wait 0.2");
            Assert.Equal(1f, Get<Image>("WheelSpeed").color.a);
            Assert.Equal(0.6f, Get<Image>("ToothCount").color.a);
            Run("click WheelSpeed", "wait 0.2");
            Assert.Equal(0.6f, Get<Image>("WheelSpeed").color.a);
        }
    }
}
