using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// Scope of a delegation token: key "partition" fills the Partition property, and key
    /// "delegate" fills the Delegate property.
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

        /// <summary>
        /// Partition Name of the user. 
        /// </summary>
        [DataMember(Name = "partitionName")]
        public string PartitionName { get; set; }

        /// <summary>
        /// Delegate Details of the user which has the user's profile details
        /// </summary>
        [DataMember(Name = "delegate")]
        public Delegate Delegate { get; set; }

        /// <summary>
        /// The delegator's partition, with its id and name.
        /// </summary>
        [DataMember(Name = "partition")]
        public Partition Partition { get; set; }
    }

    /// <summary>
    /// Delegator Class holding the Profile details
    /// </summary>
    [DataContract]
    public class Delegate
    {
        /// <summary>
        /// Delegator's profile details.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Delegator Class holding the Profile details
    /// </summary>
    [DataContract]
    public class Partition
    {
        /// <summary>
        /// Delegator's profile details Id.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Delegator's partition name.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
