/*
 * Negates a bool: true converts to false, and any other value converts to true.
 */
namespace TelriRa.ValriTec.WarpPlugin.Workspace.Converters
{
    public class InvertBooleanConverter : BooleanConverter<bool>
    {
        public InvertBooleanConverter() : base(false, true)
        {

        }
    }
}
