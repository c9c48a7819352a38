/*
 * Adapts a Win32 FileDialog to IFileDialog by forwarding Filter, FileName and InitialDirectory to
 * the wrapped dialog; subclasses choose an open or save dialog through the constructor.
 */
using Microsoft.Win32;

namespace TelriRa.Common.Dialogs
{
  /// <summary>
  /// Wrapper that delegate to a wrapped <see cref="FileDialog"/> instance.
  /// </summary>
  internal abstract class FileDialogWrapper : Interfaces.IFileDialog
  {
    private readonly FileDialog m_Dialog;

    protected FileDialogWrapper(FileDialog dialog)
    {
      m_Dialog = dialog;
    }

    public string Filter
    {
      get { return m_Dialog.Filter; }
      set { m_Dialog.Filter = value; }
    }

    public string FileName
    {
      get { return m_Dialog.FileName; }
      set { m_Dialog.FileName = value; }
    }

    public string InitialDirectory
    {
      get { return m_Dialog.InitialDirectory; }
      set { m_Dialog.InitialDirectory = value; }
    }

    public bool ShowDialog()
    {
      var result = m_Dialog.ShowDialog();
      // A null result from the dialog is treated like a cancel and gives false.
      return result != null && result.Value;
    }
  }
}
