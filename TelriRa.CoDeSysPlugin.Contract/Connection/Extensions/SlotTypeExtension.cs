namespace TelriRa.CoDeSysPlugin.Contract.Connection.Extensions
{
  /// <summary>
  /// SlotType extension class.
  /// </summary>
  public static class SlotTypeExtension
  {
    /// <summary>
    /// Returns <c>true</c> is the <see cref="SlotType"/> refers to a digital pin.
    /// </summary>
    /// <param name="slotType">The slotType.</param>
    /// <returns>Returns <c>true</c> if a type is digital; otherwise <c>false</c>.</returns>
    public static bool IsDigital(this SlotType slotType)
    {
      // Digital/analog and in/out split the same four members independently, so each of those four
      // passes exactly one check from each pair.
      return slotType == SlotType.DigitalIn || slotType == SlotType.DigitalOut;
    }

    /// <summary>
    /// Returns <c>true</c> is the <see cref="SlotType"/> refers to an analog pin.
    /// </summary>
    /// <param name="slotType">The slotType.</param>
    /// <returns>Returns <c>true</c> if a type is analog; otherwise <c>false</c>.</returns>
    public static bool IsAnalog(this SlotType slotType)
    {
      return slotType == SlotType.AnalogIn || slotType == SlotType.AnalogOut;
    }

    /// <summary>
    /// Returns <c>true</c> is the <see cref="SlotType"/> is input.
    /// </summary>
    /// <param name="slotType">The slot type.</param>
    /// <returns>Returns <c>true</c> if a type is input; otherwise <c>false</c>.</returns>
    public static bool IsIn(this SlotType slotType)
    {
      // Any SlotType value other than DigitalIn, DigitalOut, AnalogIn and AnalogOut fails all four
      // checks, so it counts as neither input nor output.
      return slotType == SlotType.DigitalIn || slotType == SlotType.AnalogIn;
    }

    /// <summary>
    /// Returns <c>true</c> is the <see cref="SlotType"/> is output.
    /// </summary>
    /// <param name="slotType">The slot type.</param>
    /// <returns>Returns <c>true</c> if a type is output; otherwise <c>false</c>.</returns>
    public static bool IsOut(this SlotType slotType)
    {
      return slotType == SlotType.DigitalOut || slotType == SlotType.AnalogOut;
    }
  }
}
