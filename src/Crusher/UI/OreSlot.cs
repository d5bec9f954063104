/*
 * Builds one slot per ore from Player.Instance.AllAvailableOres under this object, in list order,
 * and sets each slot's currentOre after Instantiate returns, so the slot sees it by its Start but
 * not during its Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Crusher.Core;
using TMPro;
using Crusher;

namespace Crusher.UI
{
    public class OreSlot : MonoBehaviour
    {
        public GameObject oreSlotPrefab;

        void Start()
        {
            List<Ore> allOres = Player.Instance.AllAvailableOres;

            foreach (Ore ore in allOres)
            {
                GameObject slot = Instantiate(oreSlotPrefab, this.transform);
                OreSlotSetUp slotSetUp = slot.GetComponent<OreSlotSetUp>();

                slotSetUp.currentOre = ore;
            }
        }
    }
}
