/*
 * Declares an update that draws onto a desktop bitmap and reports the rectangle it covers.
 */
using System.Drawing;
using System.Windows.Media.Imaging;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    public interface IDesktopUpdater
    {
        void Draw(WriteableBitmap desktop);

        Rectangle UpdateRectangle { get; }
    }
}
