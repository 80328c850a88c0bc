using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// This class defines has a list of Moderator And Participant ICS emails.
    /// </summary>
    [DataContract]
    public class ScheduledMeetingEmail : SecurePerimeterResponse
    {
        /// <summary>
        /// This holds the ICS details of the Meeting Moderator.
        /// </summary>
        [DataMember(Name = "moderator")]
        public ModeratorEmail Moderator { get; set; }

        /// <summary>
        /// This holds the ICS details of the Meeting Participant.
        /// </summary>
        [DataMember(Name = "participant")]
        public ParticipantEmail Participant { get; set; }
    }

    /// <summary>
    /// This class has the list of all operational ICS emails of the Meeting Moderator.
    /// </summary>
    [DataContract]
    public class ModeratorEmail
    {
        /// <summary>
        /// Create ICS details holds the Create ICS File.
        /// </summary>
        [DataMember(Name = "create")]
        public ICalendar Create { get; set; }

        /// <summary>
        /// Update ICS details holds the Update ICS File.
        /// </summary>
        [DataMember(Name = "update")]
        public ICalendar Update { get; set; }

        /// <summary>
        /// Delete ICS details holds the Delete ICS File.
        /// </summary>
        [DataMember(Name = "delete")]
        public ICalendar Delete { get; set; }
    }

    /// <summary>
    /// This class has the list of all operational ICS emails of the Meeting Participant.
    /// </summary>
    [DataContract]
    public class ParticipantEmail
    {
        /// <summary>
        /// Create ICS details holds the Create ICS File.
        /// </summary>
        [DataMember(Name = "create")]
        public ICalendar Create { get; set; }

        /// <summary>
        /// Update ICS details holds the Update ICS File.
        /// </summary>
        [DataMember(Name = "update")]
        public ICalendar Update { get; set; }

        /// <summary>
        /// Delete ICS details holds the Delete ICS File.
        /// </summary>
        [DataMember(Name = "delete")]
        public ICalendar Delete { get; set; }
    }

    /// <summary>
    /// This class define the Email as ICS file.
    /// </summary>
    [DataContract]
    public class ICalendar
    {
        /// <summary>
        /// The key is upper-case "ICS". The value holds the full calendar file text for one create,
        /// update or delete action.
        /// </summary>
        [DataMember(Name = "ICS")]
        public string Ics { get; set; }
    }
}
