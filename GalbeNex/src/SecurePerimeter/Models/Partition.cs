/*
 * Id and name of a partition, nested inside Scope.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Partition
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
