/*
 * Dims an upgrade button to 60 percent opacity while the player cannot afford UpgradeCost,
 * checking ten times a second while enabled. The owning panels set UpgradeCost and the text
 * fields; this component only reads the cost and the player's money.
 */
using Crusher.Core;
using System.Collections;
using System.Numerics;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Crusher.UI
{
    public class UpgradeButton : MonoBehaviour
    {
        public Text description;
        public Text cost;
        public TextMeshProUGUI descriptionPro;

        /// <summary>
        /// Stays 0 until a panel sets it, so until then the button is opaque whenever playerMoney
        /// is at least zero.
        /// </summary>
        public BigInteger UpgradeCost { get; set; } = new BigInteger(0);

        private Image imageButton;
        private Coroutine statsCoroutine;

        private void Start()
        {
            imageButton = GetComponent<Image>();

            StartStats();
        }

        #region StartStop
        private void OnEnable()
        {
            StartStats();
        }

        private void OnDisable()
        {
            StopStats();
        }

        private void OnDestroy()
        {
            StopStats();
        }

        private void StartStats()
        {
            if (statsCoroutine == null)
            {
                statsCoroutine = StartCoroutine(CheckPlayerStats());
            }
        }

        private void StopStats()
        {
            if (statsCoroutine != null)
            {
                StopCoroutine(statsCoroutine);
                statsCoroutine = null;
            }
        }
        #endregion

        private IEnumerator CheckPlayerStats()
        {
            while (true)
            {
                var player = Player.Instance;

                // OnEnable runs before Start and a coroutine's first step runs at once, so
                // imageButton can still be null on the first pass.
                if (imageButton != null && player != null)
                {
                    var c = imageButton.color;

                    c.a = UpgradeCost <= player.playerMoney ? 1f : 0.6f;
                    imageButton.color = c;
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }

}
