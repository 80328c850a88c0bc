/*
 * Newtonsoft.Json classes that map a delegator-details response: DelegatorDetails adds an Active
 * flag and a Delegator, which nests a Profile, group names, Feature entries, a Room and a URL.
 * Each property is bound by JsonProperty to an exact camelCase key, so renaming a C# property does
 * not change its JSON name. Keys missing from the payload leave the property at its default: null
 * for strings, arrays and objects, false for bools and 0 for ints.
 */
using Newtonsoft.Json;
namespace GalbeNex.SecurePerimeter.Models.DelegatorDetails
{
    public class Room
    {
        /// <summary>
        /// Kept as a string, so the value is not parsed or range-checked as a number during
        /// deserialization.
        /// </summary>
        [JsonProperty("numericId")]
        public string NumericId { get; set; }

        [JsonProperty("originPopId")]
        public int OriginPopId { get; set; }

        [JsonProperty("isLargeMeeting")]
        public bool IsLargeMeeting { get; set; }

        [JsonProperty("showVideoAnimations")]
        public bool ShowVideoAnimations { get; set; }

        [JsonProperty("backgroundImage")]
        public string BackgroundImage { get; set; }

        [JsonProperty("isModeratorLess")]
        public bool IsModeratorLess { get; set; }

        [JsonProperty("welcomeMessage")]
        public string WelcomeMessage { get; set; }

        [JsonProperty("disallowChat")]
        public bool DisallowChat { get; set; }

        [JsonProperty("encryptionType")]
        public string EncryptionType { get; set; }

        [JsonProperty("showAllParticipantsInIcs")]
        public bool ShowAllParticipantsInIcs { get; set; }

        [JsonProperty("participantPasscode")]
        public string ParticipantPasscode { get; set; }

        [JsonProperty("publishMeeting")]
        public bool PublishMeeting { get; set; }

        [JsonProperty("videoBestFit")]
        public bool VideoBestFit { get; set; }

        [JsonProperty("editability")]
        public Editability Editability { get; set; }

        [JsonProperty("idleTimeout")]
        public int IdleTimeout { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("muteParticipantsOnEntry")]
        public bool MuteParticipantsOnEntry { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET stores whatever token arrives: a boxed primitive such as
        /// bool or long, a JObject or JArray, or null. Callers must check the runtime type before
        /// using it.
        /// </summary>
        [JsonProperty("allow720p")]
        public object Allow720p { get; set; }

        /// <summary>
        /// A JSON null or a number outside the Int32 range here makes Json.NET throw during
        /// deserialization, because int is not nullable. The same applies to the other int
        /// properties.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("personalMeetingUUId")]
        public string PersonalMeetingUUId { get; set; }

        [JsonProperty("defaultLayout")]
        public string DefaultLayout { get; set; }

        [JsonProperty("playAudioAlerts")]
        public bool PlayAudioAlerts { get; set; }

        [JsonProperty("personalMeetingId")]
        public int PersonalMeetingId { get; set; }

        [JsonProperty("moderatorPasscode")]
        public string ModeratorPasscode { get; set; }
    }

    public class Delegator
    {
        [JsonProperty("profile")]
        public Profile Profile { get; set; }

        /// <summary>
        /// A missing "groups" key leaves this null rather than an empty array, so callers should
        /// check for null before iterating.
        /// </summary>
        [JsonProperty("groups")]
        public string[] Groups { get; set; }

        [JsonProperty("features")]
        public Feature[] Features { get; set; }

        [JsonProperty("room")]
        public Room Room { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    public class DelegatorDetails : SecurePerimeterResponse
    {
        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("delegator")]
        public Delegator Delegator { get; set; }
    }
}
