/*
 * Data-contract model for a delegator's advanced meeting options, with boolean switches plus an
 * encryption type that goes over the wire as its enum name through a private string property, and
 * a copy constructor.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class DelegatorMeetingAdvancedOptions
    {
        [DataMember(Name = "publishMeeting")]
        public Boolean PublishMeeting { get; set; } 

        /// <summary>
        /// The serializer reads and writes this private member. The getter returns the enum
        /// member's name, or null when EncryptionType holds an undefined value; the setter uses
        /// Enum.Parse, which is case-sensitive here and throws on a null or unknown name.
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

        /// <summary>
        /// Not a data member itself, so the enum appears in payloads only through
        /// EncryptionTypeString.
        /// </summary>
        public EncryptionType EncryptionType { get; set; }

        [DataMember(Name = "moderatorLess")]
        public Boolean ModeratorLess { get; set; }   

        [DataMember(Name = "videoBestFit")]
        public Boolean VideoBestFit { get; set; }

        [DataMember(Name = "disallowChat")]
        public Boolean DisallowChat { get; set; }

        [DataMember(Name = "muteParticipantsOnEntry")]
        public Boolean MuteOnEntry { get; set; }

        [DataMember(Name = "autoRecord")]
        public Boolean MeetingRecording { get; set; }

        [DataMember(Name = "makeDefault")]
        public Boolean MakeDefault { get; set; }

        [DataMember(Name = "showAllAttendeesInMeetingInvite")]
        public Boolean ShowAllAttendeesInMeetingInvite { get; set; }

        public DelegatorMeetingAdvancedOptions() { }
        
        /// <summary>
        /// Copies all nine option values member by member, and a null argument throws.
        /// </summary>
        public DelegatorMeetingAdvancedOptions(DelegatorMeetingAdvancedOptions options)
        {
            this.PublishMeeting = options.PublishMeeting;
            this.EncryptionType = options.EncryptionType;
            this.ModeratorLess = options.ModeratorLess;
            this.VideoBestFit = options.VideoBestFit;
            this.DisallowChat = options.DisallowChat;
            this.MuteOnEntry = options.MuteOnEntry;
            this.MeetingRecording = options.MeetingRecording;
            this.MakeDefault = options.MakeDefault;
            this.ShowAllAttendeesInMeetingInvite = options.ShowAllAttendeesInMeetingInvite;
        }
    }
}
