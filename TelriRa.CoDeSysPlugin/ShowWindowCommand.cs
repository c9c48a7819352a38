/*
 * Window display modes with explicit values 1 to 3: normal, minimized and maximized.
 */
namespace TelriRa.CoDeSysPlugin
{
    internal enum ShowWindowCommand
    {
        ShowNormal = 1,
        ShowMinimized = 2,
        ShowMaximized = 3,
    }
}
