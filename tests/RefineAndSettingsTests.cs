/*
 * Exercises refine-chest drops, chest opening, forging, the trophy gallery, settings, music,
 * screen layout, cheats and effects through the GameTest harness. Each test sets Player or
 * Scene.Data state directly, drives the scene with Run commands such as tap, click, drag and wait,
 * and then checks Player fields and scene objects. Private helpers poll the scene frame by frame,
 * look items up by name, give items to the player and run the drag-then-click sequence that the
 * forge tests share. Within a test, the order of setup and Run calls matters.
 */
using System;
using System.Linq;
using Crusher;
using Crusher.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class RefineAndSettingsTests : GameTest
    {
        /// <summary>
        /// Counts each Engine.Frame as 0.02 seconds rather than reading the clock, so a limit of 20
        /// allows up to 1000 frames. It returns the first object with exactly that name, or null
        /// once the budget runs out.
        /// </summary>
        GameObject Await(string name, float seconds)
        {
            for (float t = 0; t < seconds; t += 0.02f)
            {
                // The check comes before the frame step, so an object that is already present is
                // returned without advancing the game.
                var found = Engine.SceneObjects().FirstOrDefault(o => o.name == name);
                if (found != null)
                {
                    return found;
                }
                Engine.Frame();
            }
            return null;
        }

        bool Exists(string name) => Engine.SceneObjects().Any(o => o.name == name);

        Item Item(string name) => Scene.Data.Item(name);

        /// <summary>
        /// Items are appended in argument order, and later asserts on the order of PlayerItems
        /// depend on it.
        /// </summary>
        void Own(params string[] items) => Player.PlayerItems.AddRange(items.Select(Item));

        /// <summary>
        /// Fills ForgeCell1, ForgeCell2 and so on in argument order, presses Forge, then clicks
        /// ForgeProgress five times; the tests treat five clicks as enough to finish the forge
        /// before they look at the result panels.
        /// </summary>
        void Forge(params string[] displays)
        {
            for (int i = 0; i < displays.Length; i++)
            {
                Run($"drag {displays[i]} ForgeCell{i + 1}");
            }
            Run("click Forge");
            for (int i = 0; i < 5; i++)
            {
                Run("click ForgeProgress");
            }
        }

        [Fact]
        public void Chest_DropsAndTapCollects()
        {
            var box = Await("RefineBox(Clone)", 20);
            Assert.NotNull(box);
            // The box must first appear between 10 and 20 seconds of game time, not earlier.
            Assert.InRange(Time.time, 10f, 20f);
            Assert.Equal("CoalChest", box.GetComponent<SpriteRenderer>().sprite.name);

            Run("tap RefineBox(Clone)");
            var chest = Assert.Single(Player.PlayerChests);
            Assert.Contains(chest.item.name, new[] { "Coal Nugget", "Coal Gem" });
            // Unity's overloaded == reports a destroyed object as null, so this checks that the
            // tap destroyed the box.
            Assert.True(box == null);
            // The collected-chest sprite is still shown at 0.5 seconds and is gone by 1.1 seconds.
            Run("wait 0.5");
            Assert.Equal("CoalChest", Find("CollectedChest(Clone)").GetComponent<SpriteRenderer>().sprite.name);
            Run("wait 0.6");
            Assert.False(Exists("CollectedChest(Clone)"));
        }

        [Fact]
        public void Chest_BreaksAfterTwentyToothHits()
        {
            var box = Await("RefineBox(Clone)", 20);
            // Zeroing gravity and velocity pins the box at this position. It must survive 15
            // seconds, be destroyed by 30, and give the player no chest.
            box.GetComponent<Rigidbody2D>().gravityScale = 0;
            box.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            box.transform.position = new Vector3(-1.2f, 1.42f, 0);

            Run("wait 15");
            Assert.True(box != null);
            Run("wait 15");
            Assert.True(box == null);
            Assert.Empty(Player.PlayerChests);
        }

        [Fact]
        public void Drops_SkipOwnedItemsUnlessAllOwned()
        {
            // Drops reruns PrepareDropItems on every call, so each assert sees the pool built from
            // the Player state at that moment.
            var generator = Get<OreGenerator>("OreGenerator");
            string[] Drops()
            {
                generator.PrepareDropItems();
                return generator.possibleRefines.Select(i => i.name).ToArray();
            }

            Own("Coal Nugget");
            Assert.Equal(new[] { "Coal Gem" }, Drops());
            Player.PlayerItems.Clear();
            // A refine held only inside a chest counts as owned, just like one in PlayerItems.
            Player.PlayerChests.Add(new Chest { item = Item("Coal Gem") });
            Assert.Equal(new[] { "Coal Nugget" }, Drops());
            Player.PlayerChests.Add(new Chest { item = Item("Coal Nugget") });
            // Once both Coal refines are held, the full pool comes back in the order Nugget then
            // Gem.
            Assert.Equal(new[] { "Coal Nugget", "Coal Gem" }, Drops());

            // A forged Coal Trophy used both, so nothing of Coal drops any more.
            Player.PlayerChests.Clear();
            Own("Coal Trophy");
            Assert.Empty(Drops());
            // With an empty pool, no refine box spawns within 20 seconds.
            Assert.Null(Await("RefineBox(Clone)", 20));
        }

        [Fact]
        public void Chest_OpensForPriceAndCountsDown()
        {
            for (int n = 0; n < 3; n++)
            {
                // The three chests differ only in chestNumber (0, 1, 2), and their prices are
                // shown as 20, 45 and 120.
                Player.PlayerChests.Add(new Chest { item = Item("Coal Gem"), oreName = "Coal", chestNumber = n, timeToOpen = 5 });
            }
            Player.playerMoney = new BigInteger(44);
            Run("open InventoryPanel");
            Assert.Equal(new[] { "20", "45", "120" }, Enumerable.Range(1, 3).Select(i => Find($"Cell{i}").GetComponentInChildren<Text>().text));

            // #2 picks the second display. With 44 money below the 45 price, the click changes
            // nothing.
            Run("click ChestDisplay(Clone)#2");
            Assert.False(Player.PlayerChests[1].opened);
            Assert.Equal(new BigInteger(44), Player.playerMoney);

            Player.playerMoney = new BigInteger(100);
            // At 100 money, opening costs 45 and leaves 55. A timeToOpen of 5 has then counted
            // down for two seconds, and the range 2 to 4 allows for frame jitter.
            Run("click ChestDisplay(Clone)#2", "wait 2");
            Assert.Equal(new BigInteger(55), Player.playerMoney);
            Assert.InRange(Player.PlayerChests[1].timeToOpen, 2, 4);
            Run("wait 4");
            Assert.Equal("Open", Find("Cell2").GetComponentInChildren<Text>().text);
            // Clicking an opened chest moves its item into PlayerItems and removes the chest,
            // which leaves two chests.
            Run("click ChestDisplay(Clone)#2");
            Assert.Equal(Item("Coal Gem"), Assert.Single(Player.PlayerItems));
            Assert.Equal(2, Player.PlayerChests.Count);
            Assert.Equal(Item("Coal Gem"), Get<DragAndDropItem>("ItemDisplay(Clone)").CurrentItem);
        }

        [Fact]
        public void Forge_TwoItemsMakeTrophy()
        {
            Player.PlayerChests.Add(new Chest { item = Item("Iron Gem"), oreName = "Iron" });
            Own("Coal Nugget", "Coal Gem", "Copper Nugget");
            Run("open InventoryPanel");
            // The chest takes Cell1 before any item, so the three items fill Cell2 to Cell4.
            Assert.NotNull(Find("Cell1").GetComponentInChildren<DragAndDropChest>());
            Assert.Equal(Item("Copper Nugget"), Find("Cell4").GetComponentInChildren<DragAndDropItem>().CurrentItem);

            // Displays #1 and #2 are the Coal Nugget and Coal Gem. Both are consumed, and the
            // trophy is appended after the remaining Copper Nugget.
            Forge("ItemDisplay(Clone)#1", "ItemDisplay(Clone)#2");
            Assert.Equal(new[] { "Copper Nugget", "Coal Trophy" }, Player.PlayerItems.Select(i => i.name));
            Assert.True(Find("SuccessPanel").activeSelf);
            Assert.Equal("Coal Trophy", Get<SuccesPanelController>("SuccessPanel").itemName.text);
            // Forged items leave the cells, and no stale display of the rest stays behind.
            Assert.Equal(Item("Copper Nugget"), Get<DragAndDropItem>("ItemDisplay(Clone)").CurrentItem);
            Assert.Single(Engine.SceneObjects(), o => o.name == "ItemDisplay(Clone)");
            // The result panel and the forge canvas close after about two seconds.
            Run("wait 2.1");
            Assert.False(Find("ForgeCanvas").activeSelf);
        }

        [Fact]
        public void Forge_MatchesRecipeInAnyOrderElseFails()
        {
            // Coal Gem is listed before Coal Nugget here, the reverse of the previous test, so the
            // recipe must match in either order.
            Own("Coal Gem", "Coal Nugget", "Copper Nugget", "Iron Gem");
            Run("open InventoryPanel");
            Forge("ItemDisplay(Clone)#1", "ItemDisplay(Clone)#2");
            Assert.True(Find("SuccessPanel").activeSelf);
            Run("wait 2.1");

            // A success before must not make a non-matching forge succeed.
            Forge("ItemDisplay(Clone)#1", "ItemDisplay(Clone)#2");
            // After the first forge, displays #1 and #2 are Copper Nugget and Iron Gem, which
            // match no recipe. A failed forge keeps both inputs.
            Assert.True(Find("FailPanel").activeSelf);
            Assert.False(Find("SuccessPanel").activeSelf);
            var kept = new[] { "Copper Nugget", "Iron Gem", "Coal Trophy" };
            Assert.Equal(kept, Player.PlayerItems.Select(i => i.name));

            // Closing and reopening the panel rebuilds the item displays before the next attempt.
            Run("wait 2.1", "close InventoryPanel", "open InventoryPanel");
            Forge("ItemDisplay(Clone)#1");
            Assert.True(Find("FailPanel").activeSelf);
            Assert.Equal(kept, Player.PlayerItems.Select(i => i.name));

            // a recipe naming an item twice needs it twice
            var recipe = ScriptableObject.CreateInstance<Recipe>();
            // The recipe is inserted first so it is checked before the others. The player owns
            // only one Iron Gem, so the two-item requirement cannot be met.
            recipe.requirements = new System.Collections.Generic.List<Item> { Item("Iron Gem"), Item("Iron Gem") };
            recipe.result = Item("Iron Trophy");
            Scene.Data.Recipes.Insert(0, recipe);
            Run("wait 2.1", "close InventoryPanel", "open InventoryPanel");
            Forge("ItemDisplay(Clone)#1", "ItemDisplay(Clone)#2");
            Assert.True(Find("FailPanel").activeSelf);
            Assert.Equal(kept, Player.PlayerItems.Select(i => i.name));
        }

        [Fact]
        public void Trophies_GalleryShowsOwned()
        {
            // Tin Gem is not a trophy, so only the first two slots fill and the third keeps its
            // unknown image.
            Own("Coal Trophy", "Iron Trophy", "Tin Gem");
            Run("open TrophiesPanel");
            foreach (var (slot, name) in new[] { ("TrophySlot1", "Coal Trophy"), ("TrophySlot2", "Iron Trophy") })
            {
                var cell = Get<TrophieCell>(slot);
                Assert.True(cell.collectedTrophie.gameObject.activeSelf);
                Assert.False(cell.unknownTrophie.gameObject.activeSelf);
                // The sprite name and the caption text must both equal the trophy name.
                Assert.Equal(name, cell.collectedTrophie.sprite.name);
                Assert.Equal(name, cell.collectedTrophie.GetComponentInChildren<Text>().text);
            }
            Assert.True(Get<TrophieCell>("TrophySlot3").unknownTrophie.gameObject.activeSelf);
        }

        [Fact]
        public void Settings_VolumeMuteAndLinks()
        {
            var music = Find("MainCamera").GetComponent<AudioSource>();
            Run("open SettingsPanel", "slide Volume 0.4");
            // The slider value goes to both Player.Volume and the camera's AudioSource, and Mute
            // sets both to zero.
            Assert.Equal(0.4f, Player.Volume);
            Assert.Equal(0.4f, music.volume);
            Run("click Mute");
            Assert.Equal(0f, Player.Volume);
            Assert.Equal(0f, music.volume);

            // Clicking the link buttons records the link conditions and completes the Discovery
            // achievement.
            Run("click Facebook", "click IdleWorldAtom", "click IdleWorld", "click IdleCastle");
            Assert.True(Player.SpecialConditionsFinished(WheelCondition.FacebookLink));
            Assert.True(Player.SpecialConditionsFinished(WheelCondition.IdleWorldLink));
            Assert.True(Player.SpecialConditionsFinished(WheelCondition.IdleCastleLink));
            Assert.True(GameGrind.Journal.achievementMaster.First(a => a.title == "Discovery").completed);
        }

        [Fact]
        public void Music_FollowsCurrentOre()
        {
            var music = Find("MainCamera").GetComponent<AudioSource>();
            Assert.Equal("CoalTheme", music.clip.name);
            // The crushed-tonnes cheat is what lets the second ore be chosen. The theme then
            // switches within four seconds and keeps playing.
            Run("cheat Add1k_Crushed", "open OresPanel", "wait 1", "click OreSlot(Clone)#2", "click Accept");
            Assert.Equal("Copper", Player.CurrentOre.name);
            Run("wait 4");
            Assert.Equal("CopperTheme", music.clip.name);
            Assert.True(music.isPlaying);
        }

        [Fact]
        public void Layout_TabletOnlyOnBigMobileScreen()
        {
            var names = new[] { "CRUSHER_PLATFORM", "CRUSHER_SCREEN_WIDTH", "CRUSHER_SCREEN_HEIGHT", "CRUSHER_SCREEN_DPI" };
            // Unset variables are saved as null, and setting null removes a variable, so the
            // finally block restores the exact previous environment.
            var saved = names.Select(Environment.GetEnvironmentVariable).ToArray();
            try
            {
                Assert.True(Find("PhoneLayout").activeSelf);
                Environment.SetEnvironmentVariable("CRUSHER_SCREEN_WIDTH", "1600");
                Environment.SetEnvironmentVariable("CRUSHER_SCREEN_HEIGHT", "2560");
                Environment.SetEnvironmentVariable("CRUSHER_SCREEN_DPI", "220");
                // Start is called again after each change so that the layout is chosen from the
                // new values.
                Start();
                Assert.True(Find("TabletLayout").activeSelf);
                Assert.False(Find("PhoneLayout").activeSelf);
                // A desktop platform value brings back the phone layout even with the large-screen
                // size and DPI still set.
                Environment.SetEnvironmentVariable("CRUSHER_PLATFORM", "WindowsPlayer");
                Start();
                Assert.True(Find("PhoneLayout").activeSelf);
                Assert.False(Find("TabletLayout").activeSelf);
            }
            finally
            {
                for (int i = 0; i < names.Length; i++)
                {
                    Environment.SetEnvironmentVariable(names[i], saved[i]);
                }
            }
        }

        [Fact]
        public void Debug_AddsMoneyAndTonnes()
        {
            // 1k + 10k + 100k gives 111000 for both money and crushed tonnes.
            Run("cheat Add1k", "cheat Add10k", "cheat Add100k", "cheat Add1k_Crushed", "cheat Add10k_Crushed", "cheat Add100k_Crushed", "wait 0.2");
            Assert.Equal(new BigInteger(111000), Player.playerMoney);
            Assert.Equal(111000, Player.crushedAmount);
            // The cash text must contain both the plain and the dot-grouped form of the amount.
            Assert.Contains("111000", Get<TextMeshProUGUI>("Cash").text);
            Assert.Contains("111.000", Get<TextMeshProUGUI>("Cash").text);
        }

        [Fact]
        public void Effects_HoseExtinguishesFireAndDecalExpires()
        {
            // Fire emits at the start, and the hose particles stop it. The decal still exists at
            // 4.8 seconds and is gone by 5.2 seconds.
            Assert.True(Get<ParticleSystem>("Fire").emitting);
            Run("particles FireHose Fire");
            Assert.False(Get<ParticleSystem>("Fire").emitting);
            Run("wait 4.8");
            Assert.True(Exists("Decal"));
            Run("wait 0.4");
            Assert.False(Exists("Decal"));
        }
    }
}
