/*
 * Connection token fields written to JSON under lowercase names (cpcode, time, key, from) through
 * Json.NET attributes.
 */
using System.Linq;
using System.Data.SqlClient;
using IXTATIX.Client.Common;
using Newtonsoft.Json;

namespace IXTATIX.Client.Entity
{
    public class WebSocketConnectionToken
    {
        [JsonProperty("cpcode")]
        public string CPCode { get; set; }
        [JsonProperty("time")]
        public string Time { get; set; }
        [JsonProperty("key")]
        public string Key { get; set; }
        [JsonProperty("from")]
        public string From { get; set; }
        /// <summary>
        /// JsonIgnore takes precedence over JsonProperty, so Mac is never written to or read from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        [JsonProperty("mac")]
        public string Mac { get; set; }
    }
}
