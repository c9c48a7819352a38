/*
 * Represents a folder node in the product catalog tree that holds child item view models, both
 * folders and devices, in an observable list. ShowLatestVersionOnly flows down recursively through
 * nested folders. Filtering judges a folder only by its contents.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using TelriRa.Common.Mvvm;
using TelriRa.Rosetta.Repository;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels
{
    [DebuggerDisplay("Folder={Name}")]
    internal class ProductCatalogFolderViewModel : ProductCatalogItemViewModel
    {
        private readonly ObservableCollection<ProductCatalogItemViewModel> _childrenCollection;
        private readonly string _path;
        private bool _showLatestVersionOnly;

        public ProductCatalogFolderViewModel(string name, string path)
            : base(name)
        {
            _path = path;
            _childrenCollection = new ObservableCollection<ProductCatalogItemViewModel>();
            Assert.IsNotNullOrWhiteSpace(path, ELRepository.GetString(13892));
        }

        private bool IsTopMostFolder
        {
            get { return Name.ToLower() == ELRepository.GetString(13972); }
        }

        public void AddChild(ProductCatalogItemViewModel item)
        {
            // Only device children get their Parent set to this folder, while nested folders are
            // added without a back reference.
            var deviceViewModel = item as ProductCatalogDeviceViewModel;
            if (deviceViewModel != null)
            {
                deviceViewModel.Parent = this;
            }

            _childrenCollection.Add(item);
        }

        public IEnumerable<ProductCatalogItemViewModel> Children
        {
            get { return _childrenCollection; }
        }

        public bool ShowLatestVersionOnly
        {
            get { return _showLatestVersionOnly; }
            set
            {
                _showLatestVersionOnly = value;
                // Only folder children are visited here. Each one recurses into its own
                // subfolders, so setting this on a root updates the whole folder subtree and
                // leaves device children unchanged.
                foreach (var subFolder in Children.OfType<ProductCatalogFolderViewModel>())
                {
                    subFolder.ShowLatestVersionOnly = value;
                }
            }
        }

        public bool IsExpanded
        {
            get { return (GetValue<bool>(ELRepository.GetString(13953))); }
            set
            {
                // IsClosed has no storage of its own, so its change notice is raised here, and
                // only when SetValue reports a change.
                if (SetValue(value, ELRepository.GetString(14012)))
                {
                    FirePropertyChanged(() => IsClosed);
                }
            }
        }

        public bool IsClosed
        {
            get { return !IsExpanded; }
        }

        public string Path
        {
            get { return _path; }
        }

        public override bool IsMatch(string filter, List<string> regions)
        {
            // A folder never matches on its own name. An empty folder returns false even for an
            // empty filter, because Any over no children is false.
            return Children.Any(x => x.IsMatch(filter, regions));
        }
    }
}
