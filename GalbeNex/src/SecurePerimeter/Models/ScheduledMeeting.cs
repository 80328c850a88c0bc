using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Wire contract for one scheduled meeting, sent to and returned by the service. Only members
    /// marked DataMember are serialized, so Allow720p, Locked and SequenceNumber never leave or
    /// arrive through this contract. Inherits StatusCode, which is set to 200 by the base
    /// constructor.
    /// </summary>
    [DataContract]
    public class ScheduledMeeting : SecurePerimeterResponse
    {
        /// <summary>
        /// Unique id of scheduled meeting represented as UUID4 (or GUID).
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// Title of the meeting.
        /// </summary>
        [DataMember(Name = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Free form text of meeting description.
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// Epass instant for the beginning of meeting
        /// </summary>
        [DataMember(Name = "start")]
        public long StartTime { get; set; }

        /// <summary>
        /// Epass instant for the end of meeting
        /// </summary>
        [DataMember(Name = "end")]
        public long EndTime { get; set; }

        /// <summary>
        /// Timezone in which meeting is set. Identified by standard timezone
        /// id as in TZDB.
        /// </summary>
        [DataMember(Name = "timezone")]
        public string Timezone { get; set; }

        /// <summary>
        /// Recurrence settings of the meeting if the meeting is recurring.
        /// </summary>
        [DataMember(Name = "recurrencePattern", EmitDefaultValue = false)]
        public RecurrencePattern RecurrencePattern { get; set; }

        /// <summary>
        /// A set of options like maestro meeting and 720p which are advanced
        /// and not available to all users.
        /// </summary>
        [DataMember(Name = "advancedMeetingOptions")]
        public AdvancedMeetingOptions AdvancedMeetingOptions { get; set; }

        /// <summary>
        /// Meeting id. This meeting id can be used by scheduler to from third
        /// party apps to enter meeting.
        /// </summary>
        [DataMember(Name = "numericMeetingId")]
        public long MeetingId { get; set; }

        /// <summary>
        /// Additional information to be passed having attendee passcode.
        /// </summary>
        [DataMember(Name = "addAttendeePasscode")]
        public bool AddAttendeePasscode { get; set; }
        
        /// <summary>
        /// Additional information to be passed having attendee passcode.
        /// </summary>
        [DataMember(Name = "attendeePasscode", EmitDefaultValue = false)]
        public string AttendeePasscode { get; set; }

        /// <summary>
        /// Whether video calls must use 720p 30fps encoding. This is an
        /// advanced option and must be set only when scheduler wishes to
        /// set and control 720p based on advanced settings
        /// </summary>
        public bool Allow720p { get; set; }

        /// <summary>
        /// Whether meeting is active for scheduling or whether it is deleted.
        /// SCHEDULED/CANCELLED/UPDATED/MOVED
        /// </summary>
        #pragma warning disable 108
        [DataMember(Name = "status")]
        public string Status { get; set; }
        #pragma warning restore 108

        /// <summary>
        /// True or False to indicate whether meeting is locked or not.
        /// </summary>
        public string Locked { get; set; }

        /// <summary>
        /// Sequence number of meeting for potential offline sync. Each time meeting
        /// is updated, this number gets incremented on client side. This can be used
        /// to track any clashing sync updates when scheduler syncs.
        /// </summary>
        public long SequenceNumber { get; set; }

        /// <summary>
        /// Value for the 'uid' field of the ICS file. This value is necessary for the
        /// ICS to be valid per RFC 5545.
        /// </summary>
        [DataMember(Name = "icsUid")]
        public string ICSUid { get; set; }

        /// <summary>
        /// Type of Meeting endpoint use e.g. Web browser.
        /// </summary>
        [DataMember(Name = "endPointType")]
        public string EndPointType { get; set; }

        /// <summary>
        /// Note that the property is spelled EndpointVersion but the wire name is
        /// "endPointVersion". Match the JSON key, not the property name, when comparing payloads.
        /// </summary>
        [DataMember(Name = "endPointVersion")]
        public string EndpointVersion { get; set; }

        /// <summary>
        /// Epass instant of the beginning of next occurrence of this meeting. Given that it is a
        /// derived field, it is marked optional and is valid only in the response.
        /// </summary>
        [DataMember(Name = "nextStart")]
        public long NextStartTime { get; set; }

        /// <summary>
        /// Epass instant of the end of next occurrence of this meeting. Given that it is a
        /// derived field, it is marked optional and is valid only in the response.
        /// </summary>
        [DataMember(Name = "nextEnd")]
        public long NextEndTime { get; set; }

        /// <summary>
        /// Whether this meeting is a large meeting.
        /// </summary>
        [DataMember(Name = "isLargeMeeting")]
        public bool QuietMode { get; set; }

        /// <summary>
        /// Whether this meeting is a Personal meeting
        /// </summary>
        [DataMember(Name = "isPersonalMeeting", EmitDefaultValue = false)]
        public bool IsPersonalMeeting { get; set; }

        /// <summary>
        /// List holding all attendees of the meeting.
        /// </summary>
        [DataMember(Name = "attendees", EmitDefaultValue = false)]
        public List<Attendee> attendees;

        /// <summary>
        /// Default constructor for ScheduleMeeting class.
        /// </summary>
        public ScheduledMeeting()
        {
            // The list, the options and the pattern all start non-null, so callers can add to them
            // without null checks. Because the pattern is never null, "recurrencePattern" is
            // always emitted unless it is cleared, and even a one-off meeting sends a default
            // pattern.
            attendees = new List<Attendee>();
            this.AdvancedMeetingOptions = new AdvancedMeetingOptions();
            this.RecurrencePattern = new RecurrencePattern();
        }

        /// <summary>
        /// Factory that returns a fresh instance with the same defaults as the constructor.
        /// </summary>
        public static ScheduledMeeting CreateInstance()
        {
            return new ScheduledMeeting();
        }
    }
}
