/*
 * Maps a user profile JSON object onto typed properties through Newtonsoft.Json, one property per
 * key named in its JsonProperty attribute. Keys absent from the input leave strings and
 * object-typed fields null and numbers zero, so a reader cannot tell a missing value from a real
 * zero.
 */
using Newtonsoft.Json;

namespace GalbeNex.SecurePerimeter.Models.DelegatorDetails
{
    public class Profile
    {
        /// <summary>
        /// A JSON null for this or any other int, long or bool field makes deserialization fail,
        /// because these value types cannot hold null.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("emailId")]
        public string EmailId { get; set; }

        [JsonProperty("company")]
        public string Company { get; set; }

        [JsonProperty("middleName")]
        public string MiddleName { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("profilePicture")]
        public string ProfilePicture { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("timeFormat")]
        public int TimeFormat { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// Typed object so any JSON value, null included, is accepted here and in the other
        /// object-typed fields; Newtonsoft.Json hands back a primitive or JToken that callers must
        /// inspect.
        /// </summary>
        [JsonProperty("skypeId")]
        public object SkypeId { get; set; }

        [JsonProperty("gtalkId")]
        public object GtalkId { get; set; }

        [JsonProperty("defaultEndpoint")]
        public string DefaultEndpoint { get; set; }

        [JsonProperty("passwordChangeRequired")]
        public bool PasswordChangeRequired { get; set; }

        [JsonProperty("marketoId")]
        public int MarketoId { get; set; }

        [JsonProperty("optOutOffers")]
        public bool OptOutOffers { get; set; }

        [JsonProperty("optOutNews")]
        public bool OptOutNews { get; set; }

        [JsonProperty("geoInfo")]
        public string GeoInfo { get; set; }

        [JsonProperty("howDidYouHear")]
        public string HowDidYouHear { get; set; }

        [JsonProperty("sfdcToken")]
        public object SfdcToken { get; set; }

        [JsonProperty("linkedinProfileUrl")]
        public object LinkedinProfileUrl { get; set; }

        /// <summary>
        /// Kept as a raw 64-bit number; no conversion to a date happens here.
        /// </summary>
        [JsonProperty("lastLogin")]
        public long LastLogin { get; set; }

        [JsonProperty("dateJoined")]
        public long DateJoined { get; set; }

        [JsonProperty("jid")]
        public object Jid { get; set; }

        [JsonProperty("primaryPhone")]
        public object PrimaryPhone { get; set; }

        /// <summary>
        /// The only snake_case key here; renaming it to match the others would stop it binding.
        /// </summary>
        [JsonProperty("channel_id")]
        public int ChannelId { get; set; }
    }
}
