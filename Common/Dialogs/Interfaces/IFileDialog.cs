namespace TelriRa.Common.Dialogs.Interfaces
{
  /// <summary>
  /// A file dialog: the filter, the chosen file and the folder it starts in.
  /// </summary>
  public interface IFileDialog
  {
    string Filter { get; set; }

    string FileName { get; set; }

    string InitialDirectory { get; set; }

    bool ShowDialog();
  }

  /// <summary>
  /// Open and save dialogs share one contract; these empty types only let callers ask for one kind
  /// or the other.
  /// </summary>
  public interface IOpenFileDialog : IFileDialog
  {
  }

  public interface ISaveFileDialog : IFileDialog
  {
  }
}
