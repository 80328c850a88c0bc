/*
 * Response holding a user's personal meeting settings: the advanced options object plus the
 * passcode and isLargeMeeting flags.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class PersonalMeetingSettings : SecurePerimeterResponse
    {
        /// <summary>
        /// DataContractSerializer does not run constructors when deserializing, so this default
        /// object applies only to instances built in code.
        /// </summary>
        public PersonalMeetingSettings()
        {
            this.AdvancedMeetingOptions = new PersonalMeetingAdvancedMeetingOptions();
        }

        [DataMember(Name = "advancedMeetingOptions")]
        public PersonalMeetingAdvancedMeetingOptions AdvancedMeetingOptions { get; set; }

        [DataMember(Name="addAttendeePasscode")]
        public bool AddAttendeePasscode { get; set; }

        [DataMember(Name="isLargeMeeting")]
        public bool QuietMode { get; set; }
    }
}
