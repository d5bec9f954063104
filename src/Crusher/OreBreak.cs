/*
 * Retires a pooled ore piece on contact: the collect zone trigger only returns it, while a tooth
 * collision first spawns ShardsAmount pieces of ShardSize. Limited pieces go through the generator
 * so they also leave its tracked list; others are deactivated under the pool, which hands inactive
 * objects out again.
 */
using UnityEngine;

namespace Crusher
{
    public class OreBreak : MonoBehaviour
    {
        public GameObject[] remains;
        public bool limited;
        public int ShardsAmount;
        public ObjectPool.OreSize ShardSize;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if(collision.gameObject.tag == "CollectZone")
            {
                if (limited)
                {
                    OreGenerator.Instance.DestroyLimitedOre(this.gameObject);
                }
                else
                {
                    this.transform.SetParent(OreGenerator.Instance.Pool.transform);
                    this.gameObject.SetActive(false);
                }
            }
        }

        void OnCollisionEnter2D(Collision2D col)
        {
            if (col.gameObject.tag == "Tooth")
            {
                // Shards start stacked at this piece's position and rotation; fewer may appear if
                // the pool returns null for some of them.
                OreGenerator.Instance.SpawnOreShards(ShardSize, this.transform.position, this.transform.rotation, ShardsAmount);

                if (limited)
                {
                    OreGenerator.Instance.DestroyLimitedOre(this.gameObject);
                }
                else
                {
                    this.transform.SetParent(OreGenerator.Instance.Pool.transform);
                    this.gameObject.SetActive(false);
                }
            }
        }
    }
}
