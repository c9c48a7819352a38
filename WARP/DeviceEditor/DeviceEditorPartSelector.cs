using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.PropertyGrid;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using TelriRa.AutomationPortal.Api.DeviceEditor;
using TelriRa.AutomationPortal.Api.ResourceDictionary;
using Microsoft.Practices.ServiceLocation;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace TelriRa.AutomationPortal.DeviceEditor
{
    /// <summary>
    /// Defines a <see cref="DataTemplateSelector"/> that allows a per-object 
    /// that determines an appropriate <see cref="DataTemplate"/> to use that is 
    /// defined in the global resource dictionary.
    /// </summary>
    class DeviceEditorPartSelector : DataTemplateSelector
    {
        private DataTemplate defaultTemplate;

        public DataTemplate DefaultTemplate
        {
            get { return defaultTemplate; }
            set { defaultTemplate = value; }
        }

        /// <summary>
        /// Returns the data template to use depending on the type of the item being selected.
        /// </summary>
        /// <param name="item">The data item to base the data template retrieval on.</param>
        /// <param name="container">The visual that ultimately displays the data returned from this method.</param>
        /// <returns>The data template to use for the specified item and container.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not part editor view models get no template at all, not even
            // DefaultTemplate.
            var deviceEditorPartViewModel = item as IDeviceEditorPartViewModel;

            if (deviceEditorPartViewModel == null)
            {
                return null;
            }

            var resourceDictionaryInjectorService = ServiceLocator.Current.GetInstance<IResourceDictionaryInjectorService>();
            // The lookup key is the runtime type's simple name without namespace, so same-named
            // view models in different namespaces share one template.
            var type = deviceEditorPartViewModel.GetType().Name;

            var dataTemplate = resourceDictionaryInjectorService.GetDataTemplate(type);

            // DefaultTemplate is used only when no template is registered for the name, and may
            // itself be null.
            if (dataTemplate == null)
            {
                dataTemplate = defaultTemplate;
            }

            return dataTemplate;
        }
    }

    /// <summary>
    /// Orders by the integer between "_[" and "]_" in the display name when both names have one,
    /// e.g. "Z_[2]_" before "A_[10]_"; otherwise by case-insensitive ordinal name.
    /// </summary>
    public class PropertyDescriptorDataAccessorIndexComparer : IComparer, IComparer<PropertyDescriptorDataAccessor>
    {
        public int Compare(object x, object y)
        {
            // Throws InvalidCastException for items that are not PropertyDescriptorDataAccessor.
            return this.Compare((PropertyDescriptorDataAccessor)x, (PropertyDescriptorDataAccessor)y);
        }

        public int Compare(PropertyDescriptorDataAccessor x, PropertyDescriptorDataAccessor y)
        {
            int xIndex, yIndex;
            if (TryGetStartIndex(x.DisplayName, out xIndex) && TryGetStartIndex(y.DisplayName, out yIndex))
            {
                return xIndex.CompareTo(yIndex);
            }

            return string.Compare(x.DisplayName, y.DisplayName, System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryGetStartIndex(string text, out int index)
        {
            // The lookarounds leave just the optionally signed digits in the match, and only the
            // first occurrence counts.
            Match match = Regex.Match(text, @"(?<=_\[)[+-]?\d+(?=\]_)");

            index = 0;

            // A number that overflows int fails the parse, so that pair is compared by name
            // instead.
            return (match.Success) && (int.TryParse(match.Groups[0].Value, out index));
        }
    }
}
