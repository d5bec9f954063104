/*
 * Offers a restore-purchases button on iPhone builds only: Start hides the label and button on
 * other platforms, and a click asks Unity IAP's Apple extension to restore earlier transactions,
 * then logs whether that succeeded.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Crusher.UI
{
    public class IosRestorePurchases : MonoBehaviour
    {
        public Text restoreLabel;
        public Button restoreButton;

        private void Start()
        {
            restoreLabel.gameObject.SetActive(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer);
            restoreButton.gameObject.SetActive(UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer);

            restoreButton.onClick.AddListener(RestoreAction);
        }

        private void RestoreAction()
        {
            // The listener is attached on every platform, so the platform is checked again before
            // the Apple extension is requested.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var apple = Core.Player.Instance.InAppManager.ExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions(RestorationFinished);
            }
        }

        private void RestorationFinished(bool success)
        {
            Debug.Log("Restoration success : " + success);
        }
    }
}
