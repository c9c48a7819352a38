/*
 * Defines a serial connection for soft-control devices that records which kind of serial link it
 * is. It also defines a motion device type that adds nothing to SoftControlDevice.
 */
namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    using System;

    using AutomationPortal.Api.Connection;

    [Serializable]
    public class SoftControlSerialConnectionObject : SerialConnectionObject
    {
        protected SoftControlSerialConnectionObject()
        {
        }

        /// <summary>
        /// A connection built from its two endpoints starts as Plc; the protected parameterless
        /// constructor does not set the type.
        /// </summary>
        public SoftControlSerialConnectionObject(ConnectedObject source, ConnectedObject destination) : base(source, destination)
        {
            this.SoftControlSerialConnectionType = SoftControlSerialConnectionType.Plc;
        }

        public SoftControlSerialConnectionType SoftControlSerialConnectionType
        {
            get => this.GetValue(() => this.SoftControlSerialConnectionType);

            set => this.SetValue(value, () => this.SoftControlSerialConnectionType);
        }
    }

    [Serializable]
    public class SoftMotionDevice : SoftControlDevice
    {
        public SoftMotionDevice() {}
    }
}
