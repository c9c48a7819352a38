/*
 * Shows an image in gray while it is disabled and restores it when it is enabled again. The state
 * is applied once on attach and again on each IsEnabledChanged. Disabling swaps the source for a
 * grayscale conversion, and enabling gets the original back through that conversion's Source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelriRa.Common.Behaviors
{
    public class GrayOnDisabledBehavior : Behavior<Image>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsEnabledChanged += OnIsEnabledChanged;
            UpdateImage(AssociatedObject, AssociatedObject.IsEnabled);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsEnabledChanged -= OnIsEnabledChanged;
        }

        void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var image = AssociatedObject;
            var isEnabled = (bool)e.NewValue;
            UpdateImage(image, isEnabled);
        }

        static void UpdateImage(Image image, bool isEnabled)
        {
            if (isEnabled)
            {
                // Only a source that this behavior converted is unwrapped; any other source is
                // left as it is.
                if (image.Source is FormatConvertedBitmap convertedBitmap)
                {
                    image.Source = convertedBitmap.Source;
                    image.OpacityMask = null;
                    image.Opacity = 1;
                }

                return;
            }

            BitmapImage bitmapImage = null;

            if (image.Source is BitmapImage sourceImage)
                bitmapImage = sourceImage;
            else
            {
                // A bitmap that is not a BitmapImage is reloaded, using its ToString text as the
                // URI.
                if (image.Source is BitmapSource)
                    bitmapImage = new BitmapImage(new Uri(image.Source.ToString()));
            }

            if (bitmapImage != null)
            {
                image.Source = new FormatConvertedBitmap(bitmapImage, PixelFormats.Gray32Float, null, 0);
                // Gray32Float has no alpha channel, so the original bitmap as an opacity mask
                // keeps its transparent areas transparent.
                image.OpacityMask = new ImageBrush(bitmapImage);
                image.Opacity = 0.3;
            }
        }
    }
}
