namespace TelriRa.CoDeSysDeviceTypePlugin.Api
{
    /// <summary>
    ///     Represents an IO device
    /// </summary>
    [System.Serializable]
    public class IODevice : IODeviceBase
    {
        /// <summary>
        ///     Gets or sets the maximum expansion value
        /// </summary>
        public int MaxExpansion { get; set; }

        /// <summary>
        ///     Gets or sets the input telegram maximum size
        /// </summary>
        public int InputMaxSize { get; set; }

        /// <summary>
        ///     Gets or sets the output telegram maximum size
        /// </summary>
        public int OutputMaxSize { get; set; }
    }
}
