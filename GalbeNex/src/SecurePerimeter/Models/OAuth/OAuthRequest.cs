using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// Password-grant login body.
    /// </summary>
    [DataContract]
    public class OAuthRequest : SecurePerimeterResponse
    {
        /// <summary>
        /// Grant type is set to Password as we will be using user 
        /// credentials for communicating with the API.
        /// </summary>
        [DataMember(Name = "grant_type")]
        public string GrantType { get; set; }

        /// <summary>
        /// Login Id of the valid user.
        /// </summary>
        [DataMember(Name = "username")]
        public string UserName { get; set; }

        /// <summary>
        /// Password of the valid user.
        /// </summary>
        [DataMember(Name = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Access type; "get_refresh_token" asks for a refresh token with the access token.
        /// </summary>
        [DataMember(Name = "access_type")]
        public string access_type { get; set; }

        /// <summary>
        /// Initializes the property grantType that will be creating a password based 
        /// OAuth Access Token.
        /// </summary>
        public OAuthRequest()
        {
            // Defaults for password login with a refresh token requested; callers set only the
            // user name and password.
            this.GrantType = "password";
            // Requests a refresh token, which is then read back from OAuthResponse.refresh_token.
            this.access_type = "get_refresh_token";
        }
    }
}
