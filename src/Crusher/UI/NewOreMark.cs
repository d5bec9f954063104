using System.Collections;
using UnityEngine;

namespace Crusher.UI
{
    /// <summary>
    /// Lights a marker when enough has been crushed to unlock the ore after the last unlocked one.
    /// </summary>
    public class NewOreMark : MonoBehaviour
    {
        public GameObject newOreMark;

        private void Start()
        {
            StartCoroutine(CheckNewOre());
        }

        private IEnumerator CheckNewOre()
        {
            while (true)
            {
                var player = Core.Player.Instance;
                Ore lastUnlocked = player.LastUnlockedOre;
                // If the last unlocked ore is not in the list, IndexOf gives -1 and the first ore
                // is checked instead.
                int lastIndex = player.AllAvailableOres.IndexOf(lastUnlocked);

                if (lastIndex == player.AllAvailableOres.Count - 1)
                {
                    // With the final ore unlocked there is nothing left to unlock, so the mark
                    // goes out and the check stops for good.
                    newOreMark.SetActive(false);
                    break;
                }

                Ore nextOre = player.AllAvailableOres[lastIndex + 1];
                // requiredTons is scaled by 1000 to compare with crushedAmount; 5 tons needs 5000.
                newOreMark.SetActive(player.crushedAmount >= nextOre.requiredTons * 1000L);

                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
