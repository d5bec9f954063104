/*
 * Drives one ore entry in the ore selection list. A coroutine refreshes it every 0.25 s while the
 * object is enabled: the ore counts as unlocked once the crushed amount reaches its required tons
 * times 1000, which picks the active or locked layout and fills badges or progress. Clicking a
 * locked entry does nothing, a previously unlocked one becomes the current ore, and one beyond the
 * last unlocked ore asks for confirmation before resetting the player to it.
 */
using Crusher.Core;
using Crusher.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher
{
    public class OreSlotSetUp : MonoBehaviour
    {
        public Ore currentOre;
        public GameObject activeLayout;
        public GameObject inactiveLayout;
        public Text name;
        public Image image;
        public Slider progressBar;
        public TextMeshProUGUI incomeText;
        public TextMeshProUGUI requiredTonnes;
        public TextMeshProUGUI newText;
        public TextMeshProUGUI Cost;
        public Image padlockImage;
        public Image selected;

        private int oreIndex;
        private Button slotButton;
        private Coroutine display;

        /// <summary>
        /// OnEnable runs before Start on first activation, so both call StartDisplay and the stored
        /// handle keeps it to one coroutine.
        /// </summary>
        void Start()
        {
            oreIndex = Player.Instance.AllAvailableOres.IndexOf(currentOre);
            name.text = currentOre.name;
            incomeText.text = string.Format("<sprite=\"gold_coin\" index=0> <size=100%>{0}<size=70%>/kg", currentOre.oreValue);

            slotButton = GetComponent<Button>();
            slotButton.onClick.AddListener(SelectOreAction);
            image.sprite = currentOre.sprite;
            EnableOreSlot();
            StartDisplay();
        }

        private void OnEnable()
        {
            EnableOreSlot();
            StartDisplay();
        }

        /// <summary>
        /// Clearing the handle matters: Unity also stops coroutines when the object is deactivated,
        /// and a stale handle would stop StartDisplay from restarting the loop on the next
        /// OnEnable.
        /// </summary>
        private void OnDisable()
        {
            StopDisplay();
        }

        void OnDestroy()
        {
            StopDisplay();
        }

        void StartDisplay()
        {
            if (display == null)
            {
                display = StartCoroutine(Display());
            }
        }

        void StopDisplay()
        {
            if (display != null)
            {
                StopCoroutine(display);
                display = null;
            }
        }

        IEnumerator Display()
        {
            while (true)
            {
                Player player = Player.Instance;
                if (player != null && currentOre != null)
                {
                    double unlockPercent = 1;
                    // A required amount of zero counts as unlocked. Otherwise, with requiredTons
                    // 5, a crushedAmount of 5000 gives exactly 1.
                    if (currentOre.requiredTons != 0)
                    {
                        unlockPercent = player.crushedAmount / (currentOre.requiredTons * 1000);
                    }

                    if (activeLayout != null)
                    {
                        activeLayout.SetActive(unlockPercent >= 1);
                    }
                    if (inactiveLayout != null)
                    {
                        inactiveLayout.SetActive(unlockPercent < 1);
                    }

                    if (activeLayout?.activeInHierarchy == true)
                    {
                        // The new badge shows only on unlocked ores listed after the player's last
                        // unlocked ore.
                        newText?.gameObject?.SetActive(unlockPercent >= 1 && player.AllAvailableOres.IndexOf(currentOre) > player.AllAvailableOres.IndexOf(player.LastUnlockedOre));
                        Ore playerCurrentOre = player.CurrentOre;
                        selected?.gameObject?.SetActive(currentOre.name == playerCurrentOre.name);
                    }
                    if (inactiveLayout?.activeInHierarchy == true &&
                        progressBar != null && requiredTonnes != null)
                    {
                        progressBar.value = (float)unlockPercent;
                        if (unlockPercent < 1)
                        {

                            requiredTonnes.gameObject.SetActive(true);
                            // The crushed amount is shown in tons with thousands separators and
                            // two decimals, beside the required tons.
                            requiredTonnes.text = string.Format("{0}/<size=100%>{1}<size=70%>T", string.Format("{0:#,0.00}", (Player.Instance.crushedAmount / 1000d)), GetTonnesDisplayText(currentOre.requiredTons));
                        }
                    }
                }
                yield return new WaitForSeconds(0.25f);
            }
        }

        void SelectOreAction()
        {
            // Uses the same threshold as Display: the ore stays locked while requiredTons times
            // 1000 exceeds crushedAmount.
            if (currentOre.requiredTons * 1000 > Player.Instance.crushedAmount)
            {
                return;
            }
            List<Ore> all = Player.Instance.AllAvailableOres;
            int playerIndex = all.IndexOf(Player.Instance.LastUnlockedOre);
            int currentOreIndex = all.IndexOf(currentOre);
            // The value gain per kg over the last unlocked ore, shown in the dialog text.
            long difference = currentOre.oreValue - Player.Instance.LastUnlockedOre.oreValue;
            // Ores after LastUnlockedOre in the list rebuild the crusher through ResetPlayer only
            // if the dialog is confirmed; earlier ores switch immediately.
            if (currentOreIndex > playerIndex)
            {
                ConfirmationDialog.Instance.ShowDialog("Crush new Ore!",
                    string.Format("<size=70%>Build new Crusher from scratch using more valuable ore. \r\n\r\n<size=100%>{0} gives +{1}<sprite=\"gold_coin\" index=0>/kg!\r\n\r\n<size=70%>Your current crusher will be sold", currentOre.name, difference), () =>
                    {
                        Player.Instance.ResetPlayer(currentOre);
                    }, null, "New crusher!", "Cancel");
            }
            else
            {
                Player.Instance.CurrentOre = currentOre;
            }
        }

        void EnableOreSlot()
        {
            List<Ore> all = Player.Instance.AllAvailableOres;
            int playerIndex = all.IndexOf(Player.Instance.LastUnlockedOre);
            int currentOreIndex = all.IndexOf(currentOre);
        }

        /// <summary>
        /// Values above one million are shown in whole millions with integer division, so 2,500,000
        /// becomes 2m, while exactly 1,000,000 stays as 1000000.
        /// </summary>
        string GetTonnesDisplayText(long value)
        {
            if (value > 1000000)
            {
                return ((value / 1000000).ToString() + "m");
            }
            else
            {
                return value.ToString();
            }
        }
    }
}
