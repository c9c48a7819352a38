// Stand-in for Xceed Extended WPF Toolkit (Xceed.Wpf.Toolkit): WatermarkTextBox and Zoombox, plain controls that draw and zoom nothing of their own.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.Zoombox")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
    }
}

namespace Xceed.Wpf.Toolkit.Zoombox
{
    public class Zoombox : ContentControl
    {
        public double AnimationAccelerationRatio { get; set; }

        public double AnimationDecelerationRatio { get; set; }

        public bool IsAnimated { get; set; }

        /// <summary>The visible part of the content: all of it, as nothing is zoomed.</summary>
        public Rect Viewport => new Rect(RenderSize);

        public void ZoomTo(double scale, Point relativeTo)
        {
        }
    }
}
