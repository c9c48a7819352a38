namespace TelriRa.ServoAmplifierDeviceTypePlugin
{
    /// <summary>
    /// Marks a servo amplifier: a CODESYS EtherCAT slave that may only run under a SoftMotion master.
    /// </summary>
    public interface IServoAmplifierDevice
    {
    }
}
