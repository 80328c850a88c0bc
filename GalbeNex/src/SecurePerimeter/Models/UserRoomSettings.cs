using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// The user's room defaults as returned by the service.
    /// AdvancedMeetingOptions(UserRoomSettings) copies most flags from here into a new meeting.
    /// </summary>
    [DataContract]
    public class UserRoomSettings : SecurePerimeterResponse
    {
        /// <summary>
        /// Gets or sets Meeting Id
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets Meeting name
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Numeric Id
        /// </summary>
        [DataMember(Name = "numericId")]
        public long NumericId { get; set; }

        /// <summary>
        /// Gets or sets Personal Meeting Id
        /// </summary>
        [DataMember(Name = "personalMeetingId")]
        public long PersonalMeetingId { get; set; }

        /// <summary>
        /// Gets or sets Meeting moderator Passcode
        /// </summary>
        [DataMember(Name = "moderatorPasscode")]
        public string ModeratorPasscode { get; set; }

        /// <summary>
        /// Gets or sets Meeting background image
        /// </summary>
        [DataMember(Name = "backgroundImage")]
        public string BackgroundImage { get; set; }

        /// <summary>
        /// Gets or sets Meeting default layout
        /// </summary>
        [DataMember(Name = "defaultLayout")]
        public short DefaultLayout { get; set; }

        /// <summary>
        /// Gets or sets Meeting welcome message
        /// </summary>
        [DataMember(Name = "welcomeMessage")]
        public string WelcomeMessage { get; set; }

        /// <summary>
        /// Gets or sets Meeting origin pop Id
        /// </summary>
        [DataMember(Name = "originPopId")]
        public short OriginPopId { get; set; }

        /// <summary>
        /// Gets or sets Meeting play audio alerts
        /// </summary>
        [DataMember(Name = "playAudioAlerts")]
        public bool PlayAudioAlerts { get; set; }

        /// <summary>
        /// Gets or sets Meeting show animation
        /// </summary>
        [DataMember(Name = "showVideoAnimations")]
        public bool ShowVideoAnimations { get; set; }

        /// <summary>
        /// Gets or sets Meeting publish
        /// </summary>
        [DataMember(Name = "publishMeeting")]
        public bool PublishMeeting { get; set; }

        /// <summary>
        /// Gets or sets Meeting best fit video
        /// </summary>
        [DataMember(Name = "videoBestFit")]
        public bool VideoBestFit { get; set; }

        #region encryption type converter

        /// <summary>
        /// String representation of meeting encryption type.
        /// </summary>
        [DataMember(Name = "encryptionType")]
        private string EncryptionTypeString
        {
            // Same name-based enum round trip as the other models. An unknown server value throws
            // during deserialization.
            get { return Enum.GetName(typeof(EncryptionType), EncryptionType); }
            set { EncryptionType = (EncryptionType)Enum.Parse(typeof(EncryptionType), value); }
        }
        #endregion

        /// <summary>
        /// Gets or sets Meeting encryption type
        /// </summary>
        public EncryptionType EncryptionType { get; set; }

        /// <summary>
        /// Gets or sets moderator less Meeting
        /// </summary>
        [DataMember(Name = "isModeratorLess")]
        public bool ModeratorLess { get; set; }

        /// <summary>
        /// Gets or sets show all participant in ics
        /// </summary>
        [DataMember(Name = "showAllParticipantsInIcs")]
        public bool ShowAllParticipantsInIcs { get; set; }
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
        [DataMember(Name = "largeMeetingsEnabled")]
        public bool LargeMeetingsEnabled { get; set; }

        /// <summary>
        /// Gets or sets large meeting
        /// </summary>
        [DataMember(Name = "isLargeMeeting")]
        public bool QuietMode { get; set; }

        /// <summary>
        /// Gets or sets auto recording
        /// </summary>
        [DataMember(Name = "autoRecord")]
        public bool MeetingRecording { get; set; }

        /// <summary>
        /// Gets or sets chat available
        /// </summary>
        [DataMember(Name = "chatAvailable")]
        public bool ChatAvailable { get; set; }

        /// <summary>
        /// Gets or sets recording available
        /// </summary>
        [DataMember(Name = "recordingAvailable")]
        public bool RecordingAvailable { get; set; }

        /// <summary>
        /// Gets or sets make default value
        /// </summary>
        [DataMember(Name = "makeDefault")]
        public bool MakeDefault { get; set; }

        /// <summary>
        /// Initializes a new instance of the UserRoomSettings class
        /// </summary>
        public UserRoomSettings()
        {
        }
    }
}
