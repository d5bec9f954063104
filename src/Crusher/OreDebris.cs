/*
 * Credits the player with currentOre when a debris piece reaches the collect zone, or when a tooth
 * hits it while turbo is active, then returns the piece to the pool by parenting it there and
 * deactivating it.
 */
using UnityEngine;
using Crusher.Core;

namespace Crusher
{
    public class OreDebris : MonoBehaviour
    {
        public Ore currentOre;

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.tag == "CollectZone")
            {
                DestroyDebris();
            }
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            if (Player.Instance.TurboActive && collision.gameObject.tag == "Tooth")
            {
                DestroyDebris();
            }
        }

        private void DestroyDebris()
        {
            Player.Instance.Collect(currentOre);
            transform.SetParent(OreGenerator.Instance.Pool.transform);
            gameObject.SetActive(false);
        }
    }
}
