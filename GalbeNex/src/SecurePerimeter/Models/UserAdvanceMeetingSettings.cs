/*
 * Carries the user's advanced meeting options as a data contract body, each flag bound to its wire
 * name. The encryption type alone travels as text, through a private string property that converts
 * to and from the enum.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The user's advanced options for a meeting, kept as JSON on the appointment and sent when the
    /// personal meeting settings are saved. Wire names follow DelegatorAdvancedOptions.
    /// </summary>
    [DataContract]
    public class UserAdvanceMeetingSettings
    {
        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }

        /// <summary>
        /// Data contract serialization includes private members marked DataMember, so this string
        /// is what goes on the wire, while EncryptionType, which lacks the attribute, is not
        /// serialized itself.
        /// </summary>
        [DataMember(Name = "encryptionType")]
        private String EncryptionTypeString
        {
            // Enum.GetName gives null for a value that matches no named member.
            get { return Enum.GetName(typeof(EncryptionType), EncryptionType); }
            // Enum.Parse matches names case-sensitively and throws on null or on a name the enum
            // lacks, so such a wire value makes deserialization fail.
            set { EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), value); }
        }

        public EncryptionType EncryptionType { get; set; }

        [DataMember(Name = "moderatorLess")]
        public bool ModeratorLess { get; set; }

        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        [DataMember(Name = "disallowChat")]
        public bool DisallowChat { get; set; }

        [DataMember(Name = "muteParticipantsOnEntry")]
        public bool MuteOnEntry { get; set; }

        [DataMember(Name = "autoRecord")]
        public bool MeetingRecording { get; set; }

        [DataMember(Name = "makeDefault")]
        public bool MakeDefault { get; set; }

        [DataMember(Name = "showAllAttendeesInMeetingInvite")]
        public bool ShowAllAttendeesInMeetingInvite { get; set; }

        [DataMember(Name = "addAttendeePasscode")]
        public bool AddAttendeePasscode { get; set; }

        [DataMember(Name = "largeMeetingsEnabled")]
        public bool LargeMeetingsEnabled { get; set; }

        [DataMember(Name = "isLargeMeeting")]
        public bool QuietMode { get; set; }

        [DataMember(Name = "chatAvailable")]
        public bool ChatAvailable { get; set; }

        [DataMember(Name = "recordingAvailable")]
        public bool RecordingAvailable { get; set; }
    }
}
