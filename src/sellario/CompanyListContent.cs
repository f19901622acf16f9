/*
 * Response envelope whose Data holds company entries; Json.NET reads and writes no type names for
 * this property.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace sellario
{
    public class CompanyListContent : BaseContent
    {
        [JsonProperty(TypeNameHandling = TypeNameHandling.None)]
        public List<CompanyInfo> Data { get; set; }
    }
}
