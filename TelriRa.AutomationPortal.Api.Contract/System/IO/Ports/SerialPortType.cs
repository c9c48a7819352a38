namespace System.IO.Ports
{
    /// <summary>
    /// The electrical type of a serial port (declared once, here, for the portal and the code hosted in iX).
    /// </summary>
    public enum SerialPortType
    {
        /// <summary>
        /// The only value, so no electrical type is ever given.
        /// </summary>
        None
    }
}
