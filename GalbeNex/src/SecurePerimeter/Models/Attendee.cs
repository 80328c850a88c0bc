using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// One invitee, identified only by email. This is the element type of
    /// ScheduledMeeting.attendees.
    /// </summary>
    [DataContract]
    public class Attendee
    {
        /// <summary>
        /// Email Address of the meeting participant being scheduled.
        /// </summary>
        [DataMember(Name = "email")]
        public string Email { get; set; }
    }
}
