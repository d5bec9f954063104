/*
 * Every 0.25 seconds while enabled, it shows the turbo upgrade button when the player's
 * TurboAvailable is true and the requirement text otherwise. The loop starts on Start and OnEnable
 * and stops on disable or destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WheelTurboUpgradeLimit : MonoBehaviour
{
    public GameObject upgradeButton;
    public GameObject requirementDescription;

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
        // The null check keeps one loop when Start and OnEnable both run.
        if (display == null) display = StartCoroutine(Display());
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
            // Both objects keep their state until the Player instance exists.
            if(Crusher.Core.Player.Instance != null)
            {
                upgradeButton.SetActive(Crusher.Core.Player.Instance.TurboAvailable);
                requirementDescription.SetActive(!Crusher.Core.Player.Instance.TurboAvailable);
            }
            yield return new WaitForSeconds(0.25f);
        }
    }
}
