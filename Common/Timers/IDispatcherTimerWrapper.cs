using System;

namespace TelriRa.Common.Timers
{
    /// <summary>
    /// Wraps <see cref="System.Windows.Threading.DispatcherTimer"/> for testability and
    /// makes it easier to palce in MEF.
    /// </summary>
    public interface IDispatcherTimerWrapper
    {
        /// <summary>
        /// Represents the method that will handle the
        /// <see cref="System.Windows.Threading.DispatcherTimer.Tick"/> event of a <see cref="System.Windows.Threading.DispatcherTimer"/> object.
        /// </summary>
        event EventHandler Tick;

        /// <summary>
        /// Sets the interval between ticks.
        /// </summary>
        TimeSpan Interval { set; }

        /// <summary>
        /// Gets the interval since the last start or continue.
        /// </summary>
        /// <value>The elapsed time.</value>
        TimeSpan TimeElapsedSinceLastStartOrContinue { get; }

        /// <summary>
        /// Resets the ticking mechanism, starts the timer and receives <see
        /// cref="System.Windows.Threading.DispatcherTimer.Tick"/> events.
        /// </summary>
        void StartOrContinue();

        /// <summary>
        /// Stops the timer from ticking.
        /// </summary>
        void Stop();
    }
}
