using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// This defines the output model for the Oauth access key
    /// in addition to the response status of the request.
    /// </summary>
    [DataContract]
    public class OAuthResponse : SecurePerimeterResponse
    {
        /// <summary>
        /// An access token to be sent with every request of the hosted
        /// App to authenticate the user.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// The amount of time in seconds the access token will be valid.
        /// Been a week till now.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Scope of the user with name and other details.
        /// </summary>
        [DataMember(Name = "scope")]
        public Scope Scope { get; set; }

        /// <summary>
        /// Refresh token added in response model
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string refresh_token { get; set; }
    }
}
