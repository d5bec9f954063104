/*
 * Keeps a TextMeshPro label showing the player's money and crushed amount, refreshed every 0.1
 * seconds by a coroutine started in Start.
 */
using System.Collections;
using UnityEngine;
using TMPro;

namespace Crusher
{
    public class DisplayCash : MonoBehaviour
    {
        private TextMeshProUGUI currentText;

        private void Start()
        {
            currentText = GetComponent<TextMeshProUGUI>();
            StartCoroutine(Display());

        }



        IEnumerator Display()
        {
            while (true)
            {
                // crushedAmount is divided by 1000 and shown in T with three decimals and group
                // separators; for example, 12345 is shown as 12.345.
                double tonnes = Core.Player.Instance.crushedAmount / 1000;
                currentText.text = string.Format(
                    "<sprite=\"gold_coin\" index=0> <size=100%>{0}\n<size=70%>{1} <size=40%>T", Core.Player.Instance.playerMoney.ToString(),string.Format("{0:#,0.000}", tonnes));
                yield return new WaitForSeconds(0.1f);
            }

        }
    }
}
