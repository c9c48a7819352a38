#region Using Directives

#endregion

namespace TelriRa.AutomationPortal.Workspace.Private.Converters
{
    /// <summary>
    /// Inverts booleans.
    /// </summary>
    /// <seealso cref="BooleanConverter{T}" />
    internal class InvertBooleanConverter : BooleanConverter<bool>
    {
        /// <inheritdoc/>
        public InvertBooleanConverter() : base(false, true)
        {
        }
    }
}
