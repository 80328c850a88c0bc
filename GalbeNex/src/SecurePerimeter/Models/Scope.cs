/*
 * Describes a token scope as a user id, a partition name and a nested Partition object.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Scope
    {
        [DataMember(Name = "user")]
        public int User { get; set; }

        [DataMember(Name = "partitionName")]
        public string PartitionName { get; set; }

        [DataMember(Name = "partition")]
        public Partition Partition { get; set; }
    }
}
