/*
 * Aggregates the OAuth token, user, room, personal meeting, scheduled meeting, billing and contact
 * sections into one response, each nested under its own key. A section missing from the payload is
 * left null, so each one needs a null check before use.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class UserAggregateInfo : SecurePerimeterResponse
    {
        [DataMember(Name = "oauthToken")]
        public OauthToken OauthToken { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }

        [DataMember(Name = "room")]
        public Room Room { get; set; }

        [DataMember(Name = "personalMeeting")]
        public PersonalMeeting PersonalMeeting { get; set; }

        [DataMember(Name = "scheduledMeeting")]
        public UserScheduledMeeting ScheduledMeeting { get; set; }

        [DataMember(Name = "billing")]
        public Billing Billing { get; set; }

        [DataMember(Name = "contact")]
        public Contact Contact { get; set; }
    }
}
