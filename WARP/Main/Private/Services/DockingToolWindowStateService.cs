/*
 * Tracks whether each of seven tool windows is open and tells listeners when one changes. Callers
 * report a change through UpdateState, which routes it to the matching private setter. Each setter
 * stores the new value and raises ToolWindowStateChanged only when the value actually differs; the
 * event carries the window type, so listeners read the matching Is...Open property to learn the
 * new state. Subscribers are held through Cinch weak-handler wrappers, so subscribing does not
 * keep a listener alive. A handler leaves the list only through the unregister callback passed to
 * MakeWeak.
 */
using System;
using System.ComponentModel.Composition;

using Cinch;


namespace TelriRa.AutomationPortal.Main.Private.Services
{
    [Export(typeof(IDockingToolWindowStateService)), Export(typeof(IDockingToolWindowStateConfigurationService))]
    internal class DockingToolWindowStateService : IDockingToolWindowStateService, IDockingToolWindowStateConfigurationService
    {
        /// <summary>
        /// Holds the weak wrappers created in the add accessor, not the subscribers' own delegates.
        /// </summary>
        private EventHandler<ToolWindowStateEventArgs> mToolWindowStateChanged;
        /// <summary>
        /// All flags start false, so a first report that a window is closed raises no event.
        /// </summary>
        private bool mIsProjectExplorerOpen;
        private bool mIsProductCatalogOpen;
        private bool mIsPropertyGridOpen;
        private bool mIsScanNetworkOpen;
        private bool mIsMessagesOpen;
        private bool mIsVariablesOpen;
        private bool mIsRestorePointsOpen;

        public event EventHandler<ToolWindowStateEventArgs> ToolWindowStateChanged
        {
            add
            {
                // MakeWeak wraps the subscriber's handler. The callback lets the wrapper remove
                // itself through UnregisterToolWindowStateChanged once its target has been
                // collected.
                mToolWindowStateChanged += EventHandlerUtils.MakeWeak(value,
                    new UnregisterCallback<ToolWindowStateEventArgs>(UnregisterToolWindowStateChanged));
            }
            // The accessor is empty, so unsubscribing with -= leaves the wrapper in place.
            remove
            {
            }
        }

        public bool IsProjectExplorerOpen
        {
            get => mIsProjectExplorerOpen;
            // The comparison makes repeated reports harmless. For example, UpdateState(Messages,
            // true) called twice sets the flag and fires once, and the second call does nothing.
            // The same pattern is used by every setter below.
            private set
            {
                if (mIsProjectExplorerOpen != value)
                {
                    mIsProjectExplorerOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.ProjectExplorer));
                }
            }
        }

        public bool IsProductCatalogOpen
        {
            get => mIsProductCatalogOpen;
            private set
            {
                if (mIsProductCatalogOpen != value)
                {
                    mIsProductCatalogOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.ProductCatalog));
                }
            }
        }

        public bool IsPropertyGridOpen
        {
            get => mIsPropertyGridOpen;
            private set
            {
                if (mIsPropertyGridOpen != value)
                {
                    mIsPropertyGridOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.PropertyGrid));
                }
            }
        }

        public bool IsScanNetworkOpen
        {
            get => mIsScanNetworkOpen;
            private set
            {
                if (mIsScanNetworkOpen != value)
                {
                    mIsScanNetworkOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.ScanNetwork));
                }
            }
        }

        public bool IsMessagesOpen
        {
            get => mIsMessagesOpen;
            private set
            {
                if (mIsMessagesOpen != value)
                {
                    mIsMessagesOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.Messages));
                }
            }
        }

        public bool IsVariablesOpen
        {
            get => mIsVariablesOpen;
            private set
            {
                if (mIsVariablesOpen != value)
                {
                    mIsVariablesOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.Variables));
                }
            }
        }

        public bool IsRestorePointsOpen
        {
            get => mIsRestorePointsOpen;
            private set
            {
                if (mIsRestorePointsOpen != value)
                {
                    mIsRestorePointsOpen = value;
                    mToolWindowStateChanged.Fire(this, new ToolWindowStateEventArgs(ToolWindowType.RestorePoints));
                }
            }
        }

        /// <summary>
        /// This is the only way the flags change, because every setter is private. Each case sets
        /// exactly one property, and that property decides whether to raise the event.
        /// </summary>
        public void UpdateState(ToolWindowType toolWindowType, bool isOpen)
        {
            switch (toolWindowType)
            {
                case ToolWindowType.ProjectExplorer:
                    IsProjectExplorerOpen = isOpen;
                    break;
                case ToolWindowType.ProductCatalog:
                    IsProductCatalogOpen = isOpen;
                    break;
                case ToolWindowType.PropertyGrid:
                    IsPropertyGridOpen = isOpen;
                    break;
                case ToolWindowType.ScanNetwork:
                    IsScanNetworkOpen = isOpen;
                    break;
                case ToolWindowType.Messages:
                    IsMessagesOpen = isOpen;
                    break;
                case ToolWindowType.Variables:
                    IsVariablesOpen = isOpen;
                    break;
                case ToolWindowType.RestorePoints:
                    IsRestorePointsOpen = isOpen;
                    break;
                // Any ToolWindowType value not listed above throws ArgumentException, so a new
                // window type needs a flag, a property and a case here.
                default:
                    throw new ArgumentException("Tool window type not implemented: " + toolWindowType,
                        nameof(toolWindowType));
            }
        }

        /// <summary>
        /// Called by the weak wrapper itself; it removes the wrapper instance, which is the
        /// delegate stored in the add accessor.
        /// </summary>
        private void UnregisterToolWindowStateChanged(EventHandler<ToolWindowStateEventArgs> handler)
        {
            mToolWindowStateChanged -= handler;
        }
    }
}
