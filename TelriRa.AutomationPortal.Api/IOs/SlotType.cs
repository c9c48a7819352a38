namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// The kind of an IO slot, as device files name it.
    /// </summary>
    public enum SlotType
    {
        /// <summary>
        /// Member names follow the device files' names, so renaming a member breaks that match.
        /// </summary>
        Input,
        Output,
        Digital,
        Analog,
        DigitalInput,
        DigitalOutput,
        AnalogueInput,
        AnalogueOutput,
        PowerOut,
        InputDiagnosticsSingleTask,
        InputOutputDiagnosticsSingleTask,
        BlockV1
    }
}
