using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ComponentModel.Composition;
using Cinch;
using System.ComponentModel.Composition.Hosting;
using TelriRa.AutomationPortal.Messages;
using TelriRa.AutomationPortal.Messages.Views;
using Microsoft.Practices.Prism;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using System.IO;
using System.Windows;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;
using TelriRa.AutomationPortal.Main.Private.Views.DockingWindows;
using Microsoft.Practices.ServiceLocation;

namespace TelriRa.AutomationPortal.Main.Private.Views
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    [Export]
    [Export(typeof(IDockSiteService))]
    internal partial class MainView : UserControl, IDockSiteService
    {

        /// <summary>
        /// Reference to dockingserializer
        /// </summary>
        private readonly DockSiteLayoutSerializer m_LayoutSerializer;

        /// <summary>
        /// Reference to main DockingLayout
        /// </summary>
        private readonly String m_LayoutPath;

        /// <summary>
        /// Reference to default main DockingLayout
        /// </summary>
        private readonly String m_DefaultLayoutPath;

        /// <summary>
        /// Default Docking layout path.
        /// </summary>
        private const string DefaultLayoutFileName = "DockingLayout.xml";

        [ImportingConstructor]
        public MainView(IRegionManager regionManager, RegionAdapterMappings regionAdapterMappings)
        {
            InitializeComponent();

            m_LayoutSerializer = new DockSiteLayoutSerializer();
            string userFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), TelriRa.Brand.ApplicationBrandTexts.ProductName);
            // The user folder is created up front, so SaveLayout does not fail for a missing
            // directory. The default layout is read from the application's base directory instead.
            Directory.CreateDirectory(userFolder);
            m_LayoutPath = Path.Combine(userFolder, DefaultLayoutFileName);
            m_DefaultLayoutPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultLayoutFileName);

            // Registered before OnWindowOpened, so subscribers of WindowOpened already see the
            // filled-in title. An existing title is kept.
            m_DockSite.WindowOpened += (s, e) => e.Window.Title = string.IsNullOrEmpty(e.Window.Title) ? ToolWindowTitles.Of(e.Window.Content) ?? string.Empty : e.Window.Title;
            m_DockSite.WindowOpened += OnWindowOpened;
            m_DockSite.WindowClosed += OnWindowClosed;

            // The dock site carries two regions: the tool windows (its RegionName) and the documents, made here.
            IRegionAdapter adapter = regionAdapterMappings.GetMapping(typeof(DockSite));
            regionManager.Regions.Add(adapter.Initialize(m_DockSite, TelriRa.Common.Enumerations.FlatRegion.BrowserWindow));
        }

        /// <summary>
        /// A docking window was opened. 
        /// </summary>                
        public event EventHandler<DockingWindowEventArgs> WindowOpened;

        /// <summary>
        /// A docking window was closed.
        /// </summary>                
        public event EventHandler<DockingWindowEventArgs> WindowClosed;

        /// <summary>
        /// Opens a tool window with the specified title.
        /// </summary>        
        public void OpenToolWindow(String toolWindowTitle)
        {
            // Off the UI thread the call is queued with BeginInvoke and returns before the window
            // opens.
            if (!Application.Current.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(new Action<string>(OpenToolWindow), toolWindowTitle);
                return;
            }

            // Titles are compared case-insensitively here. An unknown title does nothing.
            var toolWindow = m_DockSite.ToolWindows.FirstOrDefault(tw => tw.Title.ToUpper() == toolWindowTitle.ToUpper());
            if (toolWindow == null)
                return;
            if (!toolWindow.IsOpen)
                toolWindow.Open();
            
            toolWindow.Activate();
        }

        /// <summary>
        /// Saves the current layout of docking windows.
        /// </summary>        
        public void SaveLayout(String layoutPath)
        {
            m_LayoutSerializer.SaveToFile(layoutPath, m_DockSite);
        }

        /// <summary>
        /// Saves the current layout of docking windows.
        /// </summary>        
        public void SaveLayout()
        {
            SaveLayout(m_LayoutPath);
        }

        /// <summary>
        /// Loads the layout of docking windows from the specified path.
        /// </summary>        
        public void LoadLayout(String layoutPath)
        {            
            m_LayoutSerializer.LoadFromFile(layoutPath, m_DockSite);
        }


        /// <summary>
        /// Loads and restores the last state of all registered docking windows.
        /// </summary>        
        public void LoadLayout()
        {            
                // Only a missing user layout falls back to the default. Any other load error
                // propagates to the caller.
                try
                {
                    LoadLayout(m_LayoutPath);
                }
                catch (FileNotFoundException)
                {
                    LoadDefaultLayout();
                }
        }

        /// <summary>
        /// Loads the default layout of docking windows.
        /// </summary>        
        public void LoadDefaultLayout()
        {
            m_LayoutSerializer.LoadFromFile(m_DefaultLayoutPath, m_DockSite);
        }

        /// <summary>
        /// Toggles the window. Unlike OpenToolWindow, the title must match exactly, case included.
        /// </summary>
        private void OnToolWindowRequestOpenOrCLose(String title)
        {
            DockingWindow toolWindow = m_DockSite.ToolWindows.FirstOrDefault(tw => tw.Title == title);
            if (toolWindow == null)
                return;

            if (toolWindow.IsOpen)
                toolWindow.Close();
            else
                toolWindow.Open();
        }

        /// <summary>
        /// Raises the WindowClosed event with the provided event args
        /// </summary>        
        void OnWindowClosed(Object sender, DockingWindowEventArgs e)
        {
            // Re-raised with this view as sender, so listeners of IDockSiteService see the service
            // rather than the dock site.
            if (WindowClosed == null)
                return;
            WindowClosed(this, e);
        }

        /// <summary>
        /// Raises the WindowOpened event with the provided event args
        /// </summary>        
        void OnWindowOpened(Object sender, DockingWindowEventArgs e)
        {
            if (WindowOpened == null)
                return;
            WindowOpened(this, e);
        }
    }
}
