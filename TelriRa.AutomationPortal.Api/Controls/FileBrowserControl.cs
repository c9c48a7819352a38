/*
 * A WPF control for picking a file: its BrowseCommand opens an open-file dialog filtered by Filter
 * and writes the chosen path into Value. All three are dependency properties, so a template or
 * binding can supply Filter, show Value and wire a button to BrowseCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Api.Controls
{
    public class FileBrowserControl : Control
    {

        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty FilterProperty;
        public static readonly DependencyProperty BrowseCommandProperty;

        /// <summary>
        /// Registers the dependency properties with null defaults and sets the default style key to
        /// this type, so the control's look comes from a style keyed to FileBrowserControl.
        /// </summary>
        static FileBrowserControl()
        {
            ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(FileBrowserControl), new UIPropertyMetadata(null));
            FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(FileBrowserControl), new UIPropertyMetadata(null));
            BrowseCommandProperty = DependencyProperty.Register("BrowseCommand", typeof(ICommand), typeof(FileBrowserControl), new UIPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileBrowserControl), new FrameworkPropertyMetadata(typeof(FileBrowserControl)));
        }

        public FileBrowserControl()
        {
            // Each instance gets its own command, and the private setter keeps outside code from
            // replacing it.
            BrowseCommand = new DelegateCommand(HandleBrowse);
        }
        /// <summary>
        /// Gets the browse command.
        /// </summary>
        public ICommand BrowseCommand
        {
            get { return (ICommand)GetValue(BrowseCommandProperty); }
            private set { SetValue(BrowseCommandProperty, value); }
        }
        /// <summary>
        /// Gets or sets the filepath.
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }
        /// <summary>
        /// Shows the dialog.
        /// </summary>
        void HandleBrowse()
        {
            var opf = new OpenFileDialog();
            opf.Filter = Filter;
            var result = opf.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true changes Value, so
            // cancelling or closing the dialog keeps the previous path.
            if (result.HasValue)
            {
                if (result.Value)
                {
                    Value = opf.FileName;
                }
            }
        }

    }
}
