/*
 * Keeps a label showing the player's ad bonus multiplier and remaining time, polling
 * Player.Instance every half second. Start caches the TextMeshPro component on the same object and
 * launches Display, which loops for as long as the object runs coroutines; GetTimeText does the
 * time formatting and is public and static.
 */
using Crusher.Core;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Crusher.UI
{
    public class DisplayAdBonus : MonoBehaviour
    {
        private TextMeshProUGUI currentText;

        private void Start()
        {
            currentText = GetComponent<TextMeshProUGUI>();

            StartCoroutine(Display());
        }

        /// <summary>
        /// Formats whole seconds as hh:mm:ss, mm:ss, or under one second as a decimal: 3725 gives
        /// 01:02:05, 125 gives 02:05.
        /// </summary>
        public static string GetTimeText(float time)
        {
            float hours = Mathf.Floor(time / 60 / 60);
            string minutes = Mathf.Floor((time - hours * 60 * 60) / 60).ToString("00");
            float seconds = Mathf.Floor(time % 60);
            string secs = seconds.ToString("00");

            if (hours > 0)
            {
                return $"{hours.ToString("00")}:{minutes}:{secs}";
            }
            else if (time >= 1)
            {
                return $"{minutes}:{secs}";
            }
            else
            {
                // Below one second the value keeps two decimals, so 0.5 gives 0.50, with the
                // separator of the current culture.
                return $"{time:N2}";
            }
        }

        private IEnumerator Display()
        {
            while (true)
            {
                // A bonus of 1 or less counts as none, and the label is emptied rather than
                // hidden.
                if (Player.Instance.AdBonus > 1)
                {
                    currentText.text = $"Ad Bonus\r\n<size=125%><color=\"green\"><b>x{Player.Instance.AdBonus}</b>\r\n<color=\"white\"><size=70%>{GetTimeText(Player.Instance.AdRemainingTime)}";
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
