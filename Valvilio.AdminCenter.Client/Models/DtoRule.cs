namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Rule for validation
    /// </summary>
    public partial class DtoRule
    {
        /// <summary>
        /// Initializes a new instance of the DtoRule class.
        /// </summary>
        public DtoRule()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DtoRule class.
        /// </summary>
        public DtoRule(string name = null, IList<PropertyRuleSet> propertyRuleSets = null)
        {
            // Both arguments may be null. There is no Validate method, so nothing rejects an empty
            // PropertyRuleSets or duplicate property names across the sets.
            Name = name;
            PropertyRuleSets = propertyRuleSets;
        }

        /// <summary>
        /// name of rule
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// rule list of property
        /// </summary>
        [JsonProperty(PropertyName = "propertyRuleSets")]
        public IList<PropertyRuleSet> PropertyRuleSets { get; set; }

    }
}
