/*
 * Keeps a configuration service informed of whether one tool window of a dock site is open, and
 * supplies a show/hide command for that window. When it is attached and has a composite command,
 * it registers its own command into it, re-evaluates whether that command can run whenever WPF
 * suggests a requery, and listens for windows opening and closing on the dock site. The tool
 * window is found each time by matching its title. Every open or close, whether it comes from the
 * command or from the dock site, reports the window type's new state to the service.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Docking;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Main.Private.Services;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using WindowsOS = System.Windows;

namespace TelriRa.AutomationPortal.Main.Private.Behaviors
{
    internal class ToolWindowStateBehavior : WindowsOS.Interactivity.Behavior<DockSite>
    {
        /// <summary>
        /// These are filled by composition or by the internal constructor, and OnAttached asserts
        /// that both are set.
        /// </summary>
        [Import] private IDockingToolWindowStateConfigurationService _serivce;
        [Import] private IProjectPropertiesService _projectPropertiesService;

        public static readonly DependencyProperty CompositeCommandProperty =
            DependencyProperty.Register(
                nameof(CompositeCommand),
                typeof(ICompositeCommand),
                typeof(ToolWindowStateBehavior));

        public static readonly DependencyProperty ToolWindowTypeProperty =
            DependencyProperty.Register(
                nameof(ToolWindowType),
                typeof(ToolWindowType),
                typeof(ToolWindowStateBehavior));

        public static readonly DependencyProperty ToolWindowTitleProperty =
            DependencyProperty.Register(
                nameof(ToolWindowTitle),
                typeof(string),
                typeof(ToolWindowStateBehavior));

        public ToolWindowStateBehavior()
        {
            // The command can run only while a project is open. The requery handler is kept in a
            // field so the same delegate instance can be removed in OnDetaching.
            _showHideCommand = new DelegateCommand(ShowHideCommand, CanShowHideCommand);
            _requerySuggestedHandler = (sender, e) => _showHideCommand.RaiseCanExecuteChanged();
        }

        //For unit testing purposes
        internal ToolWindowStateBehavior(
            IDockingToolWindowStateConfigurationService service,
            IProjectPropertiesService projectPropertiesService)
            : this()
        {
            Assert.IsNotNull(service, nameof(ShowHideCommand));
            Assert.IsNotNull(projectPropertiesService, nameof(ShowHideCommand));
            
            _serivce = service;
            _projectPropertiesService = projectPropertiesService;
        }

        public ICompositeCommand CompositeCommand
        {
            get { return (ICompositeCommand)GetValue(CompositeCommandProperty); }
            set { SetValue(CompositeCommandProperty, value); }
        }

        public ToolWindowType ToolWindowType
        {
            get { return (ToolWindowType) GetValue(ToolWindowTypeProperty); }
            set { SetValue(ToolWindowTypeProperty, value); }
        }
        
        public string ToolWindowTitle
        {
            get { return (string)GetValue(ToolWindowTitleProperty); }
            set { SetValue(ToolWindowTitleProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            Assert.IsNotNull(_serivce, nameof(OnAttached));
            Assert.IsNotNull(_projectPropertiesService, nameof(OnAttached));
                        
            // Without a composite command nothing is registered or subscribed, so the behavior
            // stays inert and no initial state is reported.
            if (CompositeCommand == null)
            {
                return;
            }

            CompositeCommand.RegisterCommand(_showHideCommand);
            CommandManager.RequerySuggested += _requerySuggestedHandler;

            AssociatedObject.WindowOpened += OnToolWindowOpened;
            AssociatedObject.WindowClosed += OnToolWindowClosed;

            // Reports the window type as open at attach time, before any open or close event from
            // the dock site has been seen.
            _serivce.UpdateState(ToolWindowType, true);
        }

        protected override void OnDetaching()
        {
            if (CompositeCommand != null)
            {
                CompositeCommand.UnregisterCommand(_showHideCommand);
            }

            // Removing a handler that was never added, as happens when CompositeCommand was null
            // at attach, has no effect, so this runs unconditionally.
            CommandManager.RequerySuggested -= _requerySuggestedHandler;

            AssociatedObject.WindowOpened -= OnToolWindowOpened;
            AssociatedObject.WindowClosed -= OnToolWindowClosed;

            base.OnDetaching();
        }

        private readonly DelegateCommand _showHideCommand;
        private readonly EventHandler _requerySuggestedHandler;

        /// <summary>
        /// Toggles on the window's current IsOpen value. A closed window is activated and recorded
        /// as open, and an open window is closed and recorded as closed.
        /// </summary>
        private void ShowHideCommand()
        {
            var toolWindow = ToolWindow;

            if (!toolWindow.IsOpen)
            {
                toolWindow.Activate();
                _serivce.UpdateState(ToolWindowType, true);
            }
            else
            {
                toolWindow.Close();
                _serivce.UpdateState(ToolWindowType, false);
            }
        }

        private bool CanShowHideCommand()
        {
            return _projectPropertiesService.IsProjectOpen;
        }

        private void OnToolWindowOpened(object sender, DockingWindowEventArgs e)
        {
            // The dock site raises these events for all its windows, so only the window whose
            // title matches updates the state.
            if (e.Window == ToolWindow)
            {
                _serivce.UpdateState(ToolWindowType, true);
            }
        }

        private void OnToolWindowClosed(object sender, DockingWindowEventArgs e)
        {
            if (e.Window == ToolWindow)
            {
                _serivce.UpdateState(ToolWindowType, false);
            }
        }

        /// <summary>
        /// Looked up on each access rather than cached. SingleOrDefault returns null when no tool
        /// window has the title and throws when more than one has it, so the title must be unique
        /// within the dock site.
        /// </summary>
        private ToolWindow ToolWindow =>
            AssociatedObject.ToolWindows.SingleOrDefault(tw => tw.Title == ToolWindowTitle);
    }
}
