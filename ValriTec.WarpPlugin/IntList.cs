/*
 * A growable list of ints whose backing array starts with 16 slots and doubles each time it fills.
 */
using System;

internal class IntList
{
    private int[] _items;
    private int _count;

    public int Count
    {
        get
        {
            return _count;
        }
    }

    public int this[int index]
    {
        get
        {
            return _items[index];
        }
    }

    public IntList()
    {
        _items = new int[16];
    }

    /// <summary>
    /// Returns the index the value was stored at; when full, the items are copied into an array
    /// twice as large, e.g. the 17th add grows 16 slots to 32.
    /// </summary>
    public int Add(int value)
    {
        if (_count == _items.Length)
        {
            var grown = new int[_count * 2];
            Array.Copy(_items, 0, grown, 0, _count);
            _items = grown;
        }
        _items[_count] = value;
        return _count++;
    }

    /// <summary>
    /// Copies only the first Count items, not the spare capacity.
    /// </summary>
    public int[] ToArray()
    {
        var result = new int[_count];
        Array.Copy(_items, 0, result, 0, _count);
        return result;
    }
}
