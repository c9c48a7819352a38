/*
 * Holds the category names read from the "categories" key; the list is stored as given and stays
 * null when the key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class CategoryGetListResponse
    {
        public CategoryGetListResponse()
        {
        }

        public CategoryGetListResponse(IList<string> categories = null)
        {
            Categories = categories;
        }

        [JsonProperty(PropertyName = "categories")]
        public IList<string> Categories { get; set; }
    }
}
