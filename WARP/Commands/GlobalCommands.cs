/*
 * Provides one application-wide composite command per shell action (file, edit, help and
 * tool-window commands), which modules can register their own handlers with. GlobalCommands owns
 * these commands as static, lazily created CompositeCommandWrapper instances.
 * GlobalCommandsWrapper exposes the same static instances through the IGlobalCommands MEF export,
 * so importers get them without referencing the static class. CompositeCommandWrapper adapts
 * Prism's CompositeCommand to the ICompositeCommand interface. Every wrapper instance reads the
 * same static fields, so a command registered through one injected IGlobalCommands is seen through
 * every other instance and through GlobalCommands itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Commands;
using Microsoft.Practices.Prism.Commands;

namespace TelriRa.AutomationPortal.Commands
{
    /// <summary>
    /// Adapts Prism's CompositeCommand to ICompositeCommand. Execute, CanExecute and registration
    /// all come from the base class, which forwards them to every registered child command.
    /// </summary>
    internal class CompositeCommandWrapper : CompositeCommand, ICompositeCommand
    {
        public CompositeCommandWrapper()
        {
        }

        /// <summary>
        /// The flag is passed to Prism's monitorCommandActivity constructor parameter. When it is
        /// true, registered commands that implement IActiveAware take part in CanExecute and
        /// Execute only while they are active. GlobalCommands uses this overload only for Copy,
        /// Paste and Delete.
        /// </summary>
        public CompositeCommandWrapper(bool b) : base(b)
        {
        }

        /// <summary>
        /// Makes the protected OnCanExecuteChanged callable through the interface. Code holding
        /// only an ICompositeCommand can then make bound controls requery CanExecute when a
        /// condition changes that no registered child reports.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.OnCanExecuteChanged();
        }

        /// <summary>
        /// Explicit interface implementation that maps the interface member to the
        /// RegisteredCommands property inherited from CompositeCommand. It is visible only when the
        /// object is used as ICompositeCommand.
        /// </summary>
        System.Collections.Generic.IList<System.Windows.Input.ICommand> ICompositeCommand.RegisteredCommands
        {
           get
           {
               return this.RegisteredCommands;
           }
        }
    }

    /// <summary>
    /// NonShared makes MEF build a new wrapper for every import. The wrapper holds no state and
    /// each property returns the shared static command, so all imported instances behave
    /// identically.
    /// </summary>
    [Export(typeof(IGlobalCommands)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class GlobalCommandsWrapper : IGlobalCommands
    {
        /// <summary>
        /// Each property forwards to the matching GlobalCommands property. The first read through
        /// any path creates that command, and every later read returns the same object.
        /// </summary>
        public ICompositeCommand New
        {
            get
            {
                return GlobalCommands.New;
            }
        }

        public ICompositeCommand Open
        {
            get
            {
                return GlobalCommands.Open;
            }
        }

        public ICompositeCommand Save
        {
            get
            {
                return GlobalCommands.Save;
            }
        }

        public ICompositeCommand SaveAs
        {
            get
            {
                return GlobalCommands.SaveAs;
            }
        }

        public ICompositeCommand Close
        {
            get
            {
                return GlobalCommands.Close;
            }
        }

        public ICompositeCommand Exit
        {
            get
            {
                return GlobalCommands.Exit;
            }
        }

        public ICompositeCommand Undo
        {
            get
            {
                return GlobalCommands.Undo;
            }
        }

        public ICompositeCommand Redo
        {
            get
            {
                return GlobalCommands.Redo;
            }
        }

        public ICompositeCommand Help
        {
            get
            {
                return GlobalCommands.Help;
            }
        }

        public ICompositeCommand Copy
        {
            get
            {
                return GlobalCommands.Copy;
            }
        }

        public ICompositeCommand Paste
        {
            get
            {
                return GlobalCommands.Paste;
            }
        }

        public ICompositeCommand Delete
        {
            get
            {
                return GlobalCommands.Delete;
            }
        }


        /// <summary>
        /// The tool-state commands follow the same pattern as the file and edit commands. Their
        /// names suggest one command per tool window.
        /// </summary>
        public ICompositeCommand ProductCatalogToolState
        {
            get
            {
                return GlobalCommands.ProductCatalogToolState;
            }
        }

        public ICompositeCommand ProjectExplorerToolState
        {
            get
            {
                return GlobalCommands.ProjectExplorerToolState;
            }
        }

        public ICompositeCommand PropertyGridToolState
        {
            get
            {
                return GlobalCommands.PropertyGridToolState;
            }
        }

        public ICompositeCommand ScanNetworkToolState
        {
            get
            {
                return GlobalCommands.ScanNetworkToolState;
            }
        }

        public ICompositeCommand MessagesToolState
        {
            get
            {
                return GlobalCommands.MessagesToolState;
            }
        }

        public ICompositeCommand VariablesToolState
        {
            get
            {
                return GlobalCommands.VariablesToolState;
            }
        }

        public ICompositeCommand RestorePointsToolState
        {
            get
            {
                return GlobalCommands.RestorePointsToolState;
            }
        }

        public ICompositeCommand OpenPackageBrowser
        {
            get
            {
                return GlobalCommands.OpenPackageBrowser;
            }
        }
    }

    /// <summary>
    /// Static holder for the single instance of each global command. Handlers registered here stay
    /// registered for the life of the AppDomain unless someone unregisters them, because the
    /// commands are never replaced.
    /// </summary>
    public static class GlobalCommands
    {
        /// <summary>
        /// Lazy&lt;T&gt; with the default constructor uses ExecutionAndPublication thread safety.
        /// Even if two threads read New at the same moment, only one CompositeCommandWrapper is
        /// created and both threads receive it. A command is built only when first read.
        /// </summary>
        private static readonly Lazy<ICompositeCommand> newCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> openCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> saveCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> saveAsCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> closeCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> exitCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        /// <summary>
        /// Copy, Paste and Delete are created with activity monitoring on. For example, if two
        /// views each register a Copy handler, only the view whose IActiveAware command is active
        /// runs when Copy executes. All other commands here use the parameterless constructor.
        /// </summary>
        private static readonly Lazy<ICompositeCommand> copyCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper(true));
        private static readonly Lazy<ICompositeCommand> pasteCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper(true));
        private static readonly Lazy<ICompositeCommand> deleteCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper(true));
        private static readonly Lazy<ICompositeCommand> undoCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> redoCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> helpCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> productCatalogToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> projectExplorerToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> propertyGridToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> scanNetworkToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> messagesToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> variablesToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> restorePointsToolStateCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        private static readonly Lazy<ICompositeCommand> openPackageBrowserCommand = new Lazy<ICompositeCommand>(() => new CompositeCommandWrapper());
        /// <summary>
        /// Unlike the other commands, this one is a public field, created eagerly when the class is
        /// initialized rather than through Lazy. GlobalCommandsWrapper has no matching property, so
        /// callers reach it only through GlobalCommands directly.
        /// </summary>
        public static readonly ICompositeCommand ToggleToolWindow = new CompositeCommandWrapper();

        /// <summary>
        /// Each property returns the Lazy value. The same instance comes back on every call, so a
        /// command can be registered with it in one place and executed from another.
        /// </summary>
        public static ICompositeCommand New
        {
            get { return newCommand.Value; }
        }

        public static ICompositeCommand Open
        {
            get { return openCommand.Value; }
        }

        public static ICompositeCommand Save
        {
            get { return saveCommand.Value; }
        }

        public static ICompositeCommand SaveAs
        {
            get { return saveAsCommand.Value; }
        }

        public static ICompositeCommand Close
        {
            get { return closeCommand.Value; }
        }

        public static ICompositeCommand Exit
        {
            get { return exitCommand.Value; }
        }

        public static ICompositeCommand Copy
        {
            get { return copyCommand.Value; }
        }

        public static ICompositeCommand Paste
        {
            get { return pasteCommand.Value; }
        }

        public static ICompositeCommand Delete
        {
            get { return deleteCommand.Value; }
        }

        public static ICompositeCommand Undo
        {
            get { return undoCommand.Value; }
        }

        public static ICompositeCommand Redo
        {
            get { return redoCommand.Value; }
        }

        public static ICompositeCommand Help
        {
            get { return helpCommand.Value; }
        }

        public static ICompositeCommand ProductCatalogToolState
        {
            get { return productCatalogToolStateCommand.Value; }
        }

        public static ICompositeCommand ProjectExplorerToolState
        {
            get { return projectExplorerToolStateCommand.Value; }
        }

        public static ICompositeCommand PropertyGridToolState
        {
            get { return propertyGridToolStateCommand.Value; }
        }

        public static ICompositeCommand ScanNetworkToolState
        {
            get { return scanNetworkToolStateCommand.Value; }
        }

        public static ICompositeCommand MessagesToolState
        {
            get { return messagesToolStateCommand.Value; }
        }

        public static ICompositeCommand VariablesToolState
        {
            get { return variablesToolStateCommand.Value; }
        }

        public static ICompositeCommand RestorePointsToolState
        {
            get { return restorePointsToolStateCommand.Value; }
        }

        /// <summary>
        /// The last lazily created command. It follows the same pattern as the others and is also
        /// exposed through GlobalCommandsWrapper.
        /// </summary>
        public static ICompositeCommand OpenPackageBrowser
        {
            get { return openPackageBrowserCommand.Value; }
        }
    }
}
