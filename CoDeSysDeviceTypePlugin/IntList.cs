/*
 * Growable list of ints backed by an array that starts with 16 slots and doubles when full; Add
 * returns the new item's index, and ToArray copies exactly Count items.
 */
using System;


internal class IntList
{
    private int[] items;
    private int count;

    public int Count => count;

    public int this[int index] => items[index];

    public IntList()
    {
        items = new int[16];
    }

    public int Add(int value)
    {
        if (count == items.Length)
        {
            int[] dst = new int[count * 2];
            Array.Copy(items, 0, dst, 0, count);
            items = dst;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray()
    {
        int[] dst = new int[count];
        Array.Copy(items, 0, dst, 0, count);
        return dst;
    }
}
