using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Root of every model. StatusCode has no DataMember, so it is never read from or written to
    /// JSON; it only carries HTTP status locally.
    /// </summary>
    [DataContract]
    public abstract class BaseModel
    {
        /// <summary>
        /// Gets or Sets StatusCode
        /// </summary>
        public int StatusCode { get; set; }
    }
}
