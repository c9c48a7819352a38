using System.ComponentModel.Composition;
using System.Linq;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.Localization;

namespace TelriRa.AutomationPortal.ConnectionRules.Private
{
    [Export(typeof(IConnectionRule))]
    class ConnectionTypeIsValidRule : IConnectionRule
    {
        public string GetErrorMessage(IConnector source, IConnector destination)
        {
            return string.Format(ApplicationTexts.ConnectionTypeErrorFormat, source.Name, destination.Name);
        }

        public bool IsConnectionValid(IConnector source, IConnector destination)
        {
            // The rule is about signal (IO) connectors; network connectors are left to the other rules.
            string[] signalTypes = { "OnOff", "Analog", "AnalogDigital" };
            // Pairs with no signal end pass here; once either end is a signal type, the pair must
            // appear in the table below.
            if (!signalTypes.Contains(source.Type) && !signalTypes.Contains(destination.Type))
            {
                return true;
            }

            // Entries are directed source-to-destination pairs, and anything not listed fails,
            // e.g. Analog to Analog.
            string[][] validConnections =
            {
                new string[] { "OnOff", "OnOff" },
                new string[] { "Serial", "Serial" },
                new string[] { "OnOff", "Analog", },
                new string[] { "Analog", "AnalogDigital" },
                new string[] { "Analog", "OnOff" },
                new string[] { "AnalogDigital", "Analog" }
            };

            for (int i = 0; i < validConnections.Length; ++i)
            {
                // The comparison is ordinal and case-sensitive.
                if (validConnections[i][0] == source.Type && validConnections[i][1] == destination.Type)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
