/*
 * Wraps a status code and a RoomInfo body, in the same shape as User.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Room
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "body")]
        public RoomInfo RoomInfo { get; set; }
    }
}
