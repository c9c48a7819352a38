/*
 * Opens the backstage at the start stage or a named stage, synchronously or asynchronously, closes
 * it, and raises OpenStage.
 */
using System;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Ribbon
{
    public interface IBackstageService
    {
        event EventHandler<BackstageEventArgs> OpenStage;

        void OpenStartStage();

        void Open(string stageName);

        Task OpenAsync(string stageName);

        void Close();
    }
}
