using System.Linq;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// Model class to received the access token and refresh token from seldanix
    /// </summary>
    [DataContract]
    class OauthRequestRT : SecurePerimeterResponse
    {
        /// <summary>
        /// Lower-case property names mirror the wire keys. The class is internal, so it is only
        /// usable inside this assembly.
        /// </summary>
        [DataMember(Name = "grant_type")]
        public string grant_type { get; set; }
        
        /// <summary>
        /// Refresh token exchanged for a new access token.
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string refresh_token { get; set; }
    }
}
