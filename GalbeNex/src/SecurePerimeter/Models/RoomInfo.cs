/*
 * Room defaults read from the aggregate reply: seven flags, each bound by data contract
 * serialization to its wire name.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Room defaults in the aggregate reply. Wire names follow ScheduledMeetingSettings.
    /// </summary>
    [DataContract]
    public class RoomInfo
    {
        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }

        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        [DataMember(Name = "showAllParticipantsInIcs")]
        public bool ShowAllParticipantsInIcs { get; set; }

        /// <summary>
        /// The wire name is isModeratorLess here but moderatorLess in UserAdvanceMeetingSettings.
        /// </summary>
        [DataMember(Name = "isModeratorLess")]
        public bool ModeratorLess { get; set; }

        [DataMember(Name = "disallowChat")]
        public bool DisallowChat { get; set; }

        [DataMember(Name = "muteParticipantsOnEntry")]
        public bool MuteOnEntry { get; set; }

        /// <summary>
        /// The wire name isLargeMeeting maps to QuietMode, as in UserAdvanceMeetingSettings.
        /// </summary>
        [DataMember(Name = "isLargeMeeting")]
        public bool QuietMode { get; set; }
    }
}
