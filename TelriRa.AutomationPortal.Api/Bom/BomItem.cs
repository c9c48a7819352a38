using System;
using System.Collections.Generic;
using System.ComponentModel;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Bom
{
    /// <summary>
    ///     Represents an entry in the Bill Of Material.
    /// </summary>
    [Serializable]
    public class BomItem : NotifyPropertyChanged
    {
        /// <summary>
        /// Strings start empty rather than null, so ToString and bindings on a new item see empty
        /// text. A MaxQuantity of 0 means no maximum.
        /// </summary>
        public BomItem()
        {
            Name = string.Empty;
            PartNumber = string.Empty;
            Description = string.Empty;
            Unit = string.Empty;
            Quantity = 0;
            MaxQuantity = 0;
            // Conditions has no setter, so callers fill this list instead of replacing it.
            Conditions = new List<Condition>();
        }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(nameof(Name)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the part number.
        /// </summary>
        public string PartNumber
        {
            get { return GetValue<string>(nameof(PartNumber)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the description.
        /// </summary>
        [Editor("MultiLinePropertyEditor", "PropertyEditor")]
        public string Description
        {
            get { return GetValue<string>(nameof(Description)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the unit used for the bom item.
        /// </summary>
        public string Unit
        {
            get { return GetValue<string>(nameof(Unit)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the quantity required for the device.
        /// </summary>
        public double Quantity
        {
            get { return GetValue<double>(nameof(Quantity)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the maximum number of this bom item that can be in bom list.
        ///     Value 0 means no maximum.
        /// </summary>
        public double MaxQuantity
        {
            get { return GetValue<double>(nameof(MaxQuantity)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     Gets or sets the conditions that must be fulfilled for this item to be included in the bom.
        /// </summary>
        public List<Condition> Conditions { get; }

        public override string ToString()
        {
            // Concatenation turns a null part into empty text, so this never throws.
            return PartNumber + " : " + Name;
        }
    }
}
