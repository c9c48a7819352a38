using System.Windows;
using System.Windows.Markup;

namespace IoT.TelemetrySelector.Views
{
    /// <summary>
    /// Class TelemetrySelectorWindowView.
    /// </summary>
    /// <seealso cref="Window" />
    /// <seealso cref="IComponentConnector" />
    public partial class TelemetrySelectorWindowView : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TelemetrySelectorWindowView"/> class.
        /// </summary>
        public TelemetrySelectorWindowView()
        {
            InitializeComponent();
            // Owned by the main window, this view stays above it and is minimized and closed along
            // with it.
            Owner = Application.Current.MainWindow;
        }
    }
}
