using System;
using System.Linq;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Repeat rule of a meeting. The three enum fields travel as member names, and each string
    /// setter throws on names the enum lacks.
    /// </summary>
    [DataContract]
    public class RecurrencePattern
    {
        #region recurrenceType converter

        /// <summary>
        /// String representation of the recurence type.
        /// </summary>
        [DataMember(Name = "recurrenceType")]
        private string RecurrenceTypeString
        {
            // A missing or empty "recurrenceType" makes Enum.Parse throw, so the server must
            // always send a valid name.
            get { return Enum.GetName(typeof(RecurrenceType), RecurrenceType); }
            set { RecurrenceType = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), value); }
        }
        #endregion
      
        /// <summary>
        /// The type of recurrence
        /// </summary>
        public RecurrenceType RecurrenceType { get; set; }

        /// <summary>
        /// EPoch instance for the end date of the recurrence
        /// Relevant for RecurrenceEndDate
        /// </summary>
        [DataMember(Name = "endDate")]
        public long? EndDate { get; set; }

        /// <summary>
        /// Count for the number of times the meeting will recur (including the first instance)
        /// Relevant for RecurrenceEndDate
        /// </summary>
        [DataMember(Name = "recurrenceCount")]
        public string RecurrenceCount { get; set; }

        /// <summary>
        /// The frequency of the recurrence. Represents:
        /// (1) every <i>frequency</i> days (daily recurrence)
        /// (2) every <i>frequency</i> weeks (weekly recurrence)
        /// (3) every <i>frequency</i> months (monthly, by day of month recurrence)
        /// (3) every <i>frequency * 3</i> months (monthly, by day of week recurrence)
        /// (4) every <i>frequency</i> years (monthly, by date recurrence)
        /// </summary>
        [DataMember(Name = "frequency")]
        public int Frequency { get; set; }

        /// <summary>
        /// When recurrence is Weekly, this is a bitmask to represent specific
        /// days for the meeting to recur. Read the Scheduler API user guide for more
        /// information on how to construct this value. 
        /// </summary>
        [DataMember(Name = "daysOfWeekMask")]
        public int DaysOfWeekMask { get; set; }

        /// <summary>
        /// When recurrence is Monthly by date, this is a number between 1 to 28
        /// representing the date of the month the meeting is supposed to recur.
        /// </summary>
        [DataMember(Name = "dayOfMonth")]
        public int DayOfMonth { get; set; }

        #region weekOfMonth converter

        /// <summary>
        /// String representation of week of month.
        /// </summary>
        [DataMember(Name = "weekOfMonth")]
        private string WeekOfMonthString
        {
            // Same round trip as recurrenceType. Default WeekOfMonth is the enum's zero member,
            // and its name is what gets emitted when unset.
            get { return Enum.GetName(typeof(WeekOfMonthType), WeekOfMonth); }
            set { WeekOfMonth = (WeekOfMonthType)Enum.Parse(typeof(WeekOfMonthType), value); }
        }
        #endregion
        
        /// <summary>
        /// When recurrence is Monthly by day of week, this is the week of month e.g. First,
        /// Second etc. It has to be accompanied by daysOfWeekMask and month.
        /// </summary>
        public WeekOfMonthType WeekOfMonth { get; set; }

        #region monthOfYear converter

        /// <summary>
        /// String representation of month of the year.
        /// </summary>
        [DataMember(Name = "monthOfYear")]
        private string monthOfYear
        {
            // The private property is named in lower case and the wire key comes from Name, so
            // renaming the property does not change the JSON.
            get { return Enum.GetName(typeof(MonthOfYearType), MonthOfYear); }
            set { MonthOfYear = (MonthOfYearType)Enum.Parse(typeof(MonthOfYearType), value); }
        }
        #endregion
        /// <summary>
        /// When recurrence is Yearly by date, this has the month of the year. 
        /// Used with dayOfMonth. This is useful for yearly meetings such as meeting
        /// to be held on Every January.
        /// </summary>
        public MonthOfYearType MonthOfYear { get; set; }
    }
}
