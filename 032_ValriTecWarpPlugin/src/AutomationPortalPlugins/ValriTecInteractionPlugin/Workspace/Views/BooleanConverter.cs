using System.Windows.Data;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.Converters
{
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        private T True { get; }
        private T False { get; }

    }
}
