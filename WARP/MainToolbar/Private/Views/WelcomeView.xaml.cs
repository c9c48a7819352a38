using Awesomium.Core;
using Awesomium.Windows.Controls;
using TelriRa.Brand;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace TelriRa.AutomationPortal.MainToolbar.Private.Views
{
    partial class WelcomeView
    {
        public WelcomeView()
        {
            InitializeComponent();
            this.Dispatcher.BeginInvoke(new Action(InitializeWebControl), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        void InitializeWebControl()
        {
            // Awesomium.Core.WebConfig sets the default data path where cache and cookies are stored.

            // We can select cache data storage location. Default uses WPF Desktop path
            // But this needs write access, and is not possible to setup in portal config file as there is no way to use environment variables.
            string cachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            ApplicationBrandTexts.Company,
                                            ApplicationBrandTexts.ProductName,
                                            @"Binaries\1.15");

            // WebCore is initialized once per process; later views reuse it and skip the
            // configuration below.
            if (!Awesomium.Core.WebCore.IsInitialized)
            {
                var config = new Awesomium.Core.WebConfig();

                // Awesomium.Core.WebConfig LogLevel solves run time error "Bad Word Index!, Unable to load dictionary: en-GB.bdic" in some cases.
                // We choose to keep logging off.
                config.LogLevel = LogLevel.None;

                Awesomium.Core.WebCore.Initialize(config);

                // The copyright statement for CEF (Chromium Embedded framework) says that the binaries and application must be shut
                // down when the program terminates since the CEF.dll cannot be unloaded. Otherwise a message box with the following message
                // might appear each time this application exits. "The program can't start because CREDITS.html is missing from your computer".

                Application.Current.Exit += OnApplicationExit;
            }

            // Each welcome control gets its own session that stores cache and cookies under
            // cachePath.
            WebControl wc = new WebControl
            {
                WebSession = WebCore.CreateWebSession(cachePath, WebPreferences.Default)
            };
            Binding sourceBind = new Binding();
            sourceBind.Path = new PropertyPath("NewsUrl");
            sourceBind.Source = this.DataContext;
            BindingOperations.SetBinding(wc, WebControl.SourceProperty, sourceBind);

            m_NewsGrid.Children.Add(wc);
        }

        static void OnApplicationExit(object sender, System.Windows.ExitEventArgs e)
        {
            WebCore.Shutdown();
        }
    }
}
