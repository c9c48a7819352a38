/*
 * Wraps a WPF DispatcherTimer behind IDispatcherTimerWrapper, exported for MEF, and raises its
 * ticks again through its own Tick event. StartOrContinue starts the timer if it is not running
 * and records the current local time, and TimeElapsedSinceLastStartOrContinue measures from that
 * time. Stop halts the ticks but leaves the recorded time as it is.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Threading;

namespace TelriRa.Common.Timers
{
    [Export(typeof(IDispatcherTimerWrapper))]
    public class DispatcherTimerWrapper : IDispatcherTimerWrapper
    {
        private readonly DispatcherTimer dispatcherTimer;

        /// <summary>
        /// DateTime.MinValue means StartOrContinue has never been called.
        /// </summary>
        private DateTime previousTimerUsage;

        public event EventHandler Tick;

        public DispatcherTimerWrapper()
        {
            this.dispatcherTimer = new DispatcherTimer();
            this.dispatcherTimer.Tick += this.DispatcherTimer_Tick;

            // One time constructor initializations
            this.previousTimerUsage = DateTime.MinValue;
        }

        public TimeSpan Interval
        {
            set { this.dispatcherTimer.Interval = value; }

        }
        
        public TimeSpan TimeElapsedSinceLastStartOrContinue
        {
            get
            {
                if (this.previousTimerUsage != DateTime.MinValue)
                {
                    return DateTime.Now - this.previousTimerUsage;
                }
                else
                {
                    // Before the first StartOrContinue, this returns the largest possible span, so
                    // any elapsed-time threshold counts as exceeded.
                    return TimeSpan.MaxValue;
                }
            }
        }

        /// <summary>
        /// Method to start of continue the dispatch timer.
        /// </summary>
        public void StartOrContinue()
        {
            if (!this.dispatcherTimer.IsEnabled)
            {
                this.dispatcherTimer.IsEnabled = true;
                this.dispatcherTimer.Start();
            }
            // This is updated on every call, even when the timer was already running: the tick
            // schedule is not restarted, only the elapsed time is reset.
            this.previousTimerUsage = DateTime.Now;
        }

        /// <summary>
        /// Method to stop the dispatch timer.
        /// </summary>
        public void Stop()
        {
            this.dispatcherTimer.Stop();
        }

        /// <summary>
        /// Handle the tick event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="tickTimingEventArgs">The timing event args.</param>
        private void DispatcherTimer_Tick(object sender, EventArgs tickTimingEventArgs)
        {
            // The handler is copied first so a subscriber removed after the null check cannot
            // cause a null call; the DispatcherTimer is passed on as the sender.
            var handler = this.Tick;
            if (handler == null)
            {
                return;
            }
            handler(sender, tickTimingEventArgs);
        }
    }
}
