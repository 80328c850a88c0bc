namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The user's billing state. BillingStatus is compared with the BillingStatus enum's names.
    /// </summary>
    [DataContract]
    public class UserBillingInfo : SecurePerimeterResponse
    {
        [DataMember(Name = "billingStatus")]
        public string BillingStatus { get; set; }

        [DataMember(Name = "largeMeetingsEnabled")]
        public bool LargeMeetingsEnabled { get; set; }
    }
}
