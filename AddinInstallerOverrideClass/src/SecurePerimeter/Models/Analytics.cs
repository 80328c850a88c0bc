/*
 * Builds one analytics event as a data contract. The constructor fills the app name, the first
 * non-empty network physical address, a new session GUID per instance, a UTC timestamp and an
 * EventData holding the time zone and locale. Callers set EventName and the remaining data fields
 * before serializing.
 */
using AddinInstallerOverrideClass.Utils;
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{
    [DataContract]
    public class Analytics : SecurePerimeterResponse
    {
        public Analytics()
        {
            AppName = "arrow";
            ComputerId = DataHelper.GetMACAddress();
            SessionId = DataHelper.GetNewGuid();
            TimeStamp = DataHelper.GetCurrentTimeStamp();
            EventData = new EventData();
        }

        /// <summary>
        /// With EmitDefaultValue false, a null event name leaves the "event" key out of the JSON
        /// entirely.
        /// </summary>
        [DataMember(Name = "event", EmitDefaultValue = false)]
        public string EventName { get; set; }

        [DataMember(Name = "appName", EmitDefaultValue = false)]
        public string AppName { get; set; }

        [DataMember(Name = "cid", EmitDefaultValue = false)]
        public string ComputerId { get; set; }

        [DataMember(Name = "sid", EmitDefaultValue = false)]
        public string SessionId { get; set; }

        [DataMember(Name = "timestamp", EmitDefaultValue = false)]
        public string TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public EventData EventData { get; set; }
    }
}
