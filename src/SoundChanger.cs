/*
 * When something hits this collider, starts the camera's AudioSource if it is silent. It then
 * switches the clip to the ore currently set on the OreGenerator, comparing ores by name. Start
 * needs an object tagged "OreGenerator" in the scene.
 */
using UnityEngine;

public class SoundChanger : MonoBehaviour
{
    public Ore baseOre;

    private Camera mainCamera;
    private BoxCollider2D collider;
    

    private Ore currentOre;

    private AudioSource cameraAudioSource;

    private GameObject oreGenerator;
    private Crusher.OreGenerator oreGeneratrorScript;

    void Start()
    {
        currentOre = baseOre;
        mainCamera = Camera.main;
        oreGenerator = GameObject.FindGameObjectWithTag("OreGenerator");
        oreGeneratrorScript = oreGenerator.GetComponent<Crusher.OreGenerator>();
        ChangeClip();
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!cameraAudioSource.isPlaying)
        {
            cameraAudioSource.Play();
        }
        // The ore is only checked on a collision, so a new ore's clip is loaded at the first hit
        // after the generator changes.
        var ore = oreGeneratrorScript.generableOre;
        if (ore.name != currentOre.name)
        {
            currentOre = ore;
            Debug.Log(ore.name);
            ChangeClip();
        }
    }

    void ChangeClip()
    {
        cameraAudioSource = mainCamera.GetComponent<AudioSource>();
        // The clip is loaded from the Resources Audio folder using the ore's clip name, not taken
        // from the referenced clip itself.
        cameraAudioSource.clip = Resources.Load<AudioClip>($"Audio/{currentOre.audioClip.name}");
        Debug.Log(cameraAudioSource.clip.name);
    }
}
