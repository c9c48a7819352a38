/*
 * Turns a flat list of devices into a folder tree of view models, keyed by each device's
 * ProductCatalogPath. Devices are sorted first, then each path segment is matched
 * case-insensitively against existing folders at that level, and any missing folder is created.
 * Each device view model from the factory is added under its deepest folder. Each folder stores
 * its full '/'-joined path from the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Devices;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.ProductCatalog.Private.ViewModels.Builders
{
    internal class HierarchyBuilder
    {
        #region Member(s)

        private readonly IComparer<IDevice> mDeviceComparer = new IDeviceComparer();
        private const char mSeparator = '/';

        #endregion

        #region Public Method(s)

        internal IEnumerable<ProductCatalogItemViewModel> Build(IEnumerable<IDevice> devices, Func<IDevice, ProductCatalogDeviceViewModel> deviceViewModelFactory)
        {
            Assert.IsNotNull(devices);
            Assert.IsNotNull(deviceViewModelFactory);

            var deviceList = new List<IDevice>(devices);
            // Sorting a copy leaves the caller's sequence unchanged and fixes the order in which
            // devices, and so folders, are inserted.
            deviceList.Sort(mDeviceComparer);

            var result = new List<ProductCatalogItemViewModel>();

            foreach (var device in deviceList)
            {
                var children = result.OfType<ProductCatalogFolderViewModel>().ToArray();
                ProductCatalogFolderViewModel model = null;
                // Only '/' splits segments. A trailing '/' or '\\' is trimmed, but an inner
                // backslash stays part of a name. Example: "Drives/AC/" becomes ["Drives", "AC"].
                var path = device.ProductCatalogPath.TrimEnd(mSeparator, '\\').Split(mSeparator);

                // The loop runs at least once, even for an empty path, which yields one segment
                // "".
                for (var i = 0; ; i++)
                {
                    // Example: under "Drives", the segment "AC" gets the path "Drives/AC".
                    var childPath = model != null ? string.Concat(model.Path, mSeparator, path[i]) : path[i];
                    var node = FindNodeByName(children, path[i]);

                    if (node == null)
                    {
                        node = new ProductCatalogFolderViewModel(path[i], childPath);
                        if (model != null)
                        {
                            model.AddChild(node);
                        }
                        else
                        {
                            result.Add(node);
                        }
                    }

                    model = node;
                    children = model.Children.OfType<ProductCatalogFolderViewModel>().ToArray();

                    // The loop stops after the last segment, leaving model on the deepest folder.
                    if (i >= path.Length - 1)
                    {
                        break;
                    }
                }

                var childNode = deviceViewModelFactory(device);

                if (model != null)
                {
                    model.AddChild(childNode);
                }
                else
                {
                    result.Add(childNode);
                }
            }

            return result;
        }

        #endregion

        #region Helper(s)

        private static ProductCatalogFolderViewModel FindNodeByName(ProductCatalogFolderViewModel[] structure, string name)
        {
            Assert.IsNotNull(structure);
            Assert.IsNotNull(name);

            // A folder is created only when this lookup finds none, so folders built here never
            // give SingleOrDefault two case-insensitive matches.
            return structure.SingleOrDefault(folder => string.Compare(folder.Name, name, StringComparison.OrdinalIgnoreCase) == 0);
        }

        #endregion
    }
}
