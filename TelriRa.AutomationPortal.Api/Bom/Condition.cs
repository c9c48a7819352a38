/*
 * An observable property-equals-value pair written as XML attributes. Both values live in the base
 * class cache, so each setter raises PropertyChanged only when the value differs.
 */
using System.Xml.Serialization;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Bom
{
    [System.Serializable]
    public class Condition : NotifyPropertyChanged
    {
        [XmlAttribute]
        public string Property
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        [XmlAttribute]
        public string Value
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        /// <summary>
        /// Null parts print as placeholders, so a condition with neither part set shows
        /// placeholders on both sides of the equals sign.
        /// </summary>
        public override string ToString() => $"{Property ?? " ? "} = {Value ?? "??"}";
    }
}
