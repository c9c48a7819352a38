/*
 * A user-defined communication port whose Visible flag mirrors Enabled, with its properties held
 * in the base class cache.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Connection
{
    [System.Serializable]
    public sealed class CustomPort : NotifyPropertyChanged, ICommunicationPort
    {
        public CustomPort()
        {
            // Enabled goes from its default false to true here, so its setter takes the changed
            // branch.
            Enabled = true;
            PortName = "Custom";
        }
        
        public string PortName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public bool Enabled
        {
            get => GetValue<bool>();
            set
            {
                // Visible is announced only when Enabled really changed, since Visible has no
                // setter of its own.
                if (SetValue(value))
                {
                    FirePropertyChanged(() => Visible);
                }
            }
        }

        public bool Visible => Enabled;

        public string ConnectorType => CoreConnectorTypes.Custom;
    }
}
