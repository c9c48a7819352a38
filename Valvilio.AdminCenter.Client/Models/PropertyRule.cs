namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Settings of a single validation rule
    /// </summary>
    public partial class PropertyRule
    {
        /// <summary>
        /// Initializes a new instance of the PropertyRule class.
        /// </summary>
        public PropertyRule()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PropertyRule class.
        /// </summary>
        public PropertyRule(string ruleName = null, IDictionary<string, object> parameters = null)
        {
            RuleName = ruleName;
            // Parameter values are typed object. When Newtonsoft.Json fills them, numbers arrive
            // as long or double and nested objects as JTokens; for example, {"max": 128} yields a
            // long 128.
            Parameters = parameters;
        }

        /// <summary>
        /// name of rule
        /// </summary>
        [JsonProperty(PropertyName = "ruleName")]
        public string RuleName { get; set; }

        /// <summary>
        /// parameters of rule
        /// </summary>
        [JsonProperty(PropertyName = "parameters")]
        public IDictionary<string, object> Parameters { get; set; }

    }
}
