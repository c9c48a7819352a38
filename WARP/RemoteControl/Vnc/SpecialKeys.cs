/*
 * Lists key combinations and single modifier keys; the suppression allows the plural name on an
 * enum that is not marked as flags.
 */
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum SpecialKeys
    {
        CtrlAltDel,
        AltF4,
        CtrlEsc,
        Ctrl,
        Alt
    }
}
