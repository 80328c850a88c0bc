using System.Linq;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// This holds the Response of the Access token for the application to 
    /// make calls to the API
    /// </summary>
    [DataContract]
    public class AppAccessTokenResponse : SecurePerimeterResponse
    {
        /// <summary>
        /// The application access token received from seldanix.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// The expiry time of the Access Token received.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Authentication scope of the application with details 
        /// about the name of the application.
        /// </summary>
        [DataMember(Name = "scope")]
        public AuthScope Scope { get; set; }
    }
}
