using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Per-meeting advanced options. Encryption travels as the enum member name, not its number.
    /// </summary>
    [DataContract]
    public class AdvancedMeetingOptions
    {
        /// <summary>
        /// Video Best fit.
        /// </summary>
        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        /// <summary>
        /// Publish meeting.
        /// </summary>
        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }
        
       
        #region Encryption type converter

        /// <summary>
        /// Encryption type as a string value.
        /// </summary>
        [DataMember(Name = "encryptionType")]
        private string EncryptionTypeString
        {
            // Enum.Parse throws on null, empty or unknown names, so a payload with a missing or
            // new "encryptionType" value fails deserialization. GetName returns null for an
            // undefined numeric value.
            get { return Enum.GetName(typeof(EncryptionType), EncryptionType); }
            set { EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), value); }
        }
        #endregion

        /// <summary>
        /// Meeting media encryption.
        /// </summary>
        public EncryptionType EncryptionType { get; set; }

        /// <summary>
        /// Allow moderator less meeting.
        /// </summary>
        [DataMember(Name = "moderatorLess")]
        public bool ModeratorLess { get; set; }

        /// <summary>
        /// Display attendee list in ics.
        /// </summary>
        [DataMember(Name = "showAllAttendeesInMeetingInvite")]
        public bool ShowAllAttendeesInMeetingInvite { get; set; }

        /// <summary>
        /// Allow meeting recording.
        /// </summary>
        [DataMember(Name = "autoRecord")]
        public bool MeetingRecording { get; set; }

        /// <summary>
        /// Mute participant on entry.
        /// </summary>
        [DataMember(Name = "muteParticipantsOnEntry")]
        public bool MuteOnEntry { get; set; }

        /// <summary>
        /// Chat client enablement.
        /// </summary>
        [DataMember(Name = "disallowChat")]
        public bool DisallowChat { get; set; }

        /// <summary>
        /// Set as default.
        /// </summary>
        [DataMember(Name = "makeDefault")]
        public bool MakeDefault { get; set; }

        /// <summary>
        /// Every flag starts false and encryption starts at NO_ENCRYPTION, so an unpopulated
        /// options object asks for nothing beyond the baseline.
        /// </summary>
        public AdvancedMeetingOptions()
        {
            VideoBestFit = PublishMeeting = ModeratorLess = ShowAllAttendeesInMeetingInvite = false;
            this.EncryptionType = EncryptionType.NO_ENCRYPTION;
            MeetingRecording = MuteOnEntry = DisallowChat = MakeDefault = false;
        }

        /// <summary>
        /// Copies the room defaults into meeting options, renaming MuteParticipantsOnEntry to
        /// MuteOnEntry. ShowAllAttendeesInMeetingInvite is forced to false regardless of
        /// ShowAllParticipantsInIcs. The argument must not be null.
        /// </summary>
        public AdvancedMeetingOptions(UserRoomSettings u)
        {
            this.VideoBestFit = u.VideoBestFit;
            this.PublishMeeting = u.PublishMeeting;
            this.ModeratorLess = u.ModeratorLess;
            this.ShowAllAttendeesInMeetingInvite = false;
            this.EncryptionType = u.EncryptionType;
            this.MeetingRecording = u.MeetingRecording;
            this.MuteOnEntry = u.MuteParticipantsOnEntry;
            this.DisallowChat = u.DisallowChat;
            this.MakeDefault = u.MakeDefault;            
        }
    }
}
