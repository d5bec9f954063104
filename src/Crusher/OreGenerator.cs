/*
 * Spawns ore for the player's current ore and drops reward boxes. Awake publishes the singleton;
 * MyStart must be called once the player exists, and it builds the trophy logic and starts three
 * loops: a 0.1 s poll copying ore, interval and cap from the player, the spawn loop taking big
 * ores from the pool, and the box loop, which refreshes possibleRefines from the ore's item group
 * before each drop.
 */
using Assets.Code;
using Crusher.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher
{
    public class OreGenerator : MonoBehaviour
    {
        [HeaderAttribute("Bound Gameobjects")]
        [SerializeField]
        private ObjectPool _Pool;
        private Coroutine _Generation;

        public static OreGenerator Instance;

        public Ore generableOre;
        public GameObject refineBox;
        public float generationTime = 2f;
        public int maxItemsCount = 1;
        public List<ItemGroup> itemGroups;
        public List<Item> possibleRefines;

        private ItemGroup refinesGroup;
        private List<GameObject> limitedOres = new List<GameObject>();
        private ThrophiesLogic trophiesLogic;

        private float dropBoxTime;

        public ObjectPool Pool { get { return _Pool; } }

        void Awake()
        {
            Instance = this;
            _Generation = null;
        }

        public void MyStart()
        {
            trophiesLogic = new ThrophiesLogic(Player.Instance.AllRecipes);
            possibleRefines = new List<Item>();
            StartCoroutine(CheckPlayerStats());
            StartCoroutine(DropBox());
            StartGeneration();
        }

        /// <summary>
        /// Removal is skipped for untracked objects. Passing false to SetParent keeps the local
        /// transform values instead of the world pose.
        /// </summary>
        public void DestroyLimitedOre(GameObject oreObject)
        {
            if (limitedOres.Contains(oreObject))
            {
                limitedOres.Remove(oreObject);
            }
            oreObject.SetActive(false);
            oreObject.transform.SetParent(_Pool.transform, false);
        }

        /// <summary>
        /// The stored handle makes start and stop idempotent: a second StartGeneration while
        /// running does nothing, and StopGeneration clears the handle so generation can be
        /// restarted.
        /// </summary>
        public void StopGeneration()
        {
            if (_Generation != null)
            {
                StopCoroutine(_Generation);
                _Generation = null;
            }
        }

        public void StartGeneration()
        {
            if (_Generation == null)
            {
                _Generation = StartCoroutine(Generate());
            }
        }

        /// <summary>
        /// A null player ore keeps the old one; otherwise ores are compared by name and a change
        /// reselects the item group. Generate rereads generationTime each cycle, so a new interval
        /// applies after the current wait.
        /// </summary>
        IEnumerator CheckPlayerStats()
        {
            while (true)
            {
                Player player = Player.Instance;
                string current = generableOre?.name;
                string playerCurrent = player.CurrentOre?.name;
                if (current != playerCurrent)
                {
                    if (player.CurrentOre != null)
                    {
                        generableOre = player.CurrentOre;
                        refinesGroup = SelectRefinesGroup();
                    }
                }

                float currentGenerationTime = this.generationTime;
                float playerGenerationTime = player.Generator.Speed;
                if(System.Math.Abs(currentGenerationTime - playerGenerationTime) > 0.001f)
                {
                    this.generationTime = playerGenerationTime;
                }

                int currentMaxCount = this.maxItemsCount;
                int playerMaxCount = player.Generator.MaxCount;
                if (currentMaxCount != playerMaxCount)
                {
                    this.maxItemsCount = playerMaxCount;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Each cycle spawns at most one big ore; when the pool returns null, for instance because
        /// maxItemsCount big ores exist and all are active, the cycle is skipped and retried after
        /// generationTime.
        /// </summary>
        IEnumerator Generate()
        {
            while (true)
            {
                Ore generable = generableOre;
                if (generable != null)
                {
                    GameObject ore = this._Pool.GetObjectFromPool(ObjectPool.OreSize.BIG_ORE);
                    if (ore != null)
                    {
                        Quaternion random = Quaternion.AngleAxis(Random.Range(0f, 180f), new Vector3(0, 0, 1));
                        Vector3 randomPos = transform.position;
                        // Only x is randomised, 1.5 units either side of zero; y and z come from
                        // the generator's position.
                        randomPos.x = Random.Range(-1.5f, 1.5f);
                        ore.transform.SetParent(null, false);
                        ore.transform.localRotation = random;
                        ore.transform.position = randomPos;
                        ore.SetActive(true);

                        OreBreak oreBreak = ore.GetComponent<OreBreak>();
                        if (oreBreak != null)
                        {
                            // Every generated big ore is marked limited, so when it breaks or is
                            // collected it is released through DestroyLimitedOre and leaves
                            // limitedOres.
                            oreBreak.limited = true;
                        }
                        limitedOres.Add(ore);
                    }
                }
                yield return new WaitForSeconds(generationTime);
            }
        }

        IEnumerator DropBox()
        {
            while (true)
            {
                // The integer overload of Random.Range excludes its maximum, so the wait is a
                // whole number of seconds from 10 to 19.
                dropBoxTime = Random.Range(10, 20);
                yield return new WaitForSeconds(dropBoxTime);
                PrepareDropItems();
                TryDropBox();
            }
        }

        /// <summary>
        /// Places up to amount pool objects of the given size on one spot with one rotation; a null
        /// from the pool skips that shard without retrying.
        /// </summary>
        public void SpawnOreShards(ObjectPool.OreSize size, Vector3 position, Quaternion rotation, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                GameObject shard = _Pool.GetObjectFromPool(size);
                if (shard != null)
                {
                    shard.transform.SetParent(null, false);
                    shard.transform.position = position;
                    shard.transform.rotation = rotation;
                    shard.SetActive(true);
                }
            }
        }


        private ItemGroup SelectRefinesGroup()
        {
            ItemGroup current = itemGroups.FirstOrDefault(g => g.oreName == generableOre.name);
            return current;
        }

        /// <summary>
        /// No-op until PrepareDropItems leaves a candidate. The box is a fresh instance rather than
        /// pooled, placed like a spawned ore.
        /// </summary>
        private void TryDropBox()
        {
            if (possibleRefines.Count != 0)
            {
                Item drop = possibleRefines[UnityEngine.Random.Range(0, possibleRefines.Count)];
                GameObject refine = Instantiate(refineBox);
                RefineBox boxScript = refine.GetComponent<RefineBox>();
                boxScript.refine = drop;
                boxScript.oreName = generableOre.name;
                boxScript.oreGenerator = this;
                boxScript.Display();
                Quaternion random = Quaternion.AngleAxis(Random.Range(0f, 180f), new Vector3(0, 0, 1));
                Vector3 randomPos = transform.position;
                randomPos.x = Random.Range(-1.5f, 1.5f);
                refine.transform.SetParent(null, false);
                refine.transform.localRotation = random;
                refine.transform.position = randomPos;
            }
        }

        /// <summary>
        /// Builds the drop candidates in three steps: copy the group's items, drop those the trophy
        /// logic does not report as droppable, then remove already-owned items. The result replaces
        /// possibleRefines, so TryDropBox picks from the list just built.
        /// </summary>
        public void PrepareDropItems()
        {
            if (refinesGroup == null)
            {
                refinesGroup = SelectRefinesGroup();
            }
            List<Item> currentItems = trophiesLogic.GenerateDroppableItems();

            List<Item> groupItems = new List<Item>();
            foreach (var i in refinesGroup.items)
            {
                groupItems.Add(i);
            }

            foreach (var o in refinesGroup.items)
            {
                if (!currentItems.Contains(o))
                {
                    groupItems.Remove(o);
                }
            }
            RemoveRecurrencePossibility(groupItems);
            possibleRefines = groupItems;
        }

        /// <summary>
        /// Owned items are those whose name appears in PlayerItems or as a chest item in
        /// PlayerChests. They are gathered from the whole group, not just the candidates, and
        /// removed only when their count is below the candidate count. Example: 3 candidates and 1
        /// owned leaves 2; 2 candidates and 2 owned removes nothing, so both stay.
        /// </summary>
        private void RemoveRecurrencePossibility(List<Item> groupItems)
        {
            List<Item> itemsToRemove = new List<Item>();
            foreach (var item in refinesGroup.items)
            {
                if (Player.Instance.PlayerItems.FirstOrDefault(i => i.name == item.name) != null ||
                    Player.Instance.PlayerChests.FirstOrDefault(ch => ch.item.name == item.name) != null)
                {
                    itemsToRemove.Add(item);
                }
            }

            if (itemsToRemove.Count < groupItems.Count)
            {
                foreach (var item in itemsToRemove)
                {
                    groupItems.Remove(item);
                }
            }
        }
    }
}
