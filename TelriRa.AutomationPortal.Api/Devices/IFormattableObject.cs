using System.Windows;
using System.Windows.Media;

namespace TelriRa.AutomationPortal.Api.Devices
{
    /// <summary>
    /// A workspace object whose fill, stroke and font the user can format.
    /// </summary>
    public interface IFormattableObject
    {
        Brush Fill { get; set; }

        Brush Stroke { get; set; }

        double StrokeThickness { get; set; }

        double FontSize { get; set; }

        bool IsBold { get; set; }

        bool IsItalic { get; set; }

        HorizontalAlignment HorizontalAlignment { get; set; }
    }
}
