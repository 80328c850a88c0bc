/*
 * Request body for a client credentials token grant, written as grant_type, client_id and
 * client_secret; the constructor presets the grant type, so callers supply only the client values.
 */
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{
    [DataContract]
    public class AppAccessTokenRequest : SecurePerimeterResponse
    {
        [DataMember(Name = "grant_type")]
        public string GrantType { get; set; }

        [DataMember(Name = "client_id")]
        public string ClientId { get; set; }

        [DataMember(Name = "client_secret")]
        public string ClientSecret { get; set; }

        public AppAccessTokenRequest()
        {
            GrantType = "client_credentials";
        }
    }
}
