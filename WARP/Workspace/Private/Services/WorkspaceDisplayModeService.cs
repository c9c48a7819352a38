/*
 * Holds the workspace display mode, starting from the value stored in user settings, and lets
 * callers flip it and subscribe to changes through weakly held handlers. Each toggle raises the
 * change event and then writes the new mode back to the settings.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.UserSettings;
using Cinch;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    [Export(typeof(IWorkspaceDisplayModeService))]
    internal class WorkspaceDisplayModeService : IWorkspaceDisplayModeService
    {
        private readonly IUserSettings userSettings;

        private EventHandler<DisplayModeEventArgs> modeChanged;

        private DisplayMode mode;

        [ImportingConstructor]
        public WorkspaceDisplayModeService(IUserSettings userSettings)
        {
            this.userSettings = userSettings;

            // Enum.Parse throws if the stored text names no DisplayMode member; Normal's name is
            // used when nothing is stored.
            this.mode = (DisplayMode)Enum.Parse(typeof(DisplayMode), userSettings.GetPropertyOrDefault(WorkspaceSettingsKey.DisplayMode, DisplayMode.Normal.ToString()));
        }

        public event EventHandler<DisplayModeEventArgs> ModeChanged
        {
            add
            {
                // Each handler is wrapped weakly so that a subscriber is not kept alive by this
                // event; the callback takes the wrapper back off the list.
                this.modeChanged += EventHandlerUtils.MakeWeak(value, (eh) => this.modeChanged -= eh);
            }

            remove
            {
                // Automatically unregisters.
            }
        }

        public DisplayMode Mode
        {
            get
            {
                return this.mode;
            }

            private set
            {
                // Setting the current mode again raises no event.
                if (this.mode == value)
                {
                    return;
                }

                this.mode = value;
                this.modeChanged.Fire(this, new DisplayModeEventArgs(this.mode));
            }
        }

        public void ToggleMode()
        {
            // Value 0 maps to 1 and any other value maps to 0; listeners are notified before the
            // new mode is saved.
            this.Mode = (DisplayMode)((int)this.Mode == 0 ? 1 : 0);
            this.userSettings.SetProperty(WorkspaceSettingsKey.DisplayMode, this.Mode.ToString());
        }
    }
}
