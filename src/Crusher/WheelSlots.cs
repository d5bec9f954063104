/*
 * Fills this object with wheel slots at Start. Regular wheels come first in order of their
 * required ore, then special wheels. After every three regular slots, one premium slot is inserted
 * until the premium wheels run out, and only premium slots receive the buy dialog.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Crusher
{
    namespace UI
    {
        public class WheelSlots : MonoBehaviour
        {
            [SerializeField]
            private BuyDialog _BuyDialog;
            public GameObject wheelSlot;
            private void Start()
            {
                GameObject tempGO;
                int j = 0;
                int k = 0;
                Core.Player player = Core.Player.Instance;
                // OrderBy is stable, so the second sort makes specialCondition the primary key and
                // keeps ore order among ties.
                var availables = player.AllAvailableWheels.OrderBy(w => player.AllAvailableOres.IndexOf(w.requiredOre)).OrderBy(w => w.specialCondition);

                foreach (var w in availables)
                {
                    // k counts regular slots and j premium ones, so seven regular wheels with two
                    // premiums give R R R P R R R P R.
                    if (k > 0 && k % 3 == 0 && j != player.AllPremiumWheels.Count)
                    {
                        tempGO = Instantiate(wheelSlot, transform);
                        tempGO.GetComponent<WheelSlot>().wheel = player.AllPremiumWheels[j];
                        tempGO.GetComponent<WheelSlot>().PurchaseDialog = _BuyDialog;
                        j++;
                    }

                    tempGO = Instantiate(wheelSlot, transform);
                    tempGO.GetComponent<WheelSlot>().wheel = w;
                    k++;
                }
            }
        }
    }
}
