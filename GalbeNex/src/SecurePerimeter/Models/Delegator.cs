/*
 * Plain model of a delegator with an id, names, email and url, using lowercase property names and
 * no data-contract attributes.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    public class Delegator
    {
        public Delegator() { }

        public int id { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string emailId { get; set; }

        public string url { get; set; }
    }
}
