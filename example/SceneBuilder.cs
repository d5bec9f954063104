/*
 * Builds the whole scene in code through Build. Build resets engine and ad state, loads GameData,
 * hands its achievements to Journal, creates every object, and only then calls Engine.LoadScene.
 * BuildScene keeps a fixed order: the generator comes first and the Player last, the left wheel's
 * rotator is passed on to the turbo, and the buy dialog exists before the wheel list that
 * references it. The helpers create objects (Obj, Button), write private serialized fields by
 * reflection (Set), and create a child for every still-empty serialized reference (Fill). Holds
 * records press and release actions for Host's hold and release commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Crusher;
using Crusher.Core;
using Crusher.UI;
using GeneralScripts;
using GoogleMobileAds.Api;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the game's scene in code, as Unity does when it loads the scene file: every object,
    /// its components and serialized references, the prefabs, and the game data. The ore generator
    /// and its pool are created (and so wake) before the Player.
    /// </summary>
    public class SceneBuilder
    {
        /// <summary>
        /// Filled in Build before BuildScene runs, since most builders read ores, items, wheels and
        /// trophies from it.
        /// </summary>
        public GameData Data;
        /// <summary>
        /// Assigned at the end of BuildScene, once every other object exists.
        /// </summary>
        public Player Player;

        /// <summary>
        /// What a press and a release do on an object (the turbo and press buttons' pointer events).
        /// </summary>
        public Dictionary<GameObject, (Action press, Action release)> Holds = new Dictionary<GameObject, (Action, Action)>();

        /// <summary>
        /// Engine and ad state are reset before anything else is created. Engine.LoadScene runs
        /// only after every object and reference below is in place.
        /// </summary>
        public static SceneBuilder Build()
        {
            Engine.Reset();
            RewardBasedVideoAd.Reset();
            var scene = new SceneBuilder { Data = GameData.Load() };
            // Hands Journal the achievements list before any scene object is created.
            GameGrind.Journal.achievementMaster = scene.Data.Achievements;
            scene.BuildScene();
            Engine.LoadScene();
            return scene;
        }

        void BuildScene()
        {
            var camera = Obj("MainCamera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<AudioSource>();

            // Order matters here. BuildWheels returns the left rotator that BuildTurbo needs, and
            // BuildBuyDialog must run before BuildWheelList, which stores the dialog.
            BuildGenerator();
            BuildWheels(out WheelRotator leftRotator);
            BuildLine();
            BuildPress();
            BuildTurbo(leftRotator);
            BuildHud();
            BuildUpgrades();
            BuildOres();
            var buyDialog = BuildBuyDialog();
            BuildWheelList(buyDialog);
            BuildSettings();
            BuildInventory();
            BuildTrophies();
            BuildEffects();
            Obj("GoogleAds").AddComponent<GoogleAds>();

            // The Player receives GameData's own list references rather than new lists. Wheels[0]
            // requires at least one wheel in the data, or indexing throws.
            var player = Obj("Player").AddComponent<Player>();
            player.AllAvailableOres = Data.Ores;
            player.AllAvailableWheels = Data.Wheels;
            player.AllPremiumWheels = Data.PremiumWheels;
            player.AllAvailableItems = Data.Items;
            player.AllRecipes = Data.Recipes;
            player.trophies = Data.Trophies;
            player.selectedWheel = Data.Wheels[0];
            Player = player;
        }

        void BuildGenerator()
        {
            var generatorObject = Obj("OreGenerator", null, new Vector3(0, 6, 0));
            generatorObject.tag = "OreGenerator";
            var generator = generatorObject.AddComponent<OreGenerator>();
            var pool = generatorObject.AddComponent<ObjectPool>();
            // _Pool is set by reflection, and the pool sits on the same object as the generator.
            Set(generator, "_Pool", pool);
            generator.itemGroups = Data.ItemGroups;

            // Each ore gets three prefabs, built smallest first so every Breaks call can reference
            // an existing remains prefab. A Big (size 1) breaks into 2 Medium (size 0.6), each
            // Medium breaks into 3 Small (size 0.3), and only the Small carries OreDebris with the
            // ore. The Big prefab is stored on the shared Ore asset.
            foreach (var ore in Data.Ores)
            {
                var small = OrePrefab(ore.name + "Small", 0.3f);
                small.AddComponent<OreDebris>().currentOre = ore;
                var medium = OrePrefab(ore.name + "Medium", 0.6f);
                Breaks(medium, small, 3, ObjectPool.OreSize.SMALL_ORE);
                ore.bigOre = OrePrefab(ore.name + "Big", 1f);
                Breaks(ore.bigOre, medium, 2, ObjectPool.OreSize.MEDIUM_ORE);
            }

            // The chest shown after a refine box is collected; AnimationEnd removes its animation
            // one second after Start.
            var collected = Engine.Prefab("CollectedChest");
            collected.AddComponent<SpriteRenderer>();
            collected.AddComponent<ReSkinAnimation>();
            collected.AddComponent<AnimationEnd>();

            var box = Engine.Prefab("RefineBox");
            box.AddComponent<SpriteRenderer>();
            // The refine box falls at a fifth of normal gravity.
            box.AddComponent<Rigidbody2D>().gravityScale = 0.2f;
            box.AddComponent<BoxCollider2D>();
            box.AddComponent<RefineBox>().collectedChest = collected;
            generator.refineBox = box;

            // The slope sits between the generator (y 6) and the wheels (y 0). Its SoundChanger
            // uses the first ore, so the data needs at least one ore.
            var slope = Obj("OreSlope", null, new Vector3(0, 4, 0));
            slope.AddComponent<OreSlopeRotator>().speed = 10;
            slope.AddComponent<BoxCollider2D>().size = new Vector2(4, 0.3f);
            slope.AddComponent<SoundChanger>().baseOre = Data.Ores[0];

            // A 40-wide trigger at y -8, below the production line at y -4.
            var zone = Obj("CollectZone", null, new Vector3(0, -8, 0));
            zone.tag = "CollectZone";
            var zoneCollider = zone.AddComponent<BoxCollider2D>();
            zoneCollider.size = new Vector2(40, 2);
            zoneCollider.isTrigger = true;
        }

        /// <summary>
        /// Each ore prefab gets a square collider whose side is the given size.
        /// </summary>
        static GameObject OrePrefab(string name, float size)
        {
            var ore = Engine.Prefab(name);
            ore.AddComponent<SpriteRenderer>();
            ore.AddComponent<Rigidbody2D>();
            ore.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
            return ore;
        }

        /// <summary>
        /// Each OreBreak has a single remains prefab, spawned amount times and tagged with the
        /// given pool size.
        /// </summary>
        static void Breaks(GameObject ore, GameObject remains, int amount, ObjectPool.OreSize size)
        {
            var oreBreak = ore.AddComponent<OreBreak>();
            oreBreak.remains = new[] { remains };
            oreBreak.ShardsAmount = amount;
            oreBreak.ShardSize = size;
        }

        /// <summary>
        /// One tooth prefab, tagged "Tooth", is shared by both wheels' spawners.
        /// </summary>
        void BuildWheels(out WheelRotator leftRotator)
        {
            var tooth = Engine.Prefab("Tooth");
            tooth.tag = "Tooth";
            tooth.AddComponent<SpriteRenderer>();
            tooth.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.8f);

            // The left wheel sits at x -1.2 and the right at x 1.2; only the left rotator is
            // returned, for the turbo.
            leftRotator = Wheel("LeftWheel", -1.2f, true, tooth);
            Wheel("RightWheel", 1.2f, false, tooth);
        }

        /// <summary>
        /// The root holds the WheelHolder. A kinematic Rotor child carries both the rotator and the
        /// tooth spawner, and a Visual child is what they turn. Speed is +100 on the left wheel and
        /// -100 on the right, so they spin opposite ways.
        /// </summary>
        WheelRotator Wheel(string name, float x, bool left, GameObject tooth)
        {
            var wheelObject = Obj(name, null, new Vector3(x, 0, 0));
            wheelObject.tag = "wheel";
            var holder = wheelObject.AddComponent<WheelHolder>();
            // The holder's private default tooth sprite is a blank named "DefaultTooth".
            Set(holder, "_DefaultTooth", GameData.Blank("DefaultTooth"));

            var rotor = Obj(name + "Rotor", wheelObject.transform);
            rotor.AddComponent<Rigidbody2D>().isKinematic = true;
            var visual = Obj(name + "Visual", wheelObject.transform);
            var rotator = rotor.AddComponent<WheelRotator>();
            rotator.visualWheel = visual;
            rotator.speed = left ? 100 : -100;
            var spawner = rotor.AddComponent<ToothSpawner>();
            spawner.visualWheel = visual;
            spawner.tooth = tooth;
            spawner.left = left;
            spawner.toothSetup = 3;
            Set(holder, "_Spawner", spawner);
            // Fill runs after the explicit assignments, so it only creates children for references
            // still empty.
            Fill(holder);
            return rotator;
        }

        void BuildLine()
        {
            var collector = Engine.Prefab("CollectorTooth");
            collector.AddComponent<SpriteRenderer>();
            collector.AddComponent<Rigidbody2D>().isKinematic = true;
            collector.AddComponent<BoxCollider2D>();

            var lineObject = Obj("ProductionLine", null, new Vector3(0, -4, 0));
            var line = lineObject.AddComponent<Crusher.ProductionLine>();
            line.collectorTooth = collector;
            // Obj sets world positions after parenting: the line runs from x -4 to x 4 at y -4,
            // and new collector teeth are generated at the end point.
            line.startPosition = Obj("LineStart", lineObject.transform, new Vector3(-4, -4, 0));
            line.endPosition = Obj("LineEnd", lineObject.transform, new Vector3(4, -4, 0));
            line.generatePosition = Obj("LineGenerate", lineObject.transform, new Vector3(4, -4, 0));
        }

        void BuildPress()
        {
            var pressObject = Obj("Press");
            var press = pressObject.AddComponent<PressController>();
            press.startPosition = Obj("PressStart", pressObject.transform, new Vector3(0, 5, 0));
            press.endPosition = Obj("PressEnd", pressObject.transform, new Vector3(0, -3, 0));
            // The press head starts inactive at the start height, y 5. It shares the "Tooth" tag
            // with wheel teeth, and the press travels down to y -3.
            press.press = Obj("PressHead", pressObject.transform, new Vector3(0, 5, 0), false);
            press.press.tag = "Tooth";
            press.press.AddComponent<Rigidbody2D>().isKinematic = true;
            press.press.AddComponent<BoxCollider2D>().size = new Vector2(3, 0.5f);
            // The press canvas starts inactive, so "hold PressButton" reports it hidden until
            // something activates the canvas.
            press.pressCanvas = Obj("PressCanvas", pressObject.transform, null, false);
            press.pressProgress = Obj("PressBar", press.pressCanvas.transform).AddComponent<Slider>();
            var button = Button("PressButton", press.pressCanvas.transform);
            // Host's hold and release commands call these two press methods for this button.
            Holds[button.gameObject] = (press.onPress, press.onRelease);
            Fill(press);
        }

        void BuildTurbo(WheelRotator rotator)
        {
            var turboObject = Obj("Turbo");
            var turbo = turboObject.AddComponent<TurboController>();
            turbo.rotator = rotator;
            // Both the turbo bar and its button start inactive, so the button can only be held
            // once something activates it.
            turbo.turboBar = Obj("TurboBar", turboObject.transform, null, false).AddComponent<Slider>();
            turbo.button = Button("TurboButton", turboObject.transform);
            turbo.button.gameObject.SetActive(false);
            Holds[turbo.button.gameObject] = (turbo.onPress, turbo.onRelease);
            turbo.fireEffect = Obj("TurboFire", turboObject.transform, null, false);
            Fill(turbo);
        }

        void BuildHud()
        {
            var hud = Obj("HUD");
            // Each HUD label gets its TextMeshProUGUI before the display component that writes to
            // it.
            Obj("Cash", hud.transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<DisplayCash>();
            Obj("AdBonus", hud.transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<DisplayAdBonus>();
            Obj("TurboBonus", hud.transform).AddComponent<TextMeshProUGUI>().gameObject.AddComponent<DisplayTurboBonus>();
            var mark = Obj("NewOreMark", hud.transform).AddComponent<NewOreMark>();
            mark.newOreMark = Obj("Mark", mark.transform, null, false);

            var platform = Obj("PlatformAdjuster").AddComponent<PlatformAdjuster>();
            platform.phoneSetup = Obj("PhoneLayout", platform.transform);
            // The phone layout starts active and the tablet layout inactive.
            platform.tabletSetup = Obj("TabletLayout", platform.transform, null, false);
        }

        void BuildUpgrades()
        {
            var upgrades = Obj("Upgrades");
            var tabs = upgrades.AddComponent<OverlapsController>();
            tabs.wheelsOverlapButton = Button("WheelsTab", upgrades.transform);
            tabs.lineOverlapButton = Button("LineTab", upgrades.transform);
            tabs.productionOverlapButton = Button("ProductionTab", upgrades.transform);
            // Both sprite lists run wheels, line, production, matching the order of the three tab
            // buttons.
            tabs.activeSprites = new List<Sprite> { GameData.Blank("WheelsTabActive"), GameData.Blank("LineTabActive"), GameData.Blank("ProductionTabActive") };
            tabs.inactiveSprites = new List<Sprite> { GameData.Blank("WheelsTabInactive"), GameData.Blank("LineTabInactive"), GameData.Blank("ProductionTabInactive") };

            // The wheels panel starts active while the line and production panels start inactive,
            // matching the first tab.
            tabs.wheelsUpgradesOverlap = Obj("WheelUpgrades", upgrades.transform);
            var wheel = tabs.wheelsUpgradesOverlap.AddComponent<WheelBonusPanel>();
            wheel.wheelSpeedUpgradeButton = Upgrade("WheelSpeed", wheel.transform);
            wheel.wheelToothCount = Upgrade("ToothCount", wheel.transform);
            wheel.wheelToothSize = Upgrade("ToothSize", wheel.transform);
            // Limited returns the limit object's transform, so the upgrade button becomes its
            // child and Upgrade links the button back to that limit.
            wheel.wheelTurboPower = Upgrade("TurboPower", Limited<WheelTurboUpgradeLimit>("TurboPowerLimit", wheel.transform));
            wheel.wheelTurboRechargeTime = Upgrade("TurboRecharge", Limited<WheelTurboUpgradeLimit>("TurboRechargeLimit", wheel.transform));
            wheel.wheelTurboTime = Upgrade("TurboTime", Limited<WheelTurboUpgradeLimit>("TurboTimeLimit", wheel.transform));

            tabs.lineUpgradesOverlap = Obj("LineUpgrades", upgrades.transform, null, false);
            var line = tabs.lineUpgradesOverlap.AddComponent<LineBonusPanel>();
            line.lineSpeed = Upgrade("LineSpeed", line.transform);
            line.lineToothCount = Upgrade("LineToothCount", line.transform);
            line.lineToothSize = Upgrade("LineToothSize", line.transform);
            line.lineValue = Upgrade("LineValue", line.transform);

            tabs.productionUpgradesOverlap = Obj("ProductionUpgrades", upgrades.transform, null, false);
            var generator = tabs.productionUpgradesOverlap.AddComponent<GeneratorBonusPanel>();
            generator.generatorSpeed = Upgrade("GeneratorSpeed", generator.transform);
            generator.generatorCount = Upgrade("GeneratorCount", generator.transform);
            generator.generatorGravity = Upgrade("Gravity", generator.transform);
            generator.pressTime = Upgrade("PressTime", Limited<PressUpgradeLimit>("PressTimeLimit", generator.transform));
            generator.pressRegen = Upgrade("PressRegen", Limited<PressUpgradeLimit>("PressRegenLimit", generator.transform));
            generator.pressSpeed = Upgrade("PressSpeed", Limited<PressUpgradeLimit>("PressSpeedLimit", generator.transform));
            Fill(tabs);
        }

        /// <summary>
        /// After adding a filled UpgradeButton, the button is linked back to the parent's first
        /// MonoBehaviour only when that is one of the two limit types. For plain panel parents, the
        /// parent is not linked.
        /// </summary>
        Button Upgrade(string name, Transform parent)
        {
            var button = Button(name, parent);
            Fill(button.gameObject.AddComponent<UpgradeButton>());
            var limit = parent.GetComponent<MonoBehaviour>();
            if (limit is WheelTurboUpgradeLimit turboLimit)
            {
                turboLimit.upgradeButton = button.gameObject;
            }
            else if (limit is PressUpgradeLimit pressLimit)
            {
                pressLimit.upgradeButton = button.gameObject;
            }
            return button;
        }

        Transform Limited<T>(string name, Transform parent) where T : MonoBehaviour
        {
            var limit = Obj(name, parent).AddComponent<T>();
            // The requirement child is named by replacing "Limit", so "TurboPowerLimit" gets an
            // inactive child "TurboPowerRequirement" stored in the private requirementDescription
            // field.
            Set(limit, "requirementDescription", Obj(name.Replace("Limit", "Requirement"), limit.transform, null, false));
            return limit.transform;
        }

        void BuildOres()
        {
            // After Fill creates the slot's referenced children, five of them are moved under the
            // active or inactive layout. The SetParent calls keep their local transforms, and they
            // rely on Fill having created every reference used.
            var slot = Engine.Prefab("OreSlot");
            slot.AddComponent<Image>();
            slot.AddComponent<Button>();
            var setUp = slot.AddComponent<OreSlotSetUp>();
            Fill(setUp);
            setUp.selected.transform.SetParent(setUp.activeLayout.transform, false);
            setUp.newText.transform.SetParent(setUp.activeLayout.transform, false);
            setUp.progressBar.transform.SetParent(setUp.inactiveLayout.transform, false);
            setUp.requiredTonnes.transform.SetParent(setUp.inactiveLayout.transform, false);
            setUp.padlockImage.transform.SetParent(setUp.inactiveLayout.transform, false);

            // The ores panel starts inactive; its OreList holds the slot prefab.
            var panel = Obj("OresPanel", null, null, false);
            Obj("OreList", panel.transform).AddComponent<OreSlot>().oreSlotPrefab = slot;

            var dialog = Obj("ConfirmationDialog").AddComponent<ConfirmationDialog>();
            // The dialog body starts inactive, with title, description and accept and cancel
            // buttons under it, each with its own label.
            dialog.dialog = Obj("Dialog", dialog.transform, null, false);
            dialog.dialogTitle = Obj("Title", dialog.dialog.transform).AddComponent<Text>();
            dialog.dialogDescription = Obj("Description", dialog.dialog.transform).AddComponent<TextMeshProUGUI>();
            dialog.acceptButton = Button("Accept", dialog.dialog.transform);
            dialog.acceptText = Obj("AcceptText", dialog.acceptButton.transform).AddComponent<Text>();
            dialog.cancelButton = Button("Cancel", dialog.dialog.transform);
            dialog.cancelText = Obj("CancelText", dialog.cancelButton.transform).AddComponent<Text>();
        }

        BuyDialog BuildBuyDialog()
        {
            var dialog = Obj("BuyDialog").AddComponent<BuyDialog>();
            var quit = Button("Quit", dialog.transform);
            var buy = Button("Buy", dialog.transform);
            var confirm = Button("Confirm", dialog.transform);
            // Each button both gets a click listener to the dialog method and is stored in the
            // dialog's private field. Fill then fills whatever the dialog still lacks.
            quit.onClick.AddListener(dialog.CloseDialog);
            buy.onClick.AddListener(dialog.OnBuyClicked);
            confirm.onClick.AddListener(dialog.ConfirmButton);
            Set(dialog, "_Quit", quit);
            Set(dialog, "_Buy", buy);
            Set(dialog, "_Confirm", confirm);
            Fill(dialog);
            return dialog;
        }

        void BuildWheelList(BuyDialog buyDialog)
        {
            // The slot prefab starts with the first wheel and a private currentButton. Its
            // specialCondition child, created by Fill, is hidden right after.
            var slot = Engine.Prefab("WheelSlot");
            slot.AddComponent<Image>();
            var wheelSlot = slot.AddComponent<WheelSlot>();
            Set(wheelSlot, "currentButton", slot.AddComponent<Button>());
            wheelSlot.wheel = Data.Wheels[0];
            Fill(wheelSlot);
            wheelSlot.specialCondition.gameObject.SetActive(false);

            var panel = Obj("WheelsPanel", null, null, false);
            var slots = Obj("WheelList", panel.transform).AddComponent<WheelSlots>();
            slots.wheelSlot = slot;
            // The wheel list gets the buy dialog built earlier, through a private field.
            Set(slots, "_BuyDialog", buyDialog);
        }

        void BuildSettings()
        {
            // Settings start inactive. The Volume slider is the one Host's "slide Volume 0.5"
            // would move once the panel is open.
            var panel = Obj("SettingsPanel", null, null, false);
            var settings = panel.AddComponent<Settings>();
            settings.soundButton = Button("Mute", panel.transform);
            settings.facebook = Button("Facebook", panel.transform);
            settings.instagram = Button("Instagram", panel.transform);
            settings.youtube = Button("Youtube", panel.transform);
            settings.idleWorldAtom = Button("IdleWorldAtom", panel.transform);
            settings.idleWorld = Button("IdleWorld", panel.transform);
            settings.idleCastle = Button("IdleCastle", panel.transform);
            settings.soundsSlider = Obj("Volume", panel.transform).AddComponent<Slider>();

            var restore = Obj("RestorePurchases", panel.transform).AddComponent<IosRestorePurchases>();
            restore.restoreButton = Button("Restore", restore.transform);
            Fill(restore);
        }

        void BuildInventory()
        {
            // Item and chest display prefabs; the chest carries a Text child named "label".
            var item = Engine.Prefab("ItemDisplay");
            item.AddComponent<Image>();
            var chest = Engine.Prefab("ChestDisplay");
            chest.AddComponent<Image>();
            chest.AddComponent<Button>();
            chest.AddComponent<DragAndDropChest>().label = Obj("label", chest.transform).AddComponent<Text>();

            var panel = Obj("InventoryPanel", null, null, false);
            var refines = panel.AddComponent<RefinesController>();
            refines.allRecipes = Data.Recipes;
            // DragAndDropItem is added to the item prefab here, when it is handed to the
            // controller.
            refines.itemPrefab = item.AddComponent<DragAndDropItem>();
            refines.chestPrefab = chest.GetComponent<DragAndDropChest>();
            refines.forgeButton = Button("Forge", panel.transform);
            // Creates two forge cells, ForgeCell1 and ForgeCell2, and twelve inventory cells,
            // Cell1 to Cell12. These names are what Host's drag command targets, for example "drag
            // ItemDisplay Cell3".
            refines.forgeCells = Enumerable.Range(1, 2).Select(i => Obj("ForgeCell" + i, panel.transform).AddComponent<DragAndDropCell>()).ToList();
            refines.availableCells = Enumerable.Range(1, 12).Select(i => Obj("Cell" + i, panel.transform).AddComponent<DragAndDropCell>()).ToList();

            var forge = Obj("ForgeCanvas", panel.transform, null, false).AddComponent<ForgeController>();
            forge.forgeButton = Button("ForgeProgress", forge.transform);
            forge.progressSlider = Obj("ForgeBar", forge.transform).AddComponent<Slider>();
            // The forge progress bar runs from its default minimum up to 5.
            forge.progressSlider.maxValue = 5;
            forge.successPanel = Obj("SuccessPanel", forge.transform, null, false);
            // Both result panels start inactive; only the success panel gets Fill.
            Fill(forge.successPanel.AddComponent<SuccesPanelController>());
            forge.failPanel = Obj("FailPanel", forge.transform, null, false);
            refines.forgeCanvas = forge;
        }

        void BuildTrophies()
        {
            var panel = Obj("TrophiesPanel", null, null, false);
            var trophies = panel.AddComponent<TrophiesController>();
            trophies.trophiesSlots = new List<GameObject>();
            // Makes one slot per trophy, named TrophySlot1 to TrophySlotN. Each shows an Unknown
            // image and has a hidden Collected image with a TrophyName text.
            for (int i = 1; i <= Data.Trophies.trophiesList.Count; i++)
            {
                var cell = Obj("TrophySlot" + i, panel.transform).AddComponent<TrophieCell>();
                cell.unknownTrophie = Obj("Unknown", cell.transform).AddComponent<Image>();
                cell.collectedTrophie = Obj("Collected", cell.transform, null, false).AddComponent<Image>();
                Obj("TrophyName", cell.collectedTrophie.transform).AddComponent<Text>();
                trophies.trophiesSlots.Add(cell.gameObject);
            }
        }

        void BuildEffects()
        {
            // The hose emits particles with ParticleCollision; the fire at x 6 has its own
            // collider and particle system. Host's "particles FireHose Fire" feeds the hit through
            // Engine.ParticleHit.
            var hose = Obj("FireHose");
            hose.AddComponent<ParticleSystem>();
            hose.AddComponent<ParticleCollision>();

            var fire = Obj("Fire", null, new Vector3(6, 0, 0));
            fire.AddComponent<BoxCollider2D>();
            fire.AddComponent<ExtinguishableFire>().fireParticleSystem = fire.AddComponent<ParticleSystem>();

            Obj("Decal").AddComponent<DecalDestroyer>();
        }

        /// <summary>
        /// Parenting with worldPositionStays false happens before the position is set, so the given
        /// position is a world position. Activation is applied last.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, Vector3? position = null, bool active = true)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (position != null)
            {
                go.transform.position = position.Value;
            }
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Each button gets an Image before its Button component.
        /// </summary>
        static Button Button(string name, Transform parent)
        {
            var go = Obj(name, parent);
            go.AddComponent<Image>();
            return go.AddComponent<Button>();
        }

        /// <summary>
        /// The name must match a field found on the runtime type by GetField with these flags;
        /// otherwise GetField returns null and the call throws.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// Creates a child object, named after the field, for each empty serialized reference of a
        /// component to a GameObject or to an engine component (a Text, an Image, a Slider...).
        /// </summary>
        static void Fill(Component component)
        {
            // Only fields returned for the component's runtime type are considered. A field is
            // skipped when it is neither public nor marked SerializeField, when it is already set,
            // or when its type is neither GameObject nor a Component type from Component's own
            // assembly.
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                bool serialized = field.IsPublic || field.GetCustomAttribute<SerializeField>() != null;
                var type = field.FieldType;
                if (!serialized || field.GetValue(component) != null ||
                    (type != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(type) || type.Assembly != typeof(Component).Assembly)))
                {
                    continue;
                }
                // The child takes the field's name, so a field named progressBar gets a child
                // "progressBar" under the component's object.
                var child = Obj(field.Name, component.transform);
                if (type == typeof(GameObject))
                {
                    field.SetValue(component, child);
                    continue;
                }
                // A component field gets a fresh component of exactly the field's type on the new
                // child.
                field.SetValue(component, child.AddComponent(type));
            }
        }
    }

    /// <summary>
    /// The collected-chest animation: its end event calls ReSkinAnimation.DestroyAnimation after a
    /// second.
    /// </summary>
    public class AnimationEnd : MonoBehaviour
    {
        /// <summary>
        /// Waits one second after Start, then calls DestroyAnimation on the ReSkinAnimation of the
        /// same object, which the CollectedChest prefab adds alongside it.
        /// </summary>
        System.Collections.IEnumerator Start()
        {
            yield return new WaitForSeconds(1f);
            GetComponent<ReSkinAnimation>().DestroyAnimation();
        }
    }
}
