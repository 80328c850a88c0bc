/*
 * Holds an OAuth access token, its expires_in value and the Scope it was granted for, mapped by
 * snake_case keys.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class OauthToken
    {
        [DataMember(Name = "access_token")]
        public String Access_token { get; set; }

        [DataMember(Name = "expires_in")]
        public int Expires_in { get; set; }

        [DataMember(Name = "scope")]
        public Scope Scope { get; set; }
    }
}
