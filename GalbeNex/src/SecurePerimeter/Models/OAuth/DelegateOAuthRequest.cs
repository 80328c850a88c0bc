using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.Oauth
{
    /// <summary>
    /// Body of the delegation token request. It derives from the response type only to inherit the
    /// StatusCode member.
    /// </summary>
    [DataContract]
    public class DelegateOAuthRequest : SecurePerimeterResponse
    {
        /// <summary>
        /// Grant Type is used here to refer the type of the authentication
        /// and to return a access token with that type. A grant type of "user_delegation"
        /// is mentioned here as we are trying to retrieve a Access Token
        /// with user_delegation type.
        /// </summary>
        [DataMember(Name = "grant_type")]
        public string GrantType { get; set; }

        /// <summary>
        /// Delegator Id whose profile details will be displayed 
        /// in the profile page with the hosted Seldanix App
        /// </summary>
        [DataMember(Name = "delegator_id")]
        public long DelegatorID { get; set; }

        /// <summary>
        /// The Access token that gave Read/Write 
        /// access to the user scheduled meetings.
        /// </summary>
        [DataMember(Name = "delegate_token")]
        public string DelegateToken { get; set; }

        /// <summary>
        /// Intializes the instance and sets the Grant type to user_delegation
        /// </summary>
        public DelegateOAuthRequest()
        {
            // Fixed grant type the service expects for delegation; leave it unchanged unless the
            // server contract changes.
            GrantType = "user_delegation";
        }
    }
}
