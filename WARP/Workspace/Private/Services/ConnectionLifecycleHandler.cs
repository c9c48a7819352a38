/*
 * Builds connection objects between two connectors in the workspace. Create first checks every
 * imported connection rule, then branches on the source connector's type: serial endpoints have
 * their port settings reconciled into one agreed set, and anything else becomes an Ethernet
 * connection. For either kind, a negotiator registered for the source portal object's type is
 * asked to build the object first, then one for the destination's type. A plain connection object
 * is built here only when neither negotiator exists. The remaining lifecycle hooks do no work
 * beyond reporting success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO.Ports;
using Microsoft.Practices.Prism.Logging;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.Api.Connection;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Workspace.Private.Settings;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Connection.Protocols;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.CommonSystemServices.Assertion;
using SerialPort = TelriRa.AutomationPortal.Api.Connection.SerialPort;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof(IConnectionLifecycleHandler))]
    internal class ConnectionLifecycleHandler : IConnectionLifecycleHandler
    {
        private readonly ILoggerFacade logger;
        /// <summary>
        /// Every rule must accept a pair before any connection object is built.
        /// </summary>
        private readonly IEnumerable<IConnectionRule> connectionRules;
        /// <summary>
        /// Negotiators indexed by the type each reports from GetSupportedType, looked up later by a
        /// portal object's runtime type.
        /// </summary>
        private readonly TypeBasedProviders<IHaveNegotiator> negotiatorProviders;

        [ImportingConstructor]
        public ConnectionLifecycleHandler(
            ILoggerFacade loggerFacade,
            [ImportMany] IEnumerable<IHaveNegotiator> negotiators,
            [ImportMany] IEnumerable<IConnectionRule> rules)
        {
            this.logger = loggerFacade;
            this.connectionRules = rules;
            this.negotiatorProviders = new TypeBasedProviders<IHaveNegotiator>(negotiators, (n) => n.GetSupportedType());
        }

        IConnectionObject IConnectionLifecycleHandler.Create(IConnector source, IConnector destination)
        {
            // Rules are checked in the imported sequence; the first one that rejects the pair logs
            // its message and ends Create with null, so later rules are never consulted.
            foreach (var rule in this.connectionRules)
            {
                if (!rule.IsConnectionValid(source, destination))
                {
                    this.logger.Info(rule.GetErrorMessage(source, destination));
                    return null;
                }
            }

            // Only the source connector's type picks the kind: a logical, CAN or Ethernet source
            // goes down the Ethernet path, and the destination's type is not looked at here.
            if (source.Type != AutomationPortalConstants.SerialConnectorType)
            {
                return this.CreateEthernetConnection(source, destination);
            }
            else
            {
                return this.CreateSerialConnection(source, destination);
            }
        }

        bool IConnectionLifecycleHandler.SupportsCreatingConnectionBetween(string sourceConnectorType, string destinationConnectorType)
        {
            // Both ends must be one of the four known connector types; an unknown string on either
            // side gives false.
            return IsSupportedConnectorType(sourceConnectorType) && IsSupportedConnectorType(destinationConnectorType);
        }

        bool IConnectionLifecycleHandler.SupportsHandlingConnectionOfType(Type connectionType)
        {
            // Accepts ConnectionObject itself and any type derived from it.
            return typeof(ConnectionObject).IsAssignableFrom(connectionType);
        }

        Task<bool> IConnectionLifecycleHandler.OnCreatedAsync(IConnectionObject connection)
        {
            // An already completed task reporting success, since creation needs no further work
            // here.
            return Task.FromResult(true);
        }

        void IConnectionLifecycleHandler.OnLoading(IConnectionObject connection)
        {
        }

        void IConnectionLifecycleHandler.OnDeleting(IConnectionObject connection)
        {
        }

        private static bool IsSupportedConnectorType(string connectorType)
        {
            return connectorType == AutomationPortalConstants.LogicalConnectorType || connectorType == AutomationPortalConstants.CanConnectorType || connectorType == AutomationPortalConstants.EthernetConnectorType || connectorType == AutomationPortalConstants.SerialConnectorType;
        }

        private IConnectionObject CreateEthernetConnection(IConnector source, IConnector destination)
        {
            this.logger.Info($"Adding an ethernet connection from {source.PortalObject.Device.Name} to {destination.PortalObject.Device.Name}.");

            // The source side's negotiator wins; the destination's is consulted only when none is
            // registered for the source type.
            var negotiator = this.negotiatorProviders.Provide(source.PortalObject.GetType(), false);
            if (negotiator != null)
            {
                return negotiator.GetEthernetConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination));
            }

            var destinationnegotiator = this.negotiatorProviders.Provide(destination.PortalObject.GetType(), false);
            if (destinationnegotiator != null)
            {
                return destinationnegotiator.GetEthernetConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination));
            }

            return new EthernetConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination));
        }

        private IConnectionObject CreateSerialConnection(IConnector source, IConnector destination)
        {
            this.logger.Info($"Adding a serial connection from {source.PortalObject.Device.Name} to {destination.PortalObject.Device.Name}.");

            SerialPort sourceSerialPort = GetSerialPort(source);
            SerialPort destinationSerialPort = GetSerialPort(destination);

            // Settings are resolved one at a time, and any mismatch returns null without a log
            // entry and before any negotiator is looked up; baud rate comes last because it cannot
            // fail.
            short? dataBits = GetDataBits(sourceSerialPort, destinationSerialPort);
            if (!dataBits.HasValue)
            {
                return null;
            }

            Parity? parity = GetParity(sourceSerialPort, destinationSerialPort);
            if (!parity.HasValue)
            {
                return null;
            }

            StopBits? stopBits = GetStopBits(sourceSerialPort, destinationSerialPort);
            if (!stopBits.HasValue)
            {
                return null;
            }

            // The two ports must share at least one port type, otherwise no connection is made.
            SerialPortType type = GetSerialPortType(sourceSerialPort, destinationSerialPort);
            if (type == SerialPortType.None)
            {
                return null;
            }

            int baudRate = GetBaudRate(sourceSerialPort, destinationSerialPort);

            var negotiator = this.negotiatorProviders.Provide(source.PortalObject.GetType(), false);
            if (negotiator != null)
            {
                return negotiator.GetSerialConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination), baudRate, dataBits.Value, parity.Value, stopBits.Value, type);
            }

            var destinationnegotiator = this.negotiatorProviders.Provide(destination.PortalObject.GetType(), false);
            if (destinationnegotiator != null)
            {
                return destinationnegotiator.GetSerialConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination), baudRate, dataBits.Value, parity.Value, stopBits.Value, type);
            }

            return new SerialConnectionObject(CreateConnectedObject(source), CreateConnectedObject(destination))
            {
                BaudRate = baudRate,
                DataBits = dataBits.Value,
                Parity = parity.Value,
                StopBits = stopBits.Value,
                SerialPortType = type
            };
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static SerialPort GetSerialPort(IConnector connector)
        {
            // Takes the device's first enabled communication port whose name equals the connector
            // name; First throws if no such port exists.
            return ((IConnectableDevice)connector.PortalObject.Device).CommunicationPorts.First(p => p.Enabled && p.PortName == connector.Name) as SerialPort;
        }

        /// <summary>
        /// If one side is unset it adopts the other's value, if both are unset it uses 8, and if
        /// both are set they must match; for example 7 and null gives 7, while 7 and 8 gives null.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static short? GetDataBits(SerialPort source, SerialPort destination)
        {
            if (source.DataBits == null)
            {
                return destination.DataBits ?? (short)8;
            }

            if (destination.DataBits == null)
            {
                return source.DataBits.Value;
            }

            if (source.DataBits == destination.DataBits)
            {
                return source.DataBits;
            }

            return null;
        }

        /// <summary>
        /// Same reconciliation as data bits, with Parity.None when neither side sets a parity.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static Parity? GetParity(SerialPort source, SerialPort destination)
        {
            if (source.Parity == null)
            {
                return destination.Parity ?? Parity.None;
            }

            if (destination.Parity == null)
            {
                return source.Parity;
            }

            if (source.Parity == destination.Parity)
            {
                return source.Parity;
            }

            return null;
        }

        /// <summary>
        /// Same reconciliation as data bits, with StopBits.One when neither side sets stop bits.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static StopBits? GetStopBits(SerialPort source, SerialPort destination)
        {
            if (source.StopBits == null)
            {
                return destination.StopBits ?? StopBits.One;
            }

            if (destination.StopBits == null)
            {
                return source.StopBits;
            }

            if (source.StopBits == destination.StopBits)
            {
                return source.StopBits;
            }

            return null;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static SerialPortType GetSerialPortType(SerialPort source, SerialPort destination)
        {
            // The order of the source's list decides which shared type is preferred; when no entry
            // is shared, FirstOrDefault yields the enum's default value.
            return source.PortTypes.FirstOrDefault(spT => destination.PortTypes.Any(dpT => spT == dpT));
        }

        /// <summary>
        /// Unlike the other settings, differing rates are not rejected and the slower one wins,
        /// e.g. 9600 and 19200 gives 9600; 115200 is used only when neither side sets a rate.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This method is not public.")]
        private static int GetBaudRate(SerialPort source, SerialPort destination)
        {
            if (source.BaudRate == null)
            {
                if (destination.BaudRate == null)
                {
                    return 115200;
                }
                else
                {
                    return destination.BaudRate.Value;
                }
            }

            if (destination.BaudRate == null)
            {
                return source.BaudRate.Value;
            }
            else
            {
                return Math.Min(source.BaudRate.Value, destination.BaudRate.Value);
            }
        }

        /// <summary>
        /// Each call makes a new ConnectedObject from the connector's portal object and name, so
        /// every connection object receives its own instances.
        /// </summary>
        private ConnectedObject CreateConnectedObject(IConnector connector)
        {
            Assert.IsNotNull(connector, "connector");
            return new ConnectedObject(connector.PortalObject, connector.Name);
        }
    }
}
