/*
 * Reads Data/game.json under the application's base directory and turns each section into
 * ScriptableObject instances held in public lists. Sections are read in a fixed order because
 * later ones look up earlier ones by name. Recipes, item groups and trophies resolve item names
 * through Item(), so items must come first. Wheels resolve their required ore from Ores, so ores
 * must come first. Sprites are only name-carrying objects made by Blank, and Trophies stays null
 * until Load assigns it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Crusher.Enums;
using GameGrind;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Loads src/Data/game.json into ScriptableObject instances, as Unity loads the game's assets.
    /// Sprites and clips it names are blank placeholders.
    /// </summary>
    public class GameData
    {
        public List<Ore> Ores = new List<Ore>();
        public List<Item> Items = new List<Item>();
        public List<Recipe> Recipes = new List<Recipe>();
        public List<ItemGroup> ItemGroups = new List<ItemGroup>();
        public Trophies Trophies;
        public List<WheelObject> Wheels = new List<WheelObject>();
        public List<WheelObject> PremiumWheels = new List<WheelObject>();
        public List<Achievement> Achievements = new List<Achievement>();

        public static GameData Load()
        {
            // The whole file is read and parsed at once. A missing file or a missing required
            // section throws here or at the matching GetProperty call, which throws
            // KeyNotFoundException when the property is absent.
            var root = JsonDocument.Parse(File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Data", "game.json"))).RootElement;
            var data = new GameData();

            foreach (var o in root.GetProperty("ores").EnumerateArray())
            {
                var ore = ScriptableObject.CreateInstance<Ore>();
                ore.name = Text(o, "name");
                ore.oreValue = o.GetProperty("oreValue").GetInt64();
                ore.requiredTons = o.GetProperty("requiredTons").GetInt64();
                ore.weight = o.GetProperty("weight").GetSingle();
                ore.sprite = Blank(Text(o, "sprite"));
                ore.requirementSprite = Blank(Text(o, "requirementSprite"));
                // The clip carries only the name from the JSON; a missing "audioClip" gives a clip
                // whose name is null.
                ore.audioClip = new AudioClip { name = Text(o, "audioClip") };
                data.Ores.Add(ore);
            }

            foreach (var i in root.GetProperty("items").EnumerateArray())
            {
                var item = ScriptableObject.CreateInstance<Item>();
                item.name = Text(i, "name");
                item.sprite = Blank(Text(i, "sprite"));
                data.Items.Add(item);
            }

            foreach (var r in root.GetProperty("recipes").EnumerateArray())
            {
                var recipe = ScriptableObject.CreateInstance<Recipe>();
                // Each requirement name goes through Item(), so an unknown name throws, and a
                // repeated name adds the same Item instance twice in the order given.
                recipe.requirements = r.GetProperty("requirements").EnumerateArray().Select(n => data.Item(n.GetString())).ToList();
                recipe.result = data.Item(Text(r, "result"));
                data.Recipes.Add(recipe);
            }

            foreach (var g in root.GetProperty("itemGroups").EnumerateArray())
            {
                var group = ScriptableObject.CreateInstance<ItemGroup>();
                group.oreName = Text(g, "oreName");
                group.items = g.GetProperty("items").EnumerateArray().Select(n => data.Item(n.GetString())).ToList();
                data.ItemGroups.Add(group);
            }

            data.Trophies = ScriptableObject.CreateInstance<Trophies>();
            data.Trophies.trophiesList = root.GetProperty("trophies").EnumerateArray().Select(n => data.Item(n.GetString())).ToList();

            // These replace the empty lists set by the field initializers; each element goes
            // through Wheel, which needs Ores already filled.
            data.Wheels = root.GetProperty("wheels").EnumerateArray().Select(data.Wheel).ToList();
            data.PremiumWheels = root.GetProperty("premiumWheels").EnumerateArray().Select(data.Wheel).ToList();

            foreach (var a in root.GetProperty("achievements").EnumerateArray())
            {
                data.Achievements.Add(new Achievement { title = Text(a, "title"), goal = a.GetProperty("goal").GetInt32() });
            }
            return data;
        }

        /// <summary>
        /// Matches names with ordinal, case-sensitive string equality. With duplicate names the
        /// first item in JSON order wins, and a name with no match throws InvalidOperationException
        /// from First.
        /// </summary>
        public Item Item(string name) => Items.First(i => i.name == name);

        WheelObject Wheel(JsonElement w)
        {
            var wheel = ScriptableObject.CreateInstance<WheelObject>();
            wheel.name = Text(w, "name");
            wheel.Premium = w.GetProperty("Premium").GetBoolean();
            wheel.specialCondition = w.GetProperty("specialCondition").GetBoolean();
            wheel.icon = Blank(Text(w, "icon"));
            wheel.wheelShield = Blank(Text(w, "wheelShield"));
            wheel.arm = Blank(Text(w, "arm"));
            wheel.fireAdd = Blank(Text(w, "fireAdd"));
            wheel.tooth = Blank(Text(w, "tooth"));
            // An absent "requiredOre" or a name matching no ore leaves requiredOre null instead of
            // throwing.
            wheel.requiredOre = Ores.FirstOrDefault(o => o.name == Text(w, "requiredOre"));
            // conditionType is optional and keeps its default when absent. A present value must be
            // an exact, case-sensitive WheelCondition member name, or Enum.Parse throws.
            if (w.TryGetProperty("conditionType", out var condition))
            {
                wheel.conditionType = System.Enum.Parse<WheelCondition>(condition.GetString());
            }
            wheel.Key = Text(w, "Key");
            wheel.GoogleplayKey = Text(w, "GoogleplayKey");
            wheel.AppstoreKey = Text(w, "AppstoreKey");
            wheel.Cost = Text(w, "Cost");
            return wheel;
        }

        /// <summary>
        /// An absent property yields null. A JSON null also yields null through GetString, while a
        /// number or other non-string value makes GetString throw.
        /// </summary>
        static string Text(JsonElement e, string property) => e.TryGetProperty(property, out var v) ? v.GetString() : null;

        public static Sprite Blank(string name) => new Sprite { name = name };
    }
}
