/*
 * Shows a single shared dialog with a title, a description and two buttons, and runs a
 * caller-supplied action for the button pressed. Other code reaches it through the static Instance
 * set in Awake and calls ShowDialog, which stores both actions and relabels the buttons before
 * making the dialog visible. Start wires the buttons to HandleAccept and HandleCancel, which run
 * whatever the most recent ShowDialog stored.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace Crusher.UI
{
    public class ConfirmationDialog : MonoBehaviour
    {
        [Header("References")]
        public Button acceptButton;
        public Button cancelButton;
        public Text acceptText;
        public Text cancelText;
        public Text dialogTitle;
        public TextMeshProUGUI dialogDescription;
        public GameObject dialog;

        public static ConfirmationDialog Instance;

        public Action AcceptAction { get; set; }

        public Action CancelAction { get; set; }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            acceptButton.onClick.AddListener(HandleAccept);
            cancelButton.onClick.AddListener(HandleCancel);
        }

        /// <summary>
        /// A null action becomes one that only hides the dialog, so ShowDialog(title, text) alone
        /// gives a message box that either button closes. Each call replaces the actions stored by
        /// the previous call.
        /// </summary>
        public void ShowDialog(string title, string description, Action acceptAction = null, Action cancelAction = null, string acceptButtonText = "Ok", string cancelButtonText = "Cancel")
        {
            dialogTitle.text = title;
            dialogDescription.text = description;

            if (acceptAction == null)
            {
                AcceptAction = () => dialog.SetActive(false);
            }
            else
            {
                AcceptAction = acceptAction;
            }

            if (cancelAction == null)
            {
                CancelAction = () => dialog.SetActive(false);
            }
            else
            {
                CancelAction = cancelAction;
            }

            acceptText.text = acceptButtonText;
            cancelText.text = cancelButtonText;

            dialog.SetActive(true);
        }

        private void HandleAccept()
        {
            // The dialog is hidden before the action runs, so an action that calls ShowDialog
            // again keeps its new dialog shown.
            dialog.SetActive(false);
            AcceptAction();
        }

        private void HandleCancel()
        {
            // Nothing here hides the dialog; only the default cancel action from ShowDialog does.
            CancelAction();
        }
    }
}
