using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models.OAuth
{
    /// <summary>
    /// Class holding the Authentication scope of 
    /// the client requesting for an OAuth Token.
    /// </summary>
    [DataContract]
    public class AuthScope
    {
        /// <summary>
        /// Application Name for which the access token is been returned.
        /// </summary>
        [DataMember(Name = "app")]
        public string App { get; set; }
    }
}
