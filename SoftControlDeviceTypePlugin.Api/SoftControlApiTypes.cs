namespace TelriRa.SoftControlDeviceTypePlugin.Api
{
    /// <summary>
    /// Marks a soft PLC with an iX HMI on one device (SoftControl, SoftMotion).
    /// </summary>
    public interface ISoftControlDevice
    {
    }

    /// <summary>The side of a soft control that owns a serial connection.</summary>
    public enum SoftControlSerialConnectionType
    {
        /// <summary>PLC Connection</summary>
        Plc,

        /// <summary>HMI Connection</summary>
        Hmi
    }
}
