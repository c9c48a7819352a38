/// <summary>
/// Keeps ints in an array that starts with 16 slots and doubles when full, so the 17th Add copies
/// into 32 slots; Add returns the new item's index, and ToArray copies out only the first Count
/// items.
/// </summary>
internal class IntList
{
    private int[] items;
    private int count;
    public int Count { get { return count; } }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public int this[int index] { get { return items[index]; } }
    public IntList() { items = new int[16]; }
    public int Add(int x)
    {
        if (count == items.Length)
        {
            int[] y = new int[count * 2];
            System.Array.Copy(items, 0, y, 0, count);
            items = y;
        }
        items[count] = x;
        return count++;
    }
    public int[] ToArray()
    {
        int[] x = new int[count];
        System.Array.Copy(items, 0, x, 0, count);
        return x;
    }
}
