/*
 * Shows a splash window and closes it after a given delay: ShowFor displays the window and starts
 * a timer, and the timer's first Elapsed event disposes the timer and closes the window.
 */
using System;
using System.Timers;
using System.Windows;

namespace TelriRa.AutomationPortal.Splash
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        private Timer _timer;

        public SplashScreen()
        {
            InitializeComponent();
        }

        public void ShowFor(int milliseconds)
        {
            this.Show();

            _timer = new Timer(milliseconds);
            _timer.Elapsed += OnTimerDone;
            _timer.Start();
        }

        private void OnTimerDone(object sender, ElapsedEventArgs e)
        {
            _timer.Dispose();
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so Close is queued onto
            // the application dispatcher rather than called here directly.
            Application.Current.Dispatcher.BeginInvoke(new Action(this.Close));
        }
    }
}
