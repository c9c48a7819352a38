/*
 * Starts the portal: routes unhandled exceptions from the UI dispatcher and from any app-domain
 * thread to one shared error handler, then shows the splash screen and runs the bootstrapper.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace TelriRa.AutomationPortal
{
    /// <summary>
    /// The portal program: shows the splash screen, hands unhandled exceptions to the
    /// <see cref="AppErrorHandler"/> and runs the <see cref="AppBootstrapper"/>.
    /// </summary>
    public partial class App : Application
    {
        private const int SplashScreenTime = 2000;

        private readonly AppErrorHandler m_ErrorHandler = new AppErrorHandler();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Both handlers are attached before the splash screen and bootstrapper run, so
            // failures during startup are handled too.
            DispatcherUnhandledException += OnDispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            new Splash.SplashScreen().ShowFor(SplashScreenTime);
            new AppBootstrapper().Run();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled keeps the dispatcher from letting WPF end the
            // application.
            e.Handled = true;
            m_ErrorHandler.Handle(e.Exception);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            m_ErrorHandler.Handle((Exception)e.ExceptionObject);
        }
    }
}
