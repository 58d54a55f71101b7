/*
 * Its JsonProperty attributes map the four properties to the JSON names installationId, platform,
 * pushChannel and tags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BelveVel.Models
{
    public class DeviceInstallation
    {
        [JsonProperty(PropertyName = "installationId")]
        public string InstallationId { get; set; }

        [JsonProperty(PropertyName = "platform")]
        public string Platform { get; set; }

        [JsonProperty(PropertyName = "pushChannel")]
        public string PushChannel { get; set; }

        /// <summary>
        /// Starts as an empty list, so serializing a new instance writes an empty array instead of
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "tags")]
        public List<string> Tags { get; set; } = new List<string>();
    }
}
