/*
 * Lets a WPF window be shown modally from async code by queuing ShowDialog on the window's own
 * dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace TelriRa.ValriTec.WarpPlugin.Extensions
{
    internal static class WindowExtensions
    {
        public static async Task<bool?> ShowDialogAsync(this Window window)
        {
            var dispatcher = window?.Dispatcher
                ?? throw new ArgumentNullException("Cannot get dispatcher from window.");

            // The awaited result arrives once the dialog closes and ShowDialog returns.
            return await window.Dispatcher.InvokeAsync(window.ShowDialog);
        }
    }
}
