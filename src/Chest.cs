/// <summary>
/// A collected refine chest: it holds one item, is paid for to open, and then counts down
/// timeToOpen seconds before the item can be taken.
/// </summary>
public class Chest
{
    public Item item;
    public string oreName;
    public int chestNumber;
    public int timeToOpen = 60;
    public bool opened;
}
