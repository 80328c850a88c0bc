using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Tells the client how the user signs in. The authentication type is carried as the enum name
    /// under "authenticationType".
    /// </summary>
    [DataContract]
    public class UserSecurityProfile : SecurePerimeterResponse
    {
        #region authenticationType converter

        /// <summary>
        /// String representation of user authentication type.
        /// </summary>
        [DataMember(Name = "authenticationType")]
        private string AuthenticationTypeString
        {
            // A null or unrecognised type from the server aborts deserialization of the whole
            // profile.
            get { return Enum.GetName(typeof(AuthenticationType), AuthenticationType); }
            set { AuthenticationType = (AuthenticationType)Enum.Parse(typeof(AuthenticationType), value); }
        }
        #endregion
      
        /// <summary>
        /// Gets or sets Authentication type
        /// </summary>
        public AuthenticationType AuthenticationType { get; set; }

        /// <summary>
        /// Gets or sets enterprise id
        /// </summary>
        [DataMember(Name = "enterpriseId")]
        public long EnterpriseId { get; set; }

        /// <summary>
        /// Gets or set IDP URL
        /// </summary>
        [DataMember(Name = "idpURL")]
        public string IdpUrl { get; set; }
    }
}
