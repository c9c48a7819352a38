using TelriRa.AutomationPortal.Api.Devices;
using System.Collections.Generic;
using System.IO;

namespace TelriRa.AutomationPortal.Devices
{
    /// <summary>
    /// Orders devices by the combined catalog path and "Name.Version" string, comparing digit runs
    /// by numeric value so that, for example, version 10 sorts after version 9.
    /// </summary>
    public class IDeviceComparer : IComparer<IDevice>
    {
        public int Compare(IDevice x, IDevice y)
        {
            // Handle the trivial cases where both are the same or one is null
            // in order to avoid possible casting errors.
            if (x == y)
            {
                return 0;
            }
            // A null device sorts before any non-null device.
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            // Extract the product catalog data
            string productCatalogDataX = Path.Combine(x.ProductCatalogPath, x.Name + "." + x.Version);
            string productCatalogDataY = Path.Combine(y.ProductCatalogPath, y.Name + "." + y.Version);

            int xLen = productCatalogDataX.Length;
            int yLen = productCatalogDataY.Length;

            int px = 0, py = 0;

            // Each pass takes one run from each string, where a run ends as soon as digit-ness
            // changes. For example, "a12b" splits into "a", "12" and "b".
            while (px < xLen && py < yLen)
            {
                // get character at current position of strings

                char ex = productCatalogDataX[px];

                // allocate space for the current part of string
                int nx = 0;
                char[] buffer = new char[xLen];

                // Copy characters of the same kind (numeric or not) to the comparison array
                while (true)
                {
                    buffer[nx++] = ex;
                    px++;
                    if (px < xLen && char.IsDigit(productCatalogDataX[px]) == char.IsDigit(buffer[0]))
                    {
                        ex = productCatalogDataX[px];
                    }
                    else
                    {
                        break;
                    }
                }

                // reset and allocate space for the current part of string
                int ny = 0;
                char[] buffer2 = new char[yLen];

                char ey = productCatalogDataY[py];

                // Copy characters of the same kind (numeric or not) to the comparison array
                while (true)
                {
                    buffer2[ny++] = ey;
                    py++;
                    if (py < yLen && char.IsDigit(productCatalogDataY[py]) == char.IsDigit(buffer2[0]))
                    {
                        ey = productCatalogDataY[py];
                    }
                    else
                    {
                        break;
                    }
                }

                // Translate numeric part to real numeric value
                string substringX = new string(buffer);
                string substringY = new string(buffer2);
                int comparison;
                // Runs are compared by value only when both are digit runs. A digit run against a
                // text run falls back to string comparison.
                if (char.IsDigit(buffer[0]) && char.IsDigit(buffer2[0]))
                {
                    int valueX = int.Parse(substringX);
                    int valueY = int.Parse(substringY);

                    // Perform comparison
                    comparison = valueX.CompareTo(valueY);
                }
                else
                {
                    // string.CompareTo uses the current culture, so the order of text runs can
                    // differ between locales.
                    comparison = substringX.CompareTo(substringY);
                }

                // return result if not equal
                if (comparison != 0)
                {
                    return comparison;
                }
            }

            // The longer string sorts last when all compared parts are equal
            return xLen - yLen;
        }
    }
}
