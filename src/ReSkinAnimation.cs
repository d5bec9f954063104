/*
 * On start, swaps this sprite for a chest sprite loaded from Resources by oreName.
 * DestroyAnimation removes the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReSkinAnimation : MonoBehaviour
{
    public string oreName;
    void Start()
    {
        var renderer = GetComponent<SpriteRenderer>();
        renderer.sprite = Resources.Load<Sprite>($"Chests/{oreName}Chest");
    }

    public void DestroyAnimation()
    {
        Destroy(this.gameObject);
    }
}
