namespace GalbeNex.SecurePerimeter.Models
{
    /// <summary>
    /// Pairs a Delegator with an active flag. Like Delegator, it has no DataContract.
    /// </summary>
    public class DelegatorInfo
    {
        public DelegatorInfo() { }

        public bool active { get; set; }

        public Delegator delegator { get; set; }
    }
}
