using System;

namespace TelriRa.IxDeviceTypePlugin.Common
{
    /// <summary>
    /// The formats with which NeoVariableAdapter names and
    /// addresses the elements of arrays and struct arrays ({0}: the array, {1}: the index).
    /// </summary>
    internal static class ArrayElementFormats
    {
        /// <summary>
        /// Only these four ids are known and any other throws. For array "Values" and index 2 the
        /// formats give "Values_2" or "Values[2]".
        /// </summary>
        internal static string Get(int id)
        {
            switch (id)
            {
                case 421:
                case 343:
                    return "{0}_{1}";
                case 348:
                case 334:
                    return "{0}[{1}]";
                default:
                    throw new ArgumentOutOfRangeException(nameof(id));
            }
        }
    }
}
