namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// error
    /// </summary>
    public partial class ErrorDto
    {
        /// <summary>
        /// Initializes a new instance of the ErrorDto class.
        /// </summary>
        public ErrorDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the ErrorDto class.
        /// </summary>
        public ErrorDto(string code = null, IDictionary<string, object> args = null, string field = null)
        {
            Code = code;
            // Values are typed object. When Newtonsoft.Json fills them they arrive as primitives
            // or JTokens; for example, {"max": 128} gives Args["max"] as a long 128, not an int.
            Args = args;
            Field = field;
        }

        /// <summary>
        /// error code
        /// </summary>
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        /// <summary>
        /// arguments that need to put into split parts of the error code
        /// </summary>
        [JsonProperty(PropertyName = "args")]
        public IDictionary<string, object> Args { get; set; }

        /// <summary>
        /// field name
        /// </summary>
        [JsonProperty(PropertyName = "field")]
        public string Field { get; set; }

    }
}
