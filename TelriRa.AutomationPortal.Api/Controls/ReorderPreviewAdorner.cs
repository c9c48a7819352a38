/*
 * Adorner that draws a bitmap snapshot of a dragged element at an adjustable offset, with a drop
 * shadow, and above it the item's one-based position in large text. The snapshot is taken in the
 * constructor, or again through SetPreviewElement, and sized for the screen's DPI. The preview
 * element's DataContext must be an IDraggable, whose ItemIndex is read on every render.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using TelriRa.Common.DragDrop;

namespace TelriRa.AutomationPortal.Api.Controls
{
    public class ReorderPreviewAdorner : Adorner
    {
        /// <summary>
        /// AffectsRender makes each change of an offset redraw the adorner at the new position
        /// without rebuilding the snapshot.
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX",
            typeof(double),
            typeof(ReorderPreviewAdorner),
            new FrameworkPropertyMetadata(default(double),
                FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY",
            typeof(double),
            typeof(ReorderPreviewAdorner),
            new FrameworkPropertyMetadata(default(double),
                FrameworkPropertyMetadataOptions.AffectsRender));

        private ImageSource previewImage;
        private IDraggable previewObject;

        public ReorderPreviewAdorner(UIElement adornedElement, FrameworkElement previewElement)
            : base(adornedElement)
        {
            // The cast fails here, before any drawing, if the element's DataContext is not an
            // IDraggable.
            previewObject = (IDraggable) previewElement.DataContext;
            SetPreviewElement(previewElement);
            var dropShadow = new DropShadowEffect();
            dropShadow.BlurRadius = 25.0;
            dropShadow.Opacity = 0.5;
            dropShadow.ShadowDepth = 2.0;
            Effect = dropShadow;
        }

        public double OffsetX
        {
            get => (double) GetValue(OffsetXProperty);
            set => SetValue(OffsetXProperty, value);
        }

        public double OffsetY
        {
            get => (double) GetValue(OffsetYProperty);
            set => SetValue(OffsetYProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawImage(previewImage,
                new Rect(OffsetX,
                    OffsetY,
                    previewImage.Width,
                    previewImage.Height));

            // ItemIndex is shown plus one, so the item at index 0 is labelled 1.
            var index = previewObject.ItemIndex + 1;
            var formatedText = new FormattedText(index.ToString(),
                System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                72,
                Brushes.Black);

            // Centres the number over the image and puts its bottom edge at the image's top: with
            // OffsetX 10, image width 200 and text width 40, x is 10 - 20 + 100 = 90.
            var x = OffsetX - formatedText.Width / 2 + previewImage.Width / 2;
            var y = OffsetY - formatedText.Height;
            drawingContext.DrawText(formatedText, new Point(x, y));
        }

        public void SetPreviewElement(FrameworkElement element)
        {
            double dpiX = 0;
            double dpiY = 0;
            GetScreenDpi(out dpiX, out dpiY);

            var descendantBounds = VisualTreeHelper.GetDescendantBounds(element);
            var visualBrush = new VisualBrush(element);

            var drawingVisual = new DrawingVisual();
            using (var context = drawingVisual.RenderOpen())
            {
                // The element's descendant bounds are painted at the origin, so the snapshot
                // ignores where the element sits inside its parent.
                context.DrawRectangle(visualBrush, null, new Rect(new Point(), descendantBounds.Size));
            }

            // Pixel size scales device-independent units at 96 per inch by the DPI: a
            // 200-unit-wide element at 144 DPI gives a 300-pixel bitmap.
            var target = new RenderTargetBitmap((int) (element.ActualWidth * dpiX / 96.0),
                (int) (element.ActualHeight * dpiY / 96.0),
                (int) dpiX,
                (int) dpiY,
                PixelFormats.Pbgra32);

            target.Render(drawingVisual);
            previewImage = target;
            InvalidateMeasure();
        }

        private static void GetScreenDpi(out double dpiX, out double dpiY)
        {
            // The main window must already be connected to a presentation source; otherwise
            // reading its composition target fails.
            var visual = Application.Current.MainWindow;
            var source = PresentationSource.FromVisual(visual);
            var matrix = source.CompositionTarget.TransformToDevice;

            dpiX = 96.0 / matrix.M11;
            dpiY = 96.0 / matrix.M22;
        }
    }
}
