/*
 * Holds five on/off flags read from JSON by Newtonsoft.Json, each bound to the key in its
 * attribute; a key missing from the input leaves its flag false.
 */
using Newtonsoft.Json;

namespace GalbeNex.SecurePerimeter.Models.DelegatorDetails
{
    public class Editability
    {
        [JsonProperty("moderatorLess")]
        public bool ModeratorLess { get; set; }

        [JsonProperty("videoBestFit")]
        public bool VideoBestFit { get; set; }

        [JsonProperty("disallowChat")]
        public bool DisallowChat { get; set; }

        [JsonProperty("muteParticipantsOnEntry")]
        public bool MuteParticipantsOnEntry { get; set; }

        [JsonProperty("showAllParticipantsInIcs")]
        public bool ShowAllParticipantsInIcs { get; set; }
    }
}
