/*
 * Holds a region name with an enabled flag and converts it to and from a string whose first
 * character is '*' when enabled or a space otherwise.
 */
using System;

namespace TelriRa.AutomationPortal.ProductCatalog.Private
{
    internal class RegionFilter
    {
        private String _region;
        public String Region
        {
            get { return _region; }
            set { _region = value; }
        }

        private Boolean _enabled;
        public Boolean Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public override string ToString()
        {
            return string.Format("{0}{1}", ((Enabled) ? "*" : " "), Region);
        }

        public static RegionFilter FromString(string input)
        {
            // For example "*EU" gives Enabled true and Region "EU", and any other first character
            // means disabled; empty input throws at input[0].
            return new RegionFilter()
            {
                Enabled = input[0] == '*',
                Region = input.Substring(1)
            };
        }


    }
}
