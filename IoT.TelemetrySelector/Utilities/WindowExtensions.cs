/*
 * Lets a caller await a window's modal dialog: ShowDialog is queued on the window's own
 * dispatcher, and its nullable result is returned.
 */
using System.Threading.Tasks;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace IoT.TelemetrySelector.Utilities {
    internal static class WindowExtensions {
        

        internal static async Task<bool?> ShowModalDialogAsync(this Window window)
        {
            if (window == null)
                throw new ArgumentNullException(nameof(window));
            return await window.Dispatcher.InvokeAsync(window.ShowDialog);
        }
    }
}
