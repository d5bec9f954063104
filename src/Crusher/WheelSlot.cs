/*
 * Drives one cell of the wheel picker: it shows whether its wheel is locked, owned, premium or
 * special, and sends a button click either to selecting the wheel or to opening a purchase dialog.
 * WheelSlotEnabled rebuilds the visuals and the click listener from player progress and
 * PlayerPrefs; it runs on Start, on every enable, and as the callback handed to the purchase
 * dialog. A polling coroutine, started and stopped with the component's enabled state, keeps the
 * selected marker in step with the player's selected wheel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Crusher
{
    public class WheelSlot : MonoBehaviour
    {
        public WheelObject wheel;

        public Image requiredImage;
        public Image wheelImage;
        public Image padlock;
        public Image premiumFrame;

        public TextMeshProUGUI premiumName;
        public TextMeshProUGUI Cost;

        public Text RequiredLabel;

        public GameObject selected;
        public Text specialCondition;

        [SerializeField]
        private Button currentButton;

        private Coroutine display;

        private BuyDialog _PurchaseDialog;
        /// <summary>
        /// Only the first value assigned sticks and later sets are ignored; WheelSlots assigns it
        /// only to premium slots.
        /// </summary>
        public BuyDialog PurchaseDialog { set { if (_PurchaseDialog == null) { _PurchaseDialog = value; } } }

        private WheelHolder[] wheelsOnScene;
        private void Start()
        {
            GameObject[] wheelObjects = GameObject.FindGameObjectsWithTag("wheel");
            wheelsOnScene = new WheelHolder[wheelObjects.Length];
            wheelsOnScene[0] = wheelObjects[0].GetComponent<WheelHolder>();
            wheelsOnScene[1] = wheelObjects[1].GetComponent<WheelHolder>();

            wheelImage.sprite = wheel.icon;
            WheelSlotEnabled();
            StartDisplay();
        }

        private void OnEnable()
        {
            WheelSlotEnabled();
            StartDisplay();
        }

        private void OnDisable()
        {
            StopDisplay();
        }

        private void OnDestroy()
        {
            StopDisplay();
        }

        private void StartDisplay()
        {
            // The null check keeps a single polling loop even though OnEnable and Start both call
            // this on first activation.
            if (display == null) display = StartCoroutine(Display());
        }

        private void StopDisplay()
        {
            if (display != null)
            {
                StopCoroutine(display);
                // Clearing the handle lets the next OnEnable start a fresh loop.
                display = null;
            }
        }

        private IEnumerator Display()
        {
            while (true)
            {
                // Selection is matched by name, not by reference, and rechecked every 0.25
                // seconds.
                selected.SetActive(wheel.name == Core.Player.Instance.selectedWheel.name);
                yield return new WaitForSeconds(0.25f);
            }
        }

        private void ChangeSelectedWheel(WheelObject newWheel)
        {
            // Selecting repeats the unlock check: special wheels need their condition finished,
            // and the others need the last unlocked ore to be at or past the required ore in
            // AllAvailableOres.
            if (newWheel.specialCondition)
            {
                bool finished = Core.Player.Instance.SpecialConditionsFinished(newWheel.conditionType);
                if (!finished) return;
            } else
            {
                var ores = Core.Player.Instance.AllAvailableOres;
                int oreIndex = ores.IndexOf(Core.Player.Instance.LastUnlockedOre);
                int currentIndex = ores.IndexOf(wheel.requiredOre);

                // With ores A, B, C, B last unlocked (index 1) and C required (index 2), 1 < 2, so
                // the click does nothing.
                if (oreIndex < currentIndex) return;
            }

            Core.Player.Instance.selectedWheel = newWheel;

            foreach (WheelHolder w in wheelsOnScene)
            {
                // Every wheel holder found in Start gets this slot's shield, fire, arm and tooth
                // graphics.
                w.ChangeWheelGraphics( wheel.wheelShield, wheel.fireAdd, wheel.arm, wheel.tooth);
               
            }
            }

            private void WheelSlotEnabled()
        {
            var ores = Core.Player.Instance.AllAvailableOres;
            int oreIndex = ores.IndexOf(Core.Player.Instance.LastUnlockedOre);
            int currentIndex = ores.IndexOf(wheel.requiredOre);

            // Clearing first keeps repeated refreshes from stacking click handlers.
            currentButton.onClick.RemoveAllListeners();

            // A premium wheel counts as owned when its PlayerPrefs key is above zero;
            // PurchesManager writes 1 for owned and -1 for not owned.
            if ((wheel.Premium && PlayerPrefs.GetInt(wheel.Key) > 0) || !wheel.Premium)
            {
                currentButton.onClick.AddListener(ChangeWheelClick);
            } else
            {
                currentButton.onClick.AddListener(OpenPurchaseDialog);
            }

            if (wheel.Premium)
            {
                premiumFrame.gameObject.SetActive(true);
                wheelImage.gameObject.SetActive(true);
                RequiredLabel.gameObject.SetActive(false);
                requiredImage.gameObject.SetActive(false);

                // Only a negative key shows the price and padlock, and an owned wheel shows its
                // name instead.
                if (PlayerPrefs.GetInt(wheel.Key) < 0)
                {
                    Cost.text = wheel.Cost.ToString();

                    Cost.gameObject.SetActive(true);
                    padlock.gameObject.SetActive(true);
                    premiumName.gameObject.SetActive(false);
                    premiumName.text = string.Empty;
                } else
                {
                    Cost.gameObject.SetActive(false);
                    padlock.gameObject.SetActive(false);
                    premiumName.gameObject.SetActive(true);
                    premiumName.text = wheel.name;
                }
            } else {
                if(wheel.specialCondition)
                {
                    bool finished = Core.Player.Instance.SpecialConditionsFinished(wheel.conditionType);
                    padlock.gameObject.SetActive(!finished);
                    wheelImage.gameObject.SetActive(finished);
                    RequiredLabel.gameObject.SetActive(false);
                    requiredImage.gameObject.SetActive(false);

                    specialCondition.gameObject.SetActive(true);
                    specialCondition.text = finished ? "Unlocked" : "Secret";

                } else
                {
                    // This uses the same ore-order rule as ChangeSelectedWheel, so the padlock
                    // matches whether a click would select the wheel.
                    bool unlocked = currentIndex <= oreIndex;
                    padlock.gameObject.SetActive(!unlocked);
                    wheelImage.gameObject.SetActive(unlocked);
                    RequiredLabel.gameObject.SetActive(true);

                    requiredImage.sprite = wheel.requiredOre.requirementSprite;
                    requiredImage.gameObject.SetActive(true);
                }

                Cost.gameObject.SetActive(false);
                premiumFrame.gameObject.SetActive(false);
            }
        }

        private void ChangeWheelClick()
        {
            ChangeSelectedWheel(wheel);
        }

        private void OpenPurchaseDialog()
        {
            // This listener is added only for premium wheels that are not owned, which are the
            // slots WheelSlots gives a dialog. WheelSlotEnabled is passed so the slot can redraw
            // its button and price afterwards.
            _PurchaseDialog.ShowWheelDialog(wheel, WheelSlotEnabled);
        }

       
    }
}
