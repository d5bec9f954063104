/*
 * Switches between an upgrade button and a requirement text depending on whether Player.Instance
 * reports the press as available, rechecking every two seconds while the object is enabled.
 */
using Crusher.Core;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Crusher.UI
{
    public class PressUpgradeLimit : MonoBehaviour
    {
        [Header("References")]
        public GameObject upgradeButton;
        public GameObject requirementDescription;

        /// <summary>
        /// Holds the running check; OnEnable and Start both call StartDisplay on first activation,
        /// and the null test keeps it to one coroutine.
        /// </summary>
        private Coroutine display;

        private void Start()
        {
            StartDisplay();
        }

        private void OnEnable()
        {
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
            if (display == null)
            {
                display = StartCoroutine(Display());
            }
        }

        private void StopDisplay()
        {
            if (display != null)
            {
                StopCoroutine(display);
                display = null;
            }
        }

        private IEnumerator Display()
        {
            while (true)
            {
                // When both objects are active at the same time the loop ends; display stays set,
                // so the check resumes only after a disable and re-enable.
                if (upgradeButton.activeInHierarchy && requirementDescription.activeInHierarchy)
                {
                    break;
                }

                upgradeButton.SetActive(Player.Instance.PressAvailable);
                requirementDescription.SetActive(!Player.Instance.PressAvailable);

                yield return new WaitForSeconds(2f);
            }
        }
    }
}
