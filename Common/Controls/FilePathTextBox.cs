/*
 * Code-behind for a file path editor whose FilePath binds two-way by default. The browse button
 * takes an open-file service from the service locator and seeds it with the current path and its
 * folder. It writes the chosen file back only on confirmation, and if showing the dialog throws,
 * it retries once from the Personal folder.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Cinch;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.Common.Controls
{
  public partial class FilePathTextBox
  {
    public static readonly DependencyProperty FilePathProperty =
      DependencyProperty.Register(
        "FilePath",
        typeof(string),
        typeof(FilePathTextBox),
        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public FilePathTextBox()
    {
      this.InitializeComponent();
    }

    public string FilePath
    {
      get { return (string)GetValue(FilePathProperty); }
      set { SetValue(FilePathProperty, value); }
    }

    private void BrowseButton_OnClick(object sender, RoutedEventArgs e)
    {
      var open = ServiceLocator.Current.GetInstance<IOpenFileService>();
      open.FileName = this.FilePath;
      open.InitialDirectory =
        Path.GetDirectoryName(
          string.IsNullOrWhiteSpace(this.FilePath) ?
          Environment.GetFolderPath(Environment.SpecialFolder.Personal) :
          this.FilePath);

      try
      {
        var result = open.ShowDialog(Window.GetWindow(this));
        // The result is a nullable bool, so both false and null leave FilePath unchanged.
        if (result == true) this.FilePath = open.FileName;
      }
      catch (Exception)
      {
        // With no forward slash in the path, LastIndexOf returns -1 and Substring(0) keeps the
        // whole path.
        if (FilePath.Contains( @":\"))
          open.FileName = this.FilePath.Substring(this.FilePath.LastIndexOf('/') + 1);
        open.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        var result = open.ShowDialog(Window.GetWindow(this));
        if (result == true) this.FilePath = open.FileName;
      }
    }
  }
}
