using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelriRa.AutomationPortal.Api.BusyLockService
{
    /// <summary>
    /// Areas are plain strings, so the service compares them by name. All stands for every area at
    /// once.
    /// </summary>
    public static class BusyLockArea
    {
        public const string All = "BusyAreaAll";

        public const string FileSystem = "BusyAreaFileSystem";

        public const string Building = "BusyAreaBuilding";

        public const string InstallingPackage = "BusyAreaInstallingPackage";

        public const string UninstallingPackage = "BusyAreaUninstallingPackage";
    }

    public interface IBusyLockService : INotifyPropertyChanged
    {
        /// <summary>
        /// Get Busy Token for all areas
        /// </summary>
        BusyLockToken Get(Type type);

        BusyLockToken Get(Type type, string area);

        /// <summary>
        /// Every area is requested under one Type, and the same pair must be passed to Release.
        /// </summary>
        BusyLockToken Get(Type type, IEnumerable<string> areas);

        /// <summary>
        /// Returns true if the application is busy with a build or a save as action that includes a build
        /// </summary>
        bool IsBusy();
        
        /// <summary>
        /// Returns true if the application is busy for the provided area
        /// </summary>
        bool IsBusy(string area);

        /// <summary>
        /// Returns true if the application is busy for one or more of the provided areas
        /// </summary>
        bool IsBusy(IEnumerable<string> areas);

        /// <summary>
        /// ReleaseAll drops every lock regardless of owner. Release(Type) drops all areas held for
        /// that type.
        /// </summary>
        void ReleaseAll();
        
        void Release(Type type);

        void Release(Type type, IEnumerable<string> areas);
    }

    /// <summary>
    /// The area name travels as PropertyName, so PropertyChanged listeners receive the area string
    /// as the property that changed.
    /// </summary>
    public class BusyLockPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public string Area => PropertyName;
        /// <summary>
        /// NewValue is the busy state of that area after the change.
        /// </summary>
        public bool NewValue { get; set; }

        public BusyLockPropertyChangedEventArgs(string area, bool newValue) : base(area)
        {
            NewValue = newValue;
        }
    }
}
