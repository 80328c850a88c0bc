/*
 * Extends the delegator meeting options with passcode, large-meeting, chat and recording flags,
 * and offers constructors that copy either a base options object or a full one.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class DelegatorAdvancedOptions: DelegatorMeetingAdvancedOptions
    {
        /// <summary>
        /// Unlike the base members, these booleans use EmitDefaultValue = false, so they are
        /// written only when true.
        /// </summary>
        [DataMember(Name = "addAttendeePasscode", EmitDefaultValue = false)]
        public bool AddAttendeePasscode { get; set; }

        [DataMember(Name = "largeMeetingsEnabled", EmitDefaultValue = false)]
        public bool LargeMeetingsEnabled { get; set; }

        [DataMember(Name = "isLargeMeeting", EmitDefaultValue = false)]
        public bool QuietMode { get; set; }

        [DataMember(Name = "chatAvailable", EmitDefaultValue = false)]
        public bool ChatAvailable { get; set; }

        [DataMember(Name = "recordingAvailable", EmitDefaultValue = false)]
        public bool RecordingAvailable { get; set; }

        public DelegatorAdvancedOptions() { }
        
        /// <summary>
        /// Copies only the base members through the base copy constructor; the five flags declared
        /// here stay false.
        /// </summary>
        public DelegatorAdvancedOptions(DelegatorMeetingAdvancedOptions options) : base(options) { }

        /// <summary>
        /// Chosen over the base-type overload when the argument is statically a
        /// DelegatorAdvancedOptions. It runs the parameterless base constructor, then copies the
        /// five own and nine inherited members one by one, and a null argument throws
        /// NullReferenceException.
        /// </summary>
        public DelegatorAdvancedOptions(DelegatorAdvancedOptions options)
        {
            this.AddAttendeePasscode = options.AddAttendeePasscode;
            this.LargeMeetingsEnabled = options.LargeMeetingsEnabled;
            this.QuietMode = options.QuietMode;
            this.ChatAvailable = options.ChatAvailable;
            this.RecordingAvailable = options.RecordingAvailable;
            this.DisallowChat = options.DisallowChat;
            this.EncryptionType = options.EncryptionType;
            this.MakeDefault = options.MakeDefault;
            this.MeetingRecording = options.MeetingRecording;
            this.ModeratorLess = options.ModeratorLess;
            this.MuteOnEntry = options.MuteOnEntry;
            this.PublishMeeting = options.PublishMeeting;
            this.ShowAllAttendeesInMeetingInvite = options.ShowAllAttendeesInMeetingInvite;
            this.VideoBestFit = options.VideoBestFit;
        }
    }
}
