using System.Runtime.Serialization;


namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// Separate from Models.Oauth.Scope, which differs only by letter case in the namespace. This
    /// one holds the user name and the user's enterprise (partition).
    /// </summary>
    [DataContract]
    public class Scope
    {
        /// <summary>
        /// User Name that is being used for generating 
        /// OAuth Token.
        /// </summary>
        [DataMember(Name = "user")]
        public string User { get; set; }

        [DataMember(Name = "partitionName")]
        public string PartitionName { get; set; }

        [DataMember(Name = "partition")]
        public Partition Partition { get; set; }
    }
}
