/*
 * Opens addresses either inside the application or outside it through the operating system, and is
 * exported through MEF as the IBrowserService. The Prism region manager is injected. The in-app
 * path places a new browser view in the browser region, activates it, and titles the main window's
 * active document with the address. Both paths ignore a null or blank address.
 */
using TelriRa.AutomationPortal.Api.Interfaces;
using Microsoft.Practices.Prism.Regions;
using System;
using System.ComponentModel.Composition;
using System.Linq;


using AutomationPortal = TelriRa.AutomationPortal;
using AutomationPortal_Browser = TelriRa.AutomationPortal.Browser;

namespace TelriRa.AutomationPortal.Browser.Private
{
    [Export(typeof(IBrowserService))]
    internal class BrowserService : IBrowserService
    {
        private readonly IRegionManager m_RegionManager;
        /// <summary>
        /// Backs BrowserWindowOpened. In this class, only the constructor writes it, setting it to
        /// false.
        /// </summary>
        private bool m_BrowserWindowOpenerFin;

        [ImportingConstructor]
        public BrowserService(IRegionManager regionManager)
        {
            this.m_RegionManager = regionManager;
            this.BrowserWindowOpened = false;
        }

        public bool BrowserWindowOpened { get => m_BrowserWindowOpenerFin; set => m_BrowserWindowOpenerFin = value; }

        public void Open(Uri uri)
        {
            OpenInternal(uri);
        }

        public void OpenInternal(Uri uri)
        {
            // A null URI turns into a null string here, so it returns before any view is made.
            if (string.IsNullOrWhiteSpace(uri != null ? uri.AbsoluteUri : null))
            {
                return;
            }

            var window = new AutomationPortal_Browser.Views.BrowserView();

            this.m_RegionManager.AddToRegion(Common.Enumerations.FlatRegion.BrowserWindow, window);

            // The region's last view is taken to be the one just added.
            object view = this.m_RegionManager.Regions[Common.Enumerations.FlatRegion.BrowserWindow]
                .Views.Last();
            this.m_RegionManager.Regions[Common.Enumerations.FlatRegion.BrowserWindow]
                .Activate(view);

            SetBrowserTitle(string.Format(uri.AbsoluteUri));

            // The view gets its address only after it has been activated and the title has been
            // set.
            window.Uri = uri.AbsoluteUri;
        }

        public void OpenExternal(Uri uri)
        {
            if (string.IsNullOrWhiteSpace(uri != null ? uri.AbsoluteUri : null))
            {
                return;
            }

            // The address goes to the operating system, which opens it with its default handler.
            System.Diagnostics.Process.Start(uri.AbsoluteUri);
        }

        private void SetBrowserTitle(string title)
        {
            var main = this.m_RegionManager.Regions[Common.Enumerations.FlatRegion.MainWindow].Views
                           .FirstOrDefault()
                as AutomationPortal.Main.Private.Views.MainView;

            // If the main region's first view is not the main view, the title stays unchanged.
            if (main == null)
            {
                return;
            }

            main.m_DockSite.LastActiveDocument.Title = title;
        }
    }
}
