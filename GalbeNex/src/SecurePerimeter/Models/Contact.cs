namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The contact section of the aggregate reply; no member of it is read.
    /// </summary>
    [DataContract]
    public class Contact
    {
    }
}
