/*
 * Splits bytes into their 4-bit halves, joins halves back into bytes, and renders a byte as a bit
 * string.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValriTec.WarpPlugin.Common;

public static class ByteConverter
{
    /// <summary>
    /// Returns the high nibble, e.g. 0xAB gives 0x0A.
    /// </summary>
    public static byte BytesToByte(byte one)
    {
        return (byte)((one >> 4) & 0x0F);
    }

    /// <summary>
    /// The left shift overflows past 8 bits and the cast drops it, e.g. 0x1A and 0xBC give 0x1AB,
    /// truncated to 0xAB.
    /// </summary>
    public static byte BytesToByte(byte one, byte another)
    {
        return (byte)((one << 4) + ((another >> 4) & 0x0F));
    }

    /// <summary>
    /// High nibble first, then low, e.g. 0xAB gives [0x0A, 0x0B].
    /// </summary>
    public static byte[] ByteToBytes(byte data)
    {
        return new byte[]
        {
             (byte)((data >> 4) & 0x0F), (byte)(data & 0x0F)
        };
    }

    public static byte[] ByteToBytes(byte data, byte data2)
    {
        return new byte[]
        {
             (byte)((data << 4) + ((data2 >> 4) & 0x0F)), (byte)(data & 0x0F)
        };
    }

    /// <summary>
    /// Bits come out least significant first, so 0x01 gives "10000000".
    /// </summary>
    public static string GetBitsString(this byte data)
    {
        List<char> bits = [];
        for (int k = 0; k < 8; k++)
        {
            bits.Add((data & (0x01 << k)) > 0 ? '1' : '0');
        }

        return bits.Aggregate(string.Empty, (a, b) => a + b);
    }
}
