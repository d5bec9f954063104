/*
 * A chest in the scene: clicking or tapping it collects it, while enough hits from objects tagged
 * "Tooth" destroy it without collecting it. Collecting creates a Chest with the next chest number
 * and adds it to the player's chests. It then spawns the collected-chest animation and removes
 * this refine from the ore generator's possible refines.
 */
using UnityEngine;

public class RefineBox : MonoBehaviour
{
    public Item refine;
    public Crusher.OreGenerator oreGenerator;
    public string oreName;
    public SpriteRenderer sprRend;
    public GameObject collectedChest;

    /// <summary>
    /// Counts hits from "Tooth" objects; the chest breaks when this reaches chestStrenght (20).
    /// </summary>
    private float damageCount = 0;
    private float chestStrenght = 20;


    /// <summary>
    /// Loads the sprite at Resources/Chests/&lt;oreName&gt;Chest. If no such sprite exists, the
    /// renderer is left with no sprite.
    /// </summary>
    public void Display()
    {
        sprRend = GetComponentInChildren<SpriteRenderer>();
        sprRend.sprite = Resources.Load<Sprite>($"Chests/{oreName}Chest");
    }

    void Update()
    {

        // Touch and mouse input are checked separately, each on its first-press frame only. Both
        // cast at the pressed world point and collect only if the hit object is this one.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
        {
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            Vector2 touchPos = new Vector2(wp.x, wp.y);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Camera.main.transform.forward);

            if (hit.collider != null)
            {
                GameObject touchedObject = hit.transform.gameObject;
                if (touchedObject == gameObject)
                {
                   CollectChest();
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(wp.x, wp.y);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Camera.main.transform.forward);

            if (hit.collider != null)
            {
                GameObject touchedObject = hit.transform.gameObject;
                if (touchedObject == gameObject)
                {
                    CollectChest();
                }
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "Tooth")
        {
            damageCount++;

            if (damageCount >= chestStrenght)
            {
                // The chest is destroyed without being added to the player, so its item is lost.
                Destroy(gameObject);
            }
        }
    }

    private void CollectChest()
    {
        var player = Crusher.Core.Player.Instance;
        Chest newChest = new Chest();
        newChest.item = refine;
        newChest.oreName = oreName;

        // Takes the player's running counter and then increments it, so chests get numbers in
        // sequence.
        newChest.chestNumber = player.chestNumber;
        player.chestNumber++;

        player.PlayerChests.Add(newChest);

        GameObject collectedChestObj = Instantiate(collectedChest);
        collectedChestObj.GetComponent<ReSkinAnimation>().oreName = oreName;

        if (oreGenerator != null)
        {
            // Removing the refine from possibleRefines is skipped when no generator is assigned.
            oreGenerator.possibleRefines.Remove(refine);
        }
        Destroy(gameObject);
    }
}
