/*
 * Drives a click-to-forge panel. Each press of forgeButton moves progressSlider up by one. On
 * reaching its maximum, the success panel is shown if SuccessItem is set and the fail panel
 * otherwise. Two seconds later, HideForger hides both panels, resets the slider and deactivates
 * the forge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeController : MonoBehaviour
{
    public Item SuccessItem { get; set; }

    public Button forgeButton;
    public Slider progressSlider;

    public GameObject successPanel;
    public GameObject failPanel;

    void Start()
    {
        forgeButton.onClick.AddListener(HandleForgeProgress);
    }

    void HandleForgeProgress()
    {
        progressSlider.value += 1;

        if (progressSlider.value >= progressSlider.maxValue)
        {
            successPanel.SetActive(SuccessItem != null);
            failPanel.SetActive(SuccessItem == null);

            if (SuccessItem != null)
            {
                var controller = successPanel.GetComponent<SuccesPanelController>();
                controller.successItem = SuccessItem;
                controller.MyStart();
            }

            StartCoroutine(HideForger());
        }
    }

    System.Collections.IEnumerator HideForger()
    {
        yield return new WaitForSeconds(2f);
        successPanel.gameObject.SetActive(false);
        failPanel.gameObject.SetActive(false);
        progressSlider.value = progressSlider.minValue;
        // Deactivating comes last because it stops the coroutines running on this object.
        gameObject.SetActive(false);
    }

}
