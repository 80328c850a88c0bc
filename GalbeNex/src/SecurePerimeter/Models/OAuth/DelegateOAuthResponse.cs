using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// Token granted for acting on a delegator's behalf; ExpiresIn is in seconds.
    /// </summary>
    [DataContract]
    public class DelegateOAuthResponse : SecurePerimeterResponse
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
    }
}
