/*
 * Manages the turbo meter. While the button is held, turboLeftTime drains in real time and the
 * rotator's TurboModifier is set to the wheel's TurboPower. When the button is released or the
 * meter is empty, the modifier goes back to 1 and the meter refills toward TurboTime. onPress and
 * onRelease also copy the hold state into Player.TurboActive.
 */
using UnityEngine;
using UnityEngine.UI;
using Crusher.Core;

public class TurboController : MonoBehaviour
{
    public Slider turboBar;
    public Crusher.WheelRotator rotator;
    public Button button;
    public GameObject fireEffect;
    public ParticleSystem intesifyParticles;
    private float turboLeftTime;
    private bool turboHold = false;
    
    // Start is called before the first frame update
    void Start()
    {
        turboLeftTime = Player.Instance.Wheel.TurboTime;
    }

    void Update()
    {
        var loadedData = Player.Instance;

        // This is only checked while the button is hidden. Once turbo is available and shown,
        // nothing here hides it again.
        if (!button.gameObject.activeInHierarchy)
        {
            button.gameObject.SetActive(loadedData.TurboAvailable);
            turboBar.gameObject.SetActive(loadedData.TurboAvailable);
        }

        var wheel = loadedData.Wheel;

        // The bar shows the fraction left. For example, 3 of 5 seconds gives 0.6.
        turboBar.value = turboLeftTime / wheel.TurboTime;
        if (turboHold)
        {
            turboLeftTime -= Time.deltaTime;
            if (turboLeftTime < 0)
            {
                turboLeftTime = 0;
            }
            if (turboLeftTime > 0)
            {
                ActivateTurbo();
            }
            else
            {
                // Holding on an empty meter deactivates turbo but does not refill it. Refilling
                // only happens after release.
                DeactiveTurbo();
            }
        }
        else
        {
            DeactiveTurbo();
            // Refill is TurboRechargeTime per second. With a value of 0.5 and a TurboTime of 5, an
            // empty meter is full again after 10 s.
            turboLeftTime += wheel.TurboRechargeTime * Time.deltaTime;
            if (turboLeftTime > wheel.TurboTime)
            {
                turboLeftTime = wheel.TurboTime;
            }
        }
    }

    public void onPress()
    {
        Player.Instance.TurboActive = true;
        turboHold = true;
    }

    public void onRelease()
    {
        Player.Instance.TurboActive = false;
        turboHold = false;
    }

    void ActivateTurbo()
    {
        // The modifier check means TurboPower, the particles and the fire are set once per
        // activation, not on every frame.
        if (rotator.TurboModifier <= 1)
        {
            rotator.TurboModifier = Player.Instance.Wheel.TurboPower;
            EnableParticles();
            fireEffect.SetActive(true);
        }
    }

    void DeactiveTurbo()
    {
        // With a null rotator the lifted comparison is false, so the reset is skipped but the
        // effects are still turned off.
        if (this.rotator?.TurboModifier > 1)
        {
            this.rotator.TurboModifier = 1;
        }
        fireEffect.SetActive(false);
        DisableParticles();
    }

    void EnableParticles()
    {
        ParticleSystem.EmissionModule ps = intesifyParticles.emission;
        ps.enabled = true;
    }

    void DisableParticles()
    {
        ParticleSystem.EmissionModule ps = intesifyParticles.emission;
        ps.enabled = false;
    }
}
