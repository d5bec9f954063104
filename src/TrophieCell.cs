/*
 * DisplayTrophie hides the unknown image and shows the collected one. Its sprite is loaded from
 * Resources by trophieName, and the name is written into its child Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrophieCell : MonoBehaviour
{
    public Image unknownTrophie;
    public Image collectedTrophie;
    public string trophieName;

    public void DisplayTrophie()
    {
        unknownTrophie.gameObject.SetActive(false);
        collectedTrophie.gameObject.SetActive(true);
        collectedTrophie.sprite = Resources.Load<Sprite>($"Refines/RefinesSprites/{trophieName}");
        Text text = collectedTrophie.GetComponentInChildren<Text>();
        text.text = trophieName;
    }
}
