namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Collection of rules bound to a single property
    /// </summary>
    public partial class PropertyRuleSet
    {
        /// <summary>
        /// Initializes a new instance of the PropertyRuleSet class.
        /// </summary>
        public PropertyRuleSet()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyRuleSet class.
        /// </summary>
        public PropertyRuleSet(string propertyName = null, IList<PropertyRule> rules = null)
        {
            // PropertyName is a plain string, so nothing here ties it to an actual property of a
            // DTO. Rules may be null or empty, and the same rule name may appear twice.
            PropertyName = propertyName;
            Rules = rules;
        }

        /// <summary>
        /// name of property
        /// </summary>
        [JsonProperty(PropertyName = "propertyName")]
        public string PropertyName { get; set; }

        /// <summary>
        /// rule list of property
        /// </summary>
        [JsonProperty(PropertyName = "rules")]
        public IList<PropertyRule> Rules { get; set; }

    }
}
