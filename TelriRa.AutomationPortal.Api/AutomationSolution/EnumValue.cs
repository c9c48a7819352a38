/*
 * Holds one name/value pair, with both parts serialized as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    [Serializable]
    public class EnumValue
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        public override string ToString()
        {
            // Null parts print as placeholders, so the text is never null.
            return (Name ?? "?") + " = " + (Value ?? "??");
        }
    }
}
