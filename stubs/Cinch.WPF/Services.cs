// Stand-in for Cinch v2 (Cinch.WPF): the dialog service contracts, their WPF implementations (exported to MEF)
// and the bootstrapper that registers popup views with the UI visualizer.
namespace Cinch
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Interop;

    public enum CustomDialogIcons
    {
        Information = MessageBoxImage.Information,
        Question = MessageBoxImage.Question,
        Exclamation = MessageBoxImage.Exclamation,
        Warning = MessageBoxImage.Warning,
    }

    public enum CustomDialogResults
    {
        None = MessageBoxResult.None,
        OK = MessageBoxResult.OK,
        Cancel = MessageBoxResult.Cancel,
        Yes = MessageBoxResult.Yes,
        No = MessageBoxResult.No,
    }

    public interface IMessageBoxService
    {
        void ShowError(string message);

        void ShowError(string message, string caption);

        void ShowWarning(string message);

        void ShowWarning(string message, string caption);

        void ShowInformation(string message);

        void ShowInformation(string message, string caption);

        CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon);

        CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon);

        CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon);

        CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon);
    }

    public interface IUIVisualizerService
    {
        /// <summary>
        /// Shows, modally, the popup view registered for the view model's class name (or else for <paramref name="key"/>),
        /// with the view model as DataContext and <paramref name="key"/> as title unless the view binds its title.
        /// </summary>
        bool? ShowDialog(string key, object state);
    }

    public interface IOpenFileService
    {
        string FileName { get; set; }

        string Filter { get; set; }

        string InitialDirectory { get; set; }

        bool? ShowDialog(Window owner);
    }

    public interface IFolderBrowserService
    {
        string Description { get; set; }

        string SelectedPath { get; set; }

        bool ShowNewFolderButton { get; set; }

        bool? ShowDialog(Window owner);
    }

    /// <summary>Marks a popup window: the UI visualizer shows <c>viewType</c> for view models whose class is named <c>popupName</c>.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PopupNameToViewLookupKeyMetadataAttribute : Attribute
    {
        public PopupNameToViewLookupKeyMetadataAttribute(string popupName, Type viewType)
        {
            this.PopupName = popupName;
            this.ViewType = viewType;
        }

        internal string PopupName { get; }

        internal Type ViewType { get; }
    }

    public static class CinchBootStrapper
    {
        /// <summary>Registers every <see cref="PopupNameToViewLookupKeyMetadataAttribute"/> found in the assemblies with the UI visualizer.</summary>
        public static void Initialise(IEnumerable<Assembly> assemblies)
        {
            foreach (Type type in assemblies.Distinct().SelectMany(LoadableTypes))
            {
                foreach (var popup in type.GetCustomAttributes<PopupNameToViewLookupKeyMetadataAttribute>(false))
                {
                    UIVisualizerService.Views[popup.PopupName] = popup.ViewType;
                }
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }

    internal static class DialogOwner
    {
        /// <summary>The window a dialog should belong to: the active one, else the main window (only on the UI thread).</summary>
        public static Window Find()
        {
            Application app = Application.Current;
            if (app == null || !app.Dispatcher.CheckAccess())
            {
                return null;
            }

            Window owner = app.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? app.MainWindow;
            return owner != null && owner.IsVisible ? owner : null;
        }
    }

    [Export(typeof(IMessageBoxService))]
    internal sealed class MessageBoxService : IMessageBoxService
    {
        public void ShowError(string message) => Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);

        public void ShowError(string message, string caption) => Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Error);

        public void ShowWarning(string message) => Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

        public void ShowWarning(string message, string caption) => Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);

        public void ShowInformation(string message) => Show(message, "Information", MessageBoxButton.OK, MessageBoxImage.Information);

        public void ShowInformation(string message, string caption) => Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);

        public CustomDialogResults ShowYesNo(string message, CustomDialogIcons icon) => Show(message, "Confirm", MessageBoxButton.YesNo, (MessageBoxImage)icon);

        public CustomDialogResults ShowYesNo(string message, string caption, CustomDialogIcons icon) => Show(message, caption, MessageBoxButton.YesNo, (MessageBoxImage)icon);

        public CustomDialogResults ShowYesNoCancel(string message, string caption, CustomDialogIcons icon) => Show(message, caption, MessageBoxButton.YesNoCancel, (MessageBoxImage)icon);

        public CustomDialogResults ShowOkCancel(string message, string caption, CustomDialogIcons icon) => Show(message, caption, MessageBoxButton.OKCancel, (MessageBoxImage)icon);

        private static CustomDialogResults Show(string message, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            Window owner = DialogOwner.Find();
            return (CustomDialogResults)(owner == null
                ? MessageBox.Show(message, caption, buttons, image)
                : MessageBox.Show(owner, message, caption, buttons, image));
        }
    }

    [Export(typeof(IUIVisualizerService))]
    internal sealed class UIVisualizerService : IUIVisualizerService
    {
        /// <summary>Popup name (view model class name) to window type, filled by <see cref="CinchBootStrapper.Initialise"/>.</summary>
        internal static readonly Dictionary<string, Type> Views = new Dictionary<string, Type>();

        public bool? ShowDialog(string key, object state)
        {
            bool byViewModel = Views.TryGetValue(state.GetType().Name, out Type viewType);
            if (!byViewModel && !Views.TryGetValue(key, out viewType))
            {
                throw new InvalidOperationException($"No popup view is registered for '{state.GetType().Name}' or '{key}'.");
            }

            var window = (Window)Activator.CreateInstance(viewType, true);
            window.DataContext = state;
            if (byViewModel && !BindingOperations.IsDataBound(window, Window.TitleProperty))
            {
                window.Title = key;
            }

            Window owner = DialogOwner.Find();
            if (owner != null && owner != window)
            {
                window.Owner = owner;
            }

            Action<bool?> close = result =>
            {
                if (result.HasValue)
                {
                    window.DialogResult = result;
                }
                else
                {
                    window.Close();
                }
            };
            var viewModel = state as ViewModelBase;
            if (viewModel != null)
            {
                viewModel.CloseRequest += close;
            }

            try
            {
                return window.ShowDialog();
            }
            finally
            {
                if (viewModel != null)
                {
                    viewModel.CloseRequest -= close;
                }
            }
        }
    }

    [Export(typeof(IOpenFileService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class OpenFileService : IOpenFileService
    {
        public string FileName { get; set; }

        public string Filter { get; set; }

        public string InitialDirectory { get; set; }

        public bool? ShowDialog(Window owner)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                FileName = this.FileName ?? string.Empty,
                Filter = this.Filter ?? string.Empty,
                InitialDirectory = this.InitialDirectory ?? string.Empty,
            };
            bool? result = owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner);
            if (result == true)
            {
                this.FileName = dialog.FileName;
            }

            return result;
        }
    }

    [Export(typeof(IFolderBrowserService))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FolderBrowserService : IFolderBrowserService
    {
        public string Description { get; set; }

        public string SelectedPath { get; set; }

        public bool ShowNewFolderButton { get; set; } = true;

        public bool? ShowDialog(Window owner)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = this.Description ?? string.Empty;
                dialog.SelectedPath = this.SelectedPath ?? string.Empty;
                dialog.ShowNewFolderButton = this.ShowNewFolderButton;

                System.Windows.Forms.NativeWindow ownerWindow = null;
                if (owner != null)
                {
                    ownerWindow = new System.Windows.Forms.NativeWindow();
                    ownerWindow.AssignHandle(new WindowInteropHelper(owner).Handle);
                }

                try
                {
                    if (dialog.ShowDialog(ownerWindow) != System.Windows.Forms.DialogResult.OK)
                    {
                        return false;
                    }
                }
                finally
                {
                    ownerWindow?.ReleaseHandle();
                }

                this.SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
