namespace IoT.TelemetrySelector.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;

    using IoT.TelemetrySelector.DTOs;
    using IoT.TelemetrySelector.Texts;

    /// <summary>
    ///     The view model of the telemetry selector control.
    /// </summary>
    public sealed class TelemetrySelectorUserControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        ///     The maximum of telemetry tags that will be exported within one dashboard.
        /// </summary>
        private static readonly int MaximumTelemetryTagsWarning = 500;

        /// <summary>
        ///     The <see cref="ICollectionView" /> that is used to filter the <see cref="TelemetryItems" />.
        /// </summary>
        private readonly ICollectionView filteredCollectionView;

        /// <summary>
        ///     All existing namespaces.
        /// </summary>
        private readonly IEnumerable<TelemetryNamespace> namespaces;

        /// <summary>
        ///     The <see cref="DTOs.TelemetryNamespace" /> that was entered by the user.
        /// </summary>
        private readonly TelemetryNamespace telemetryNamespace;

        /// <summary>
        ///     The entered search text.
        /// </summary>
        private string filterText;

        /// <summary>
        ///     The error message of the namespace name.
        /// </summary>
        private string namespaceNameErrorMessage;

        /// <summary>
        ///     The warning message about max telemetry tags.
        /// </summary>
        private string maxTelemetryTagsWarningMessage;

        /// <summary>
        ///     Gets or sets a value whether max telemetry tags warning message is visible.
        /// </summary>
        private bool maxTelemetryTagsWarningMessageVisible;

        /// <summary>
        ///     If <see langword="true" /> updating the <see cref="TelemetryItems" /> won't trigger naming
        ///     calculation with every iteration because it happening anyway in this and <see cref="HighlightedItems" />
        /// </summary>
        private bool areAllItemsSelectUpdating = false;

        /// <summary>
        ///     The list of items.
        /// </summary>
        private readonly ObservableCollection<TelemetryItemViewModel> telemetryItems;

        /// <summary>
        ///     Creates a new instance of <see cref="TelemetrySelectorUserControlViewModel" />.
        /// </summary>
        /// <param name="telemetryDtoList">A <see cref="IEnumerable{TelemetryItemViewModel}" /> that is shown in the control.</param>
        /// <param name="existingNamespaces">All already existing namespaces.</param>
        /// <param name="currentNamespace">
        ///     If passed, the given <see cref="DTOs.TelemetryNamespace" /> is updated. If not, a new one
        ///     is created.
        /// </param>
        public TelemetrySelectorUserControlViewModel(
            IEnumerable<TelemetryItemViewModel> telemetryDtoList,
            IEnumerable<TelemetryNamespace> existingNamespaces,
            TelemetryNamespace currentNamespace)
        {
            // An item list with entries needs a current namespace to attach to. A null or empty
            // list is accepted without one.
            if (currentNamespace == null && telemetryDtoList != null && telemetryDtoList.Any())
            {
                throw new ArgumentException(nameof(telemetryDtoList), nameof(telemetryDtoList));
            }

            // A null list is treated as empty. The items are copied into a new collection, so
            // later changes to the caller's list are not seen.
            this.telemetryItems = new ObservableCollection<TelemetryItemViewModel>(
                telemetryDtoList ?? new List<TelemetryItemViewModel>());

            // GetDefaultView returns the view shared by every binding to this collection. Setting
            // its Filter here therefore affects all of them.
            this.filteredCollectionView = CollectionViewSource.GetDefaultView(this.TelemetryItems);
            // ItemsFilter reads FilterText. The filter is reapplied only when Refresh is called in
            // the FilterText setter.
            this.filteredCollectionView.Filter = this.ItemsFilter;

            this.namespaces = existingNamespaces ?? new List<TelemetryNamespace>();

            // A passed namespace is used directly, not copied. The Id and name changes made below
            // and in NamespaceName are made on the caller's object.
            this.telemetryNamespace = currentNamespace ?? new TelemetryNamespace();

            this.HighlightedItems = new List<TelemetryItemViewModel>();
            // Visibility starts hidden even if more than the limit are already selected. It is
            // computed only after a selection change.
            this.IsMaxUploadTagsWarningMessageVisible = false;
            this.MaxUploadTagsWarningMessage = string.Format(
                PluginTexts.WarningMaxUploadTags,
                TelemetrySelectorUserControlViewModel.MaximumTelemetryTagsWarning);
            this.NamespaceNameErrorMessage = string.Empty;

            // A namespace that was deleted in the meantime is turned into a new one. Clearing the
            // Id makes the name editable and subject to the uniqueness check.
            if (currentNamespace != null && currentNamespace.Id != Guid.Empty)
            {
                if (this.namespaces.All(x => x.Id != currentNamespace.Id))
                {
                    this.NamespaceNameErrorMessage = PluginTexts.ErrorNamespaceDoesNotExistAnymore;
                    this.telemetryNamespace.Id = Guid.Empty;
                }
            }

            // Only items present now are subscribed. Items added to TelemetryItems later do not
            // propagate selection to highlighted items.
            this.RaiseEvents();
        }

        /// <summary>
        ///     Indicates whether one of the telemetry properties has been changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets the <see cref="IEnumerable{TelemetryItemViewModel}" /> of the items that pass the current filter.
        /// </summary>
        private IEnumerable<TelemetryItemViewModel> TelemetryViewItems => this.filteredCollectionView.OfType<TelemetryItemViewModel>();

        /// <summary>
        ///     Gets the list of items.
        /// </summary>
        public ObservableCollection<TelemetryItemViewModel> TelemetryItems => this.telemetryItems;

        /// <summary>
        ///     Gets or sets all selected (highlighted) items in the telemetry names list.
        /// </summary>
        public IList HighlightedItems { get; set; }

        /// <summary>
        ///     Gets the <see cref="DTOs.TelemetryNamespace" /> the user has entered.
        /// </summary>
        public TelemetryNamespace TelemetryNamespace => this.telemetryNamespace;

        /// <summary>
        ///     Gets or sets the namespace name.
        /// </summary>
        public string NamespaceName
        {
            get
            {
                return this.telemetryNamespace.Name;
            }

            set
            {
                if (this.telemetryNamespace.Name == value)
                {
                    return;
                }

                // Any edit detaches from an existing namespace. The Id is cleared before
                // validation so that IsNamespaceNameValid runs the name check instead of returning
                // true.
                this.telemetryNamespace.Id = Guid.Empty;
                this.telemetryNamespace.Name = value;
                // An empty name also makes the name invalid, so it shows the same "already exists"
                // message.
                this.NamespaceNameErrorMessage = this.IsNamespaceNameValid ? string.Empty : PluginTexts.ErrorNamespaceAlreadyExists;

                // These are computed properties, so their change notices are raised here by hand.
                this.RaisePropertyChanged(nameof(IsNamespaceNameChangeable));
                this.RaisePropertyChanged(nameof(IsNamespaceNameEmpty));
                this.RaisePropertyChanged(nameof(IsNamespaceNameValid));
            }
        }

        /// <summary>
        ///     Gets or sets the error message that is based on the validation of the entered namespace name.
        /// </summary>
        public string NamespaceNameErrorMessage
        {
            get
            {
                return this.namespaceNameErrorMessage;
            }

            set
            {
                if (this.namespaceNameErrorMessage == value)
                {
                    return;
                }

                this.namespaceNameErrorMessage = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets the warning message that is based on the validation of the max telemetry selection.
        /// </summary>
        public string MaxUploadTagsWarningMessage
        {
            get
            {
                return this.maxTelemetryTagsWarningMessage;
            }

            set
            {
                if (this.maxTelemetryTagsWarningMessage == value)
                {
                    return;
                }

                this.maxTelemetryTagsWarningMessage = value;

                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     Gets or sets a value whether max telemetry tags warning message is visible.
        /// </summary>
        public bool IsMaxUploadTagsWarningMessageVisible
        {
            get
            {
                return this.maxTelemetryTagsWarningMessageVisible;
            }

            set
            {
                if (this.maxTelemetryTagsWarningMessageVisible == value)
                {
                    return;
                }

                this.maxTelemetryTagsWarningMessageVisible = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        ///     Gets a value whether the user can enter a new namespace name.
        /// </summary>
        public bool IsNamespaceNameChangeable => this.telemetryNamespace.Id == Guid.Empty;

        /// <summary>
        ///     Gets a value whether the namespace name is empty.
        /// </summary>
        public bool IsNamespaceNameEmpty => string.IsNullOrEmpty(this.NamespaceName);

        /// <summary>
        ///     Gets a value whether the namespace name is valid.
        /// </summary>
        public bool IsNamespaceNameValid
        {
            get
            {
                // A namespace that already exists (non-empty Id) is always valid.
                if (!this.IsNamespaceNameChangeable)
                {
                    return true;
                }

                // Valid only if no existing namespace has the same name, ignoring case, and the
                // name is not empty. For example, with "Line1" existing, "line1" is invalid.
                return this.namespaces.All(x => !x.Name.Equals(this.telemetryNamespace.Name, StringComparison.OrdinalIgnoreCase))
                           ? this.IsNamespaceNameEmpty == false
                           : false;
            }
        }

        /// <summary>
        ///     Gets or sets the search text that is entered by the user to search for telemetry.
        /// </summary>
        public string FilterText
        {
            get
            {
                return this.filterText;
            }

            set
            {
                if (this.filterText == value)
                {
                    return;
                }

                this.filterText = value;
                // Refresh reapplies ItemsFilter. AreAllItemsSelected is raised again because it
                // counts only the items that are visible.
                this.filteredCollectionView.Refresh();

                this.RaisePropertyChanged(nameof(FilterText));
                this.RaisePropertyChanged(nameof(AreAllItemsSelected));
            }
        }

        /// <summary>
        ///     Gets or sets a value whether all items in the list should be checked.
        /// </summary>
        public bool? AreAllItemsSelected
        {
            get
            {
                // Tri-state over the visible, enabled items: none checked gives false, all checked
                // gives true, otherwise null.
                return this.AllSelected(y => y.IsSelected);
            }

            set
            {
                // Null or false unchecks and true checks. Only the visible, enabled items are
                // changed. The update flag keeps each item's change from fanning out to the
                // highlighted items.
                this.DoForAllHighlightedItems(this.TelemetryViewItems, x => x.IsSelected = value.HasValue && value.Value);
                this.SetMaxTelemetryTagsWarningMessage();
            }
        }

        /// <summary>
        ///     Gets a bool whether the given item is valid (against <see cref="TelemetryItems" /> and <see cref="FilterText" />).
        /// </summary>
        /// <param name="obj">The <see cref="object" />.</param>
        /// <returns>
        ///     <see langword="true" />, if the item is valid and can be shown, <see langword="false" />, if the
        ///     <see cref="object" /> should not be shown.
        /// </returns>
        private bool ItemsFilter(object obj)
        {
            // An empty or whitespace-only filter shows every item.
            if (string.IsNullOrWhiteSpace(this.FilterText))
            {
                return true;
            }

            if (obj is TelemetryItemViewModel x)
            {
                // Case-insensitive substring match on the name. Objects of any other type are
                // hidden.
                return x.Name.IndexOf(this.FilterText, StringComparison.OrdinalIgnoreCase) >= 0;
            }

            return false;
        }

        /// <summary>
        ///     Add an event handler to each <see cref="TelemetryItems" />.
        /// </summary>
        private void RaiseEvents()
        {
            foreach (var item in this.TelemetryItems)
            {
                item.PropertyChanged += this.TelemetryProperty_OnChanged;
            }
        }

        /// <summary>
        ///     Called if one of the telemetry tags is changed by the user. Unselect/select all other highlighted tags based on new
        ///     value.
        /// </summary>
        /// <param name="sender">The sender, where the event is whether from.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" />.</param>
        private void TelemetryProperty_OnChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes made by DoForAllHighlightedItems come back here. Without this guard, each of
            // them would be copied to the highlighted items again.
            if (this.areAllItemsSelectUpdating == true)
            {
                return;
            }

            var telemetryDtoChanged = sender as TelemetryItemViewModel;
            if (telemetryDtoChanged == null)
            {
                return;
            }

            if (e.PropertyName != nameof(TelemetryItemViewModel.IsSelected))
            {
                return;
            }

            // Checking one item applies its new state to every enabled highlighted item, so a
            // multi-selection is toggled together.
            this.DoForAllHighlightedItems(this.HighlightedItems.OfType<TelemetryItemViewModel>(), x => x.IsSelected = telemetryDtoChanged.IsSelected);
            this.SetMaxTelemetryTagsWarningMessage();
            this.RaisePropertyChanged(nameof(AreAllItemsSelected));
        }

        /// <summary>
        ///     Checks whether all items of the given <see cref="IEnumerable{T}" /> are checked (those who are checked and fit to
        ///     the given delegate).
        /// </summary>
        /// <param name="del">The <see cref="Func{TResult}" /> to filter the list.</param>
        /// <returns>Three-state check box value (check, uncheck and so-so).</returns>
        private bool? AllSelected(Func<TelemetryItemViewModel, bool> del)
        {
            var dtos = this.TelemetryViewItems;

            var trues = dtos.Where(x => x.IsEnabled).ToList();

            var count = trues.Count(del);

            // Example: with 3 visible, enabled items, 0 checked gives false, 3 gives true and 1
            // gives null. With no visible, enabled items, the result is false.
            if (count == 0)
            {
                return false;
            }

            if (count == trues.Count())
            {
                return true;
            }

            return null;
        }

        /// <summary>
        ///     Checks whether all items of the given enumerable are checked (those who are checked and fit to the
        ///     given delegate).
        /// </summary>
        /// <param name="del">The <see cref="Func{TResult}" /> to filter the list.</param>
        /// <returns>Count of items fits to the <see cref="Func{Type, Result}" />.</returns>
        private int AllSelectedCount(Func<TelemetryItemViewModel, bool> del)
        {
            var dtos = this.TelemetryViewItems;

            var trues = dtos.Where(x => x.IsEnabled).ToList();
            return trues.Count(del);
        }

        /// <summary>
        ///     Calls the given method on each enabled item of the given <see cref="IEnumerable{T}" />.
        /// </summary>
        /// <param name="items">The enumerable that should be modified.</param>
        /// <param name="del">The method that is called on each item, if it fits the filter.</param>
        private void DoForAllHighlightedItems(IEnumerable<TelemetryItemViewModel> items, Action<TelemetryItemViewModel> del)
        {
            // While the flag is set, the item change handler returns at once.
            this.areAllItemsSelectUpdating = true;
            // Disabled items are never changed.
            var trues = items.Where(x => x.IsEnabled);

            foreach (var item in trues)
            {
                del(item);
            }

            this.areAllItemsSelectUpdating = false;
        }

        /// <summary>
        ///     Shows/hide the warning message that informs about possible performance issues due too many checked telemetry tags.
        /// </summary>
        private void SetMaxTelemetryTagsWarningMessage()
        {
            // Counts only enabled items that pass the current filter. The comparison is strict, so
            // 501 checked shows the warning and 500 does not.
            this.IsMaxUploadTagsWarningMessageVisible =
                this.AllSelectedCount(x => x.IsSelected) > TelemetrySelectorUserControlViewModel.MaximumTelemetryTagsWarning;
        }

        /// <summary>
        ///     Raises the property changed event.
        /// </summary>
        /// <param name="propertyName">The property's name which has been changed.</param>
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying to a local keeps the handler from becoming null between the check and the
            // call.
            var handler = this.PropertyChanged;

            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
