/*
 * Drives a property grid from the global selection. On each selection change it picks a display
 * model from the imported IPropertyGridModel providers by the selected object's runtime type, or
 * uses the object itself when no provider fits. While an object is selected, its IsLocked value is
 * mirrored into IsReadOnly, and the chosen model's RefreshNeeded events are re-raised as
 * PropertyGridRefreshNeeded. Handlers from the previous selection are detached before new ones are
 * attached, so only the current object and model report back. A command builds an editor object
 * from a type name held in a property value and shows it in a dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Windows.Input;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.PropertyGrid;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.Common.Mvvm;
using Cinch;
using Microsoft.Practices.Prism.Commands;
using MEFedMVVM.ViewModelLocator;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;

namespace TelriRa.AutomationPortal.PropertyGrid.Private.ViewModels
{
    [ExportViewModel("PropertyGridViewModel")]
    internal class PropertyGridViewModel : ActiveAwareViewModelBase
    {
        private readonly IGlobalSelectionService m_GlobalSelectionService;
        private readonly IWorkSpaceSelectionService m_WorkSpaceSelectionService;
        private readonly IUIVisualizerService m_UIVisualizerService;
        private readonly TypeBasedProviders<IPropertyGridModel> m_TypeBasedProviders;

        public event EventHandler<EventArgs> PropertyGridRefreshNeeded;

        [ImportingConstructor]
        public PropertyGridViewModel(
            IGlobalSelectionService globalSelectionService,
            IWorkSpaceSelectionService workSpaceSelectionService,
            IUIVisualizerService uiVisualizerService,
            [ImportMany] IEnumerable<IPropertyGridModel> propertyGridModels)
        {
            m_GlobalSelectionService = globalSelectionService;
            m_UIVisualizerService = uiVisualizerService;
            m_GlobalSelectionService.SelectionChanged += OnGlobalSelectionServiceSelectionChanged;
            m_WorkSpaceSelectionService = workSpaceSelectionService;
            // Indexes the providers by the type each reports from GetSupportedType; the
            // selection's runtime type is looked up against these keys.
            m_TypeBasedProviders =
                new TypeBasedProviders<IPropertyGridModel>(
                    propertyGridModels, propertyGridModel => propertyGridModel.GetSupportedType());
            ShowTextDialogCommand = new DelegateCommand<IPropertyDataAccessor>(OnShowDialogCommandExecute);
        }

        private IPortalObject m_PrimarySelection;

        private void OnGlobalSelectionServiceSelectionChanged(object sender, EventArgs eventArgs)
        {
            // Detaches from the previous model first; when the fallback path stored a plain portal
            // object, the pattern fails and nothing is detached.
            if (SelectedPropertyGridModel is IPropertyGridModel oldPropertyGridModel)
            {
                oldPropertyGridModel.RefreshNeeded -= OnPropertyGridRefreshNeeded;
            }

            if (m_PrimarySelection != null)
            {
                m_PrimarySelection.PropertyChanged -= SelectedPortalObject_PropertyChanged;
            }

            m_PrimarySelection = m_GlobalSelectionService.PrimarySelection;

            if (m_PrimarySelection != null)
            {
                // A new data factory is created on every non-null selection, before the model
                // lookup, so it is replaced even when no provider is found.
                DataFactory = new PropertyDataFactory();
                try
                {
                    // An ArgumentException anywhere in this block is treated as no provider for
                    // the type, and the grid then shows the selected object itself.
                    var propertyGridModel = m_TypeBasedProviders.Provide(m_PrimarySelection.GetType(), true);
                    SelectedPropertyGridModel = propertyGridModel;

                    // SetModel runs before RefreshNeeded is subscribed, so refreshes raised while
                    // the model loads are not forwarded.
                    propertyGridModel.SetModel(m_PrimarySelection);
                    propertyGridModel.RefreshNeeded += OnPropertyGridRefreshNeeded;

                    IsReadOnly = m_PrimarySelection.IsLocked;
                    m_PrimarySelection.PropertyChanged += SelectedPortalObject_PropertyChanged;
                }
                catch (ArgumentException)
                {
                    // Guaranteed not null
                    SelectedPropertyGridModel = m_PrimarySelection;

                    // No provider type to display, do nothing.
                }
            }
            else
            {
                // With no primary selection the grid is cleared and no handlers are attached.
                SelectedPropertyGridModel = null;
            }
        }

        private void SelectedPortalObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            System.Console.WriteLine("SelectedPortalObject_PropertyChanged");

            // Only IsLocked changes matter here; the read-only flag follows the lock state of the
            // currently selected object.
            if (string.Equals(e.PropertyName, "IsLocked"))
            {
                IsReadOnly = m_PrimarySelection.IsLocked;
            }
        }

        #region PropertyGridRefreshNeeded

        private void OnPropertyGridRefreshNeeded(object sender, EventArgs eventArgs)
        {
            // Re-raises the current model's refresh request with this view model as sender and
            // empty arguments.
            PropertyGridRefreshNeeded.Fire(this, EventArgs.Empty);
        }

        #endregion

        #region ShowTextDialogCommand

        public static ICommand ShowTextDialogCommand { get; private set; }

        /// <summary>
        /// Expects the accessor's string value to be a type name that Type.GetType can resolve,
        /// with a constructor taking the primary selection and the workspace selection service. The
        /// created object becomes the data for the ExpressionEditorView dialog. A null accessor or
        /// an empty value returns without showing a dialog.
        /// </summary>
        private void OnShowDialogCommandExecute(IPropertyDataAccessor propertyDataAccessor)
        {
            if (propertyDataAccessor == null)
            {
                return;
            }

            var typeString = propertyDataAccessor.ValueAsString;
            if (string.IsNullOrEmpty(typeString))
            {
                return;
            }

            var objectInstance = Activator.CreateInstance(
                Type.GetType(typeString),
                new object[]
                {
                    m_GlobalSelectionService.PrimarySelection,
                    m_WorkSpaceSelectionService,
                });

            m_UIVisualizerService.ShowDialog("ExpressionEditorView", objectInstance);
        }


        #endregion

        /// <summary>
        /// Holds either an IPropertyGridModel or, when none matched, the raw portal object; it is
        /// null when nothing is selected.
        /// </summary>
        public object SelectedPropertyGridModel
        {
            get { return GetValue<object>(MethodBase.GetCurrentMethod().GetPropertyName()); }
            set { SetValue(value, MethodBase.GetCurrentMethod().GetPropertyName()); }
        }

        public object DataFactory
        {
            get { return GetValue<DataFactory>(MethodBase.GetCurrentMethod().GetPropertyName()); }
            set { SetValue(value, MethodBase.GetCurrentMethod().GetPropertyName()); }
        }

        public bool IsReadOnly
        {
            get => GetValue<bool>(MethodBase.GetCurrentMethod().GetPropertyName());
            set => SetValue(value, MethodBase.GetCurrentMethod().GetPropertyName());
        }
    }
}
