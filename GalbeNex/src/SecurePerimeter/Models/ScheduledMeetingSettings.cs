using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Class for holding advanced Meeting Settings
    /// </summary>
    [DataContract]
    public class ScheduledMeetingSettings : SecurePerimeterResponse
    {
        /// <summary>
        /// Gets or sets publish meeting
        /// </summary>
        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }

        #region encryption type converter

        /// <summary>
        /// String representation of the meeting encryption type.
        /// </summary>
        [DataMember(Name = "encryptionType")]
        private string EncryptionTypeString
        {
            // Parsing throws for names EncryptionType lacks, so the server and client enums must
            // stay in step.
            get { return Enum.GetName(typeof(EncryptionType), EncryptionType); }
            set { EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets meeting encryption type
        /// </summary>
        public EncryptionType EncryptionType { get; set; }

        /// <summary>
        /// Gets or sets video best fit
        /// </summary>
        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        /// <summary>
        /// Gets or sets show all participant in ics
        /// </summary>
        [DataMember(Name = "showAllParticipantsInIcs")]
        public bool ShowAllParticipantsInIcs { get; set; }

        /// <summary>
        /// Gets or sets moderator less
        /// </summary>
        [DataMember(Name = "isModeratorLess")]
        public bool ModeratorLess { get; set; }

        /// <summary>
        /// Gets or sets disallow chat
        /// </summary>
        [DataMember(Name = "disallowChat")]
        public bool DisallowChat { get; set; }

        /// <summary>
        /// Gets or sets mute participant on entry
        /// </summary>
        [DataMember(Name = "muteParticipantsOnEntry")]
        public bool MuteParticipantsOnEntry { get; set; }

        /// <summary>
        /// Gets or sets large meeting
        /// </summary>
        [DataMember(Name = "isLargeMeeting")]
        public bool QuietMode { get; set; }
    }
}
