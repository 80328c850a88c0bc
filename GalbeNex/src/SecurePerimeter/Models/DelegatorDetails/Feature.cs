using Newtonsoft.Json;

namespace GalbeNex.SecurePerimeter.Models.DelegatorDetails
{
    /// <summary>
    /// Class holding the common features enabled or disabled for the delegator
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// Name of the feature available or disabled for the user
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// This holds the editable details of a feature whether it is editable or not
        /// </summary>
        [JsonProperty("editable")]
        public bool Editable { get; set; }

        /// <summary>
        /// This holds whether a feature is available or not
        /// </summary>
        [JsonProperty("available")]
        public bool Available { get; set; }
    }
}
