/*
 * Describes changes to an existing cloud tag: it lacks the namespace and name found on the create
 * shape, and its Id is a nullable Guid under "id".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CloudTagUpdateDto
    {
        public CloudTagUpdateDto()
        {
        }

        /// <summary>
        /// Id comes after the required settings because C# optional parameters must follow required
        /// ones; only Id, Description and Categories default to null.
        /// </summary>
        public CloudTagUpdateDto(int sampleIntervalInSeconds, int transferMultiplier, double deadband, bool logValues, Guid? id = null, string description = null, IList<string> categories = null)
        {
            Id = id;
            Description = description;
            SampleIntervalInSeconds = sampleIntervalInSeconds;
            TransferMultiplier = transferMultiplier;
            Deadband = deadband;
            LogValues = logValues;
            Categories = categories;
        }

        /// <summary>
        /// A missing or null "id" deserializes to null here, unlike the non-nullable Id on
        /// CloudTagDto.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid? Id { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "sampleIntervalInSeconds")]
        public int SampleIntervalInSeconds { get; set; }

        [JsonProperty(PropertyName = "transferMultiplier")]
        public int TransferMultiplier { get; set; }

        [JsonProperty(PropertyName = "deadband")]
        public double Deadband { get; set; }

        [JsonProperty(PropertyName = "logValues")]
        public bool LogValues { get; set; }

        [JsonProperty(PropertyName = "categories")]
        public IList<string> Categories { get; set; }

        /// <summary>
        /// Has no checks, so CloudTagUpdateRequest.Validate accepts any values through it.
        /// </summary>
        public virtual void Validate()
        {
        }
    }
}
