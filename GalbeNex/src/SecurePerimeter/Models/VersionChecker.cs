using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Holds the minimum and latest client versions as plain strings; any comparison is left to the
    /// caller.
    /// </summary>
    [DataContract]
    public class VersionChecker : SecurePerimeterResponse
    {
        /// <summary>
        /// Gets or sets The comntroller app version
        /// </summary>
        [DataMember(Name = "minVersion")]
        public string MinVersion { get; set; }

        /// <summary>
        /// Gets or sets The comntroller app version
        /// </summary>
        [DataMember(Name = "latestVersion")]
        public string LatestVersion { get; set; }
    }
}
