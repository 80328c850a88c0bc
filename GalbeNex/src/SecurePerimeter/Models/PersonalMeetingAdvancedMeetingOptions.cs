/*
 * Advanced options for a personal meeting: boolean switches plus an encryption type carried as its
 * enum name through a private string member.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class PersonalMeetingAdvancedMeetingOptions
    {
        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }

        /// <summary>
        /// Serialized in place of EncryptionType. The getter returns null for an undefined enum
        /// value, and the setter's Enum.Parse throws on a null or unrecognized name, so a payload
        /// needs a valid name here.
        /// </summary>
        [DataMember(Name = "encryptionType")]
        private String EncryptionTypeString
        {
            get
            {
                return Enum.GetName(typeof(EncryptionType), EncryptionType);
            }
            set
            {
                EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), value);
            }
        }

        public EncryptionType EncryptionType { get; set; }

        [DataMember(Name = "moderatorLess")]
        public bool ModeratorLess { get; set; }

        [DataMember(Name = "showAllAttendeesInMeetingInvite")]
        public bool ShowAllAttendeesInMeetingInvite { get; set; }

        [DataMember(Name = "autoRecord")]
        public bool MeetingRecording { get; set; }

        [DataMember(Name = "muteParticipantsOnEntry")]
        public bool MuteOnEntry { get; set; }

        [DataMember(Name = "disallowChat")]
        public bool DisallowChat { get; set; }
    }
}
