using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// This class defines the user feature enablement details like if a 
    /// feature is editable or visible.
    /// </summary>
    [DataContract]
    public class Feature : SecurePerimeterResponse
    {
        /// <summary>
        /// Name of the feature.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Whether the feature is editable.
        /// </summary>
        [DataMember(Name = "editable")]
        public bool Editable { get; set; }

        /// <summary>
        /// Whether the feature is available.
        /// </summary>
        [DataMember(Name = "available")]
        public bool Available { get; set; }
    }
}
