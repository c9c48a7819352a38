// The string table that the device classes of this folder read:
// id -> the default portal object name (26656 device, 26665 connectable device) or a property key (26683, 26694).
internal static class DeviceStrings
{
    /// <summary>
    /// Getter and setter keys 26683 and 26694 both map to "CommunicationPorts", so they must stay
    /// equal. An unknown id throws.
    /// </summary>
    internal static string Get(int id) => id switch
    {
        26656 => "Device",
        26665 => "ConnectableDevice",
        26683 => "CommunicationPorts",
        26694 => "CommunicationPorts",
        _ => throw new System.ArgumentOutOfRangeException(nameof(id)),
    };
}
