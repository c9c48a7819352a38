/*
 * Describes restore points and the service that manages them. Each RestorePoint records the
 * reason, time, archive path and size of a snapshot plus an editable comment, and the service
 * exposes them as an observable collection with create, restore and delete operations.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Archive
{
    public class RestorePoint : NotifyPropertyChanged
    {
        private string m_Comment;

        public string Reason { get; set; }

        public DateTime Time { get; set; }

        public string ArchivePath { get; set; }

        public long ArchiveSize { get; set; }

        /// <summary>
        /// Comment is the only property that raises PropertyChanged, and it does so on every set,
        /// even when the value is unchanged; the other properties do not notify.
        /// </summary>
        public string Comment
        {
            get => m_Comment;
            set
            {
                m_Comment = value;
                FirePropertyChanged(() => Comment);
            }
        }
    }

    public interface IRestorePointService
    {
        ObservableCollection<RestorePoint> RestorePoints { get; }

        Task CreateRestorePointAsync(string reason);

        Task RestoreAsync(RestorePoint restorePoint);

        void Delete(RestorePoint restorePoint);

        void DeleteAllRestorePoints();
    }
}
