namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Whether recording and chat are available to the user.
    /// </summary>
    [DataContract]
    public class UserRecordingInfo : SecurePerimeterResponse
    {
        [DataMember(Name = "recordingStatus")]
        public bool RecordingStatus { get; set; }

        [DataMember(Name = "chatMessaging")]
        public bool ChatMessaging { get; set; }
    }
}
