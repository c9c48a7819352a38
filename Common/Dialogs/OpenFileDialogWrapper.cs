using System.ComponentModel.Composition;
using Microsoft.Win32;

namespace TelriRa.Common.Dialogs
{
  /// <summary>
  /// Wrapper that delegates to a <see cref="OpenFileDialog"/> instance.
  /// </summary>
  [Export(typeof(Interfaces.IOpenFileDialog))]
  internal class OpenFileDialogWrapper : FileDialogWrapper, Interfaces.IOpenFileDialog
  {
    /// <summary>
    /// Each wrapper owns one OpenFileDialog, so settings persist between shows of the same
    /// instance.
    /// </summary>
    public OpenFileDialogWrapper() : base(new OpenFileDialog())
    {
    }
  }
}
