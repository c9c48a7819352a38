// Stand-in for Actipro WPF Docking (ActiproSoftware.Docking.Wpf): a plain dock site that shows its open windows as tabs and tells when they open and close; it has no docking layout.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>
    /// Shows each open window as a tab; the selected tab is the active window.
    /// </summary>
    public class DockSite : TabControl
    {
        private readonly List<ToolWindow> m_ToolWindows = new List<ToolWindow>();

        public DockSite()
        {
            ToolWindows = new ReadOnlyCollection<ToolWindow>(m_ToolWindows);
        }

        public event EventHandler<DockingWindowEventArgs> WindowOpened;

        public event EventHandler<DockingWindowEventArgs> WindowClosed;

        public ReadOnlyCollection<ToolWindow> ToolWindows { get; }

        public DocumentWindow LastActiveDocument { get; internal set; }

        /// <summary>
        /// Registers the window with this dock site and opens it.
        /// </summary>
        internal void Add(DockingWindow window)
        {
            window.DockSite = this;
            if (window is ToolWindow toolWindow)
            {
                m_ToolWindows.Add(toolWindow);
            }

            window.Open();
        }

        /// <summary>
        /// Closes the window and forgets it.
        /// </summary>
        internal void Remove(DockingWindow window)
        {
            window.Close();
            m_ToolWindows.Remove(window as ToolWindow);
            if (LastActiveDocument == window)
            {
                LastActiveDocument = null;
            }

            window.DockSite = null;
        }

        internal void RaiseWindowOpened(DockingWindow window)
        {
            WindowOpened?.Invoke(this, new DockingWindowEventArgs(window));
        }

        internal void RaiseWindowClosed(DockingWindow window)
        {
            WindowClosed?.Invoke(this, new DockingWindowEventArgs(window));
        }
    }

    /// <summary>
    /// A tab of its dock site while it is open; its header is its title.
    /// </summary>
    public abstract class DockingWindow : TabItem
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(DockingWindow), new PropertyMetadata(string.Empty, (d, e) => ((DockingWindow)d).Header = e.NewValue));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public bool IsOpen { get; private set; }

        internal DockSite DockSite { get; set; }

        public void Open()
        {
            if (IsOpen)
            {
                return;
            }

            IsOpen = true;
            DockSite?.Items.Add(this);
            DockSite?.RaiseWindowOpened(this);
        }

        public void Close()
        {
            if (!IsOpen)
            {
                return;
            }

            IsOpen = false;
            DockSite?.Items.Remove(this);
            DockSite?.RaiseWindowClosed(this);
        }

        /// <summary>
        /// Opens the window if it is closed and makes it the active one.
        /// </summary>
        public void Activate()
        {
            Open();
            if (DockSite != null)
            {
                DockSite.SelectedItem = this;
                if (this is DocumentWindow document)
                {
                    DockSite.LastActiveDocument = document;
                }
            }
        }
    }

    public class ToolWindow : DockingWindow
    {
    }

    public class DocumentWindow : DockingWindow
    {
    }

    public class DockingWindowEventArgs : EventArgs
    {
        public DockingWindowEventArgs(DockingWindow window)
        {
            Window = window;
        }

        public DockingWindow Window { get; }
    }
}

namespace ActiproSoftware.Windows.Controls.Docking.Serialization
{
    /// <summary>
    /// Saves and loads no layout: a saved file only marks that a layout was saved; loading needs the file to exist.
    /// </summary>
    public class DockSiteLayoutSerializer
    {
        public void SaveToFile(string path, DockSite dockSite)
        {
            File.WriteAllText(path, "<DockSiteLayout />");
        }

        public void LoadFromFile(string path, DockSite dockSite)
        {
            File.ReadAllText(path);
        }
    }
}
