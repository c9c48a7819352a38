using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Serializable]
    public class Property : NotifyPropertyChanged
    {
        /// <summary>
        /// XmlSerializer runs this constructor before it reads attributes, so an attribute left out
        /// of the XML keeps the default set here.
        /// </summary>
        public Property()
        {
            UniqueValue = true;
            IsBrowsable = true;
            Values = new List<EnumValue>();
        }

        /// <summary>
        /// There is no setter, so XmlSerializer adds entries to this existing list. That is why the
        /// list is created in the constructor.
        /// </summary>
        public List<EnumValue> Values { get; }

        [XmlAttribute]
        public string Name
        {
            get { return GetValue<string>(nameof(Name)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public string DisplayName
        {
            get { return GetValue<string>(nameof(DisplayName)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public string Description
        {
            get { return GetValue<string>(nameof(Description)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public string Category
        {
            get { return GetValue<string>(nameof(Category)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public virtual string Value
        {
            get { return GetValue<string>(nameof(Value)); }
            set { SetValue(value); }
        }

        [XmlIgnore]
        public string EnumValue => ConvertToEnumValue(Value);

        /// <summary>
        /// With an empty Values list the input is returned unchanged, null included. Otherwise the
        /// input is matched to an entry Name with a case-sensitive compare, and the first match
        /// wins on duplicates. Example: with {Fast = 2}, "Fast" gives "2" and "2" throws
        /// InvalidDataException.
        /// </summary>
        public string ConvertToEnumValue(string value)
        {
            if (!Values.Any())
            {
                return value;
            }

            var element = Values.FirstOrDefault(v => v.Name == value);
            if (element == null)
            {
                throw new InvalidDataException("Unknown enum value name: '" + value + "' for property: '" + Name + "'");
            }

            return element.Value;
        }

        [XmlAttribute]
        public string Type
        {
            get { return GetValue<string>(nameof(Type)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public bool UniqueValue
        {
            get { return GetValue<bool>(nameof(UniqueValue)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public bool IsReadOnly
        {
            get { return GetValue<bool>(nameof(IsReadOnly)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public bool IsBrowsable
        {
            get { return GetValue<bool>(nameof(IsBrowsable)); }
            set { SetValue(value); }
        }

        [XmlAttribute]
        public bool IsExternalProperty
        {
            get { return GetValue<bool>(nameof(IsExternalProperty)); }
            set { SetValue(value); }
        }

        /// <summary>
        ///     True if the property is visible in the device editor, else false.
        /// </summary>
        [XmlIgnore]
        public virtual bool IsVisibleInDeviceEditor => true;

        public override string ToString()
        {
            return (Name ?? " ? ") + " = " + (Value ?? "??");
        }

        /// <summary>
        ///     Used when editing the value of this property in the device editor, if not set the default editor is shown.
        ///     The value should be a key to a template in the <see cref="DataTemplate" /> in the Resources.xaml file.
        ///     Use this if there are special requirements to how the editor is to be displayed.
        /// </summary>
        [XmlIgnore]
        public string ValueTemplateKey { get; set; }
    }
}
