/*
 * Models a user response as a status code plus a UserInfo body holding profile, preference and
 * account fields. No member sets EmitDefaultValue, so serialization writes nulls, zeros and false
 * values. On deserialization, any key missing from the payload leaves its member at the default.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    [DataContract]
    public class User
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "body")]
        public UserInfo UserInfo { get; set; }
    }

    [DataContract]
    public class UserInfo
    {
        [DataMember(Name = "id")]
        public int Id { get; set; }

        [DataMember(Name = "username")]
        public string Username { get; set; }

        [DataMember(Name = "firstName")]
        public string FirstName { get; set; }

        [DataMember(Name = "lastName")]
        public string LastName { get; set; }

        [DataMember(Name = "emailId")]
        public string EmailId { get; set; }

        [DataMember(Name = "company")]
        public string Company { get; set; }

        [DataMember(Name = "middleName")]
        public string MiddleName { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "phone")]
        public string Phone { get; set; }

        [DataMember(Name = "profilePicture")]
        public string ProfilePicture { get; set; }

        [DataMember(Name = "timezone")]
        public string Timezone { get; set; }

        [DataMember(Name = "timeFormat")]
        public int TimeFormat { get; set; }
   
        [DataMember(Name = "language")]
        public string Language { get; set; }

        [DataMember(Name = "skypeId")]
        public object SkypeId { get; set; }

        [DataMember(Name = "gtalkId")]
        public object GtalkId { get; set; }

        [DataMember(Name = "defaultEndpoint")]
        public string DefaultEndpoint { get; set; }

        [DataMember(Name = "marketoId")]
        public int MarketoId { get; set; }

        [DataMember(Name = "optOutOffers")]
        public bool OptOutOffers { get; set; }

        [DataMember(Name = "optOutNews")]
        public bool OptOutNews { get; set; }

        [DataMember(Name = "geoInfo")]
        public string GeoInfo { get; set; }

        [DataMember(Name = "howDidYouHear")]
        public string HowDidYouHear { get; set; }

        [DataMember(Name = "linkedinProfileUrl")]
        public string LinkedinProfileUrl { get; set; }

        /// <summary>
        /// LastLogin and DateJoined are 64-bit integers, so large numeric values from the payload
        /// fit, and a missing key leaves them at 0.
        /// </summary>
        [DataMember(Name = "lastLogin")]
        public long LastLogin { get; set; }

        [DataMember(Name = "dateJoined")]
        public long DateJoined { get; set; }

        /// <summary>
        /// The payload key is channel_id and comes from the DataMember name, not the C# name, so
        /// renaming the property leaves the payload unchanged while changing Name changes the key.
        /// </summary>
        [DataMember(Name = "channel_id")]
        public int Channel_id { get; set; }
    }
}
