/*
 * Root of all models; StatusCode has no DataMember, so serialization skips it.
 */
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{
    [DataContract]
    public abstract class BaseModel
    {
        public int StatusCode { get; set; }
    }
}
