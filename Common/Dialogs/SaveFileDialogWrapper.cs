/*
 * Exports the file dialog wrapper under ISaveFileDialog, backed by a new save dialog for each
 * instance.
 */
using System.ComponentModel.Composition;
using Microsoft.Win32;

namespace TelriRa.Common.Dialogs
{
  [Export(typeof(Interfaces.ISaveFileDialog))]
  internal class SaveFileDialogWrapper : FileDialogWrapper, Interfaces.ISaveFileDialog
  {
    public SaveFileDialogWrapper() : base(new SaveFileDialog())
    {     
    }
  }
}
