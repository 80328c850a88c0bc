using System.Linq;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// This holds the Application access information used while 
    /// sending access request.
    /// </summary>
    [DataContract]
    public class AppAccessTokenRequest : SecurePerimeterResponse
    {
        /// <summary>
        /// Grant type is set to client_credentials as 
        /// the access token required is for the application.
        /// </summary>
        [DataMember(Name = "grant_type")]
        public string GrantType { get; set; }

        /// <summary>
        /// Client Id obtained from Seldanix for making calls to the API
        /// </summary>
        [DataMember(Name = "client_id")]
        public string ClientId { get; set; }

        /// <summary>
        /// Client password obtained from Seldanix for making calls to the API
        /// </summary>
        [DataMember(Name = "client_secret")]
        public string ClientSecret { get; set; }

        /// <summary>
        /// Grant type for an app-level token, which needs no user credentials.
        /// </summary>
        public AppAccessTokenRequest()
        {
            this.GrantType = "client_credentials";
        }
    }
}
