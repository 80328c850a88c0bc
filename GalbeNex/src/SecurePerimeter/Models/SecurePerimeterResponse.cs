/*
 * Base for response models that stores a status code in the inherited StatusCode, set to 200 when
 * built without an argument.
 */
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    [DataContract]
    public class SecurePerimeterResponse : BaseModel
    {
        public SecurePerimeterResponse(int statusCode)
        {
            this.StatusCode = statusCode;
        }
        public SecurePerimeterResponse()
        {
            this.StatusCode = 200;
        }
    }
}
