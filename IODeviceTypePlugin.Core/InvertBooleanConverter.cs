namespace TelriRa.IODeviceTypePlugin
{
    /// <summary>
    /// This class inverts boolean values.
    /// </summary>
    public class InvertBooleanConverter : BooleanConverter<bool>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvertBooleanConverter"/> class.
        /// </summary>
        public InvertBooleanConverter()
            : base(false, true)
        {
        }
    }
}
