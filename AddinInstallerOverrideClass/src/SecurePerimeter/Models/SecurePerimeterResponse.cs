/*
 * Base for request and response models that keeps a status code, set to 200 when the constructor
 * gets none.
 */
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{
    [DataContract]
    public class SecurePerimeterResponse : BaseModel
    {
        public SecurePerimeterResponse(int statusCode)
        {
            StatusCode = statusCode;
        }
        public SecurePerimeterResponse()
        {
            StatusCode = 200;
        }
    }
}
