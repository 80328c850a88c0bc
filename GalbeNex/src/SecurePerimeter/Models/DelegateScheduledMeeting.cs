namespace GalbeNex.SecurePerimeter.Models
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains the response for scheduling a meeting on behalf of another user.
    /// </summary>
    [DataContract]
    public class DelegateScheduledMeeting : SecurePerimeterResponse
    {
        /// <summary>
        /// A public field rather than a property. It is still serialized, under "attendees".
        /// </summary>
        [DataMember(Name = "attendees")]
        public List<Attendee> attendees;

        /// <summary>
        /// Constructor
        /// </summary>
        public DelegateScheduledMeeting()
        {
            // These defaults exist only for instances built in code. After deserialization,
            // missing keys leave these members null.
            attendees = new List<Attendee>();
            this.DelegatorMeetingAdvancedOptions = new DelegatorMeetingAdvancedOptions();
            this.RecurrencePattern = new RecurrencePattern();
        }

        /// <summary>
        /// UniqueId of the meeting.
        /// </summary>
        [DataMember(Name="id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// Meeting Title.
        /// </summary>
        [DataMember(Name="title")]
        public string Title { get; set; }

        /// <summary>
        /// Meeting Description.
        /// </summary>
        [DataMember(Name="description")]
        public string Description { get; set; }

        /// <summary>
        /// Start Date of the Meeting.
        /// </summary>
        [DataMember(Name="start")]
        public Int64 StartTime { get; set; }

        /// <summary>
        /// End Date of the Meeting.
        /// </summary>
        [DataMember(Name="end")]
        public Int64 EndTime { get; set; }

        /// <summary>
        /// Time zone of the Schedule Meeting.
        /// </summary>
        [DataMember(Name="timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// Recurrence Pattern of the Schedule Meeting.
        /// </summary>
        [DataMember(Name="recurrencePattern", EmitDefaultValue = false)]
        public RecurrencePattern RecurrencePattern { get; set; }

        /// <summary>
        /// List of Advances Meeting Options.
        /// </summary>
        [DataMember(Name="advancedMeetingOptions", EmitDefaultValue = false)]
        public DelegatorMeetingAdvancedOptions DelegatorMeetingAdvancedOptions { get; set; }

        /// <summary>
        /// Id of the Scheduled Meeting
        /// </summary>
        [DataMember(Name="numericMeetingId")]
        public Int64 MeetingId { get; set; }

        /// <summary>
        /// true/false for Pass Code.
        /// </summary>
        [DataMember(Name="addAttendeePasscode")]
        public bool AddAttendeePasscode { get; set; }

        /// <summary>
        /// Status of Schedule Meeting.
        /// </summary>
        [DataMember(Name="status")]
        public string Status { get; set; }

        /// <summary>
        /// The calendar UID that ties the item to this meeting.
        /// </summary>
        [DataMember(Name="icsUid")]
        public string ICSUid { get; set; }

        [DataMember(Name="endPointType")]
        public string EndPointType { get; set; }

        [DataMember(Name="endPointVersion")]
        public string EndpointVersion { get; set; }

        /// <summary>
        /// Next occurrence times are 0 when the key is absent.
        /// </summary>
        [DataMember(Name="nextStart")]
        public Int64 NextStartTime { get; set; }

        [DataMember(Name="nextEnd")]
        public Int64 NextEndTime { get; set; }

        /// <summary>
        /// The wire name is "isLargeMeeting", as in PersonalMeetingSettings.
        /// </summary>
        [DataMember(Name="isLargeMeeting")]
        public bool QuietMode { get; set; }

        /// <summary>
        /// Omitted when false.
        /// </summary>
        [DataMember(Name="isPersonalMeeting", EmitDefaultValue = false)]
        public bool IsPersonalMeeting { get; set; }

        /// <summary>
        /// Equivalent to the parameterless constructor.
        /// </summary>
        public static DelegateScheduledMeeting CreateInstance()
        {
            return new DelegateScheduledMeeting();
        }
    }
}
