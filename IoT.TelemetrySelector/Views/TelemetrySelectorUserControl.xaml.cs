using System.Windows.Controls;
using System.Windows.Markup;
using IoT.TelemetrySelector.ViewModels;

namespace IoT.TelemetrySelector.Views
{
    /// <summary>
    /// Class TelemetrySelector.
    /// </summary>
    /// <seealso cref="UserControl" />
    /// <seealso cref="IComponentConnector" />
    public partial class TelemetrySelectorUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TelemetrySelectorUserControl"/> class.
        /// </summary>
        public TelemetrySelectorUserControl()
        {
            // Loads the XAML layout and wires its named elements; nothing in the markup exists
            // before this call returns.
            InitializeComponent();
        }
    }
}
