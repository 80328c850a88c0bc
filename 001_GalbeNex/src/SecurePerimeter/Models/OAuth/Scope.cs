using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// Note the crossed mapping: key "partition" fills the Delegate property, and key "delegate"
    /// fills the Partition property. Swapping them changes which JSON object lands where.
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
        [DataMember(Name = "partition")]
        public Delegate Delegate { get; set; }

        /// <summary>
        /// Delegator Details of the user which has the delegator's profile details
        /// </summary>
        [DataMember(Name = "delegate")]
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
