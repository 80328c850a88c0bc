/*
 * Data contracts for a token reply: the access token, its expires_in lifetime and a nested "scope"
 * object whose "app" key lands in AuthScope.App.
 */
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{

    [DataContract]
    public class AppAccessTokenResponse : SecurePerimeterResponse
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        [DataMember(Name = "scope")]
        public AuthScope Scope { get; set; }
    }

    [DataContract]
    public class AuthScope
    {
        [DataMember(Name = "app")]
        public string App { get; set; }
    }
}
