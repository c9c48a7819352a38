namespace TelriRa.AutomationPortal.Devices.Lines
{
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;
    using System.Xml.Serialization;

    using TelriRa.AutomationPortal.Api.Data;
    using TelriRa.AutomationPortal.Api.Devices;

    /// <inheritdoc />
    public class LinePortalObject : PortalObject
    {
        private double strokeThickness;

        private Brush stroke;

        private Color strokeColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="LinePortalObject"/> class.
        /// </summary>
        public LinePortalObject()
        {
            this.StrokeThickness = 2;
            // Brushes.Black is a SolidColorBrush, so this also sets the initial StrokeColor.
            this.Stroke = Brushes.Black;
        }

        /// <summary>
        /// Gets a value indicating whether has thickness.
        /// </summary>
        public bool HasThickness => true;

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        public double StrokeThickness
        {
            get => this.strokeThickness;
            set
            {
                this.strokeThickness = value;
                this.FirePropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        [XmlIgnore]
        public Brush Stroke
        {
            get => this.stroke;
            set
            {
                this.stroke = value;
                // Stroke must be a non-null SolidColorBrush, or the cast throws. Caching its color
                // keeps StrokeColor, the serialized form, in step with the brush.
                this.strokeColor = ((SolidColorBrush)value).Color;
                this.FirePropertyChanged();
            }
        }

        /// <summary>
        /// StrokeColor of the line. 
        /// </summary>
        /// <remarks>
        /// Only used to store the color for serialization.
        /// The real instance of a brush when setting value is done in a non UI thread.
        /// Setting it directly, lead to UI thread exception.
        /// </remarks>
        public Color StrokeColor
        {
            get => this.strokeColor;
            set
            {
                // Blocks until the UI thread has built the brush. This needs a running Application
                // whose dispatcher is alive.
                Application.Current.Dispatcher.Invoke(() => { this.Stroke = new SolidColorBrush(value); });
            }
        }
    }
}
