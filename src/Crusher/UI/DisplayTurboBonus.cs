/*
 * Shows the wheel's turbo multiplier in a label while Player.Instance reports turbo as active, and
 * empties the label otherwise, rechecking every half second.
 */
using Crusher.Core;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Crusher.UI
{
    public class DisplayTurboBonus : MonoBehaviour
    {
        private TextMeshProUGUI currentText;

        private void Start()
        {
            currentText = GetComponent<TextMeshProUGUI>();
            StartCoroutine(Display());
        }

        private IEnumerator Display()
        {
            while (true)
            {
                if (Player.Instance.TurboActive)
                {
                    // The format #,0.00 keeps two decimals and groups thousands, so a power of
                    // 1234.5 shows as x1,234.50.
                    currentText.text = $"Turbo Bonus\r\n<size=125%><color=\"green\"><b>x{string.Format("{0:#,0.00}", Player.Instance.Wheel.TurboPower)}</b>\r\n";
                }
                else
                {
                    currentText.text = string.Empty;
                }

                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
