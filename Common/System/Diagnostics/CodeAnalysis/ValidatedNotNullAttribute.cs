namespace System.Diagnostics.CodeAnalysis
{
    /// <summary>
    /// Indicates that a method validates a parameter not to be null if the method returns normally.
    /// </summary>
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
