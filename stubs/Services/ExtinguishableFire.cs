// Stand-in for the particle-pack sample's ExtinguishableFire: Extinguish puts the fire's particles
// out.
using UnityEngine;

public class ExtinguishableFire : MonoBehaviour
{
    public ParticleSystem fireParticleSystem;

    public void Extinguish()
    {
        var emission = fireParticleSystem.emission;
        emission.enabled = false;
    }
}
