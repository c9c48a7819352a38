/*
 * Abstract base for a communication port that keeps its name, station number, enabled flag and
 * protocol list in the change-notifying GetValue/SetValue store inherited from
 * NotifyPropertyChanged. Visible is derived from Enabled and HideConnector, so the Enabled setter
 * also announces a change to Visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.ComponentModel;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using PixelLab.Common;

namespace TelriRa.AutomationPortal.Api.Connection
{
    [Serializable]
    public abstract class CommunicationPort : NotifyPropertyChanged, ICommunicationPort
    {
        protected CommunicationPort()
        {
            // Both lists start empty, so Protocols, Conditions and AnyProtocolsUsesStationNumber
            // work on a new port until a caller assigns null.
            Protocols = new List<Protocol>();
            Conditions = new List<Condition>();
            Enabled = true;
        }

        public abstract string ConnectorType { get; }

        public List<Condition> Conditions { get; set; }

        public bool Enabled
        {
            get => GetValue<bool>("Enabled");
            set
            {
                // Visible is notified only when SetValue reports a change to Enabled;
                // HideConnector raises no notification, so changing it alone does not refresh
                // Visible.
                if (SetValue(value, "Enabled"))
                    FirePropertyChanged(() => Visible);
            }
        }

        public bool Visible => Enabled && !HideConnector;

        public bool HideConnector { get; set; }

        public string PortName
        {
            get => GetValue<string>("PortName");
            set => SetValue(value, "PortName");
        }

        public string StationNumber
        {
            get => GetValue<string>("StationNumber");
            set => SetValue(value, "StationNumber");
        }

        public bool AnyProtocolsUsesStationNumber => Protocols.Any(d => d.UsesStationNumber);

        public List<Protocol> Protocols
        {
            get => GetValue<List<Protocol>>("Protocols");
            set => SetValue(value, "Protocols");
        }

        public string CodesysIdentifier { get; set; }

        public override string ToString()
        {
            // Empty or whitespace names give an empty string instead of a bare "ID: " label.
            if (PortName.IsNullOrWhiteSpace()) return string.Empty;
            return "ID: {0}".InvariantFormat(PortName);
        }
    }
}
