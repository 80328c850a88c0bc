/*
 * Holds the payload of an analytics event as a JSON data contract. The constructor fills the time
 * zone from DataHelper and the locale from the current culture. All other fields stay unset until
 * a caller fills them. Every member uses EmitDefaultValue false, so null strings and false
 * booleans are left out of the serialized object, and the receiver sees only what was set.
 */
using AddinInstallerOverrideClass.Utils;
using System.Globalization;
using System.Runtime.Serialization;

namespace AddinInstallerOverrideClass.SecurePerimeter.Models
{
    [DataContract]
    public class EventData
    {
        public EventData()
        {
            // GetCurrentTimeZone returns null if reading the zone throws; the "timeZone" key is
            // then omitted rather than sent empty.
            TimeZone = DataHelper.GetCurrentTimeZone();
            // The culture name, such as en-US, is captured once at construction, so a later change
            // to the thread culture does not reach this event.
            Locale = CultureInfo.CurrentCulture.Name;
        }

        [DataMember(Name = "timeZone", EmitDefaultValue = false)]
        public string TimeZone { get; set; }

        [DataMember(Name = "locale", EmitDefaultValue = false)]
        public string Locale { get; set; }

        [DataMember(Name = "version", EmitDefaultValue = false)]
        public string Version { get; set; }

        [DataMember(Name = "userId", EmitDefaultValue = false)]
        public string UserId { get; set; }

        [DataMember(Name = "cmdSwitch", EmitDefaultValue = false)]
        public string CmdSwitch { get; set; }

        [DataMember(Name = "packageType", EmitDefaultValue = false)]
        public string PackageType { get; set; }

        [DataMember(Name = "whatsnewShown", EmitDefaultValue = false)]
        public string WhatsNewShown { get; set; }

        [DataMember(Name = "upgradedFrom", EmitDefaultValue = false)]
        public string UpgradedFrom { get; set; }

        [DataMember(Name = "windowsVersion", EmitDefaultValue = false)]
        public string WindowsVersion { get; set; }

        [DataMember(Name = "windowsBitness", EmitDefaultValue = false)]
        public string WindowsBitness { get; set; }

        /// <summary>
        /// The installed flags are strings rather than booleans, so whatever text the caller
        /// assigns is sent as is, and a text value of false is still emitted.
        /// </summary>
        [DataMember(Name = "dotnetInstalled", EmitDefaultValue = false)]
        public string DotNetInstalled { get; set; }

        [DataMember(Name = "vstoInstalled", EmitDefaultValue = false)]
        public string VstoInstalled { get; set; }

        [DataMember(Name = "outlookInstalled", EmitDefaultValue = false)]
        public string OutlookInstalled { get; set; }

        [DataMember(Name = "isAdmin", EmitDefaultValue = false)]
        public string IsAdmin { get; set; }

        [DataMember(Name = "existingVersion", EmitDefaultValue = false)]
        public string ExistingVersion { get; set; }

        [DataMember(Name = "authType", EmitDefaultValue = false)]
        public string AuthType { get; set; }

        [DataMember(Name = "userName", EmitDefaultValue = false)]
        public string UserName { get; set; }

        [DataMember(Name = "enterpriseId", EmitDefaultValue = false)]
        public string EnterpriseId { get; set; }

        /// <summary>
        /// ErrorStatus and ErrorInfo are separate keys; either can be set alone, and any left null
        /// is dropped from the payload.
        /// </summary>
        [DataMember(Name = "errorStatus", EmitDefaultValue = false)]
        public string ErrorStatus { get; set; }

        [DataMember(Name = "idpURL", EmitDefaultValue = false)]
        public string IdpURL { get; set; }

        [DataMember(Name = "windowsServicePack", EmitDefaultValue = false)]
        public string WindowsServicePack { get; set; }

        [DataMember(Name = "outlookVersion", EmitDefaultValue = false)]
        public string OutlookVersion { get; set; }

        [DataMember(Name = "isWordInstalled", EmitDefaultValue = false)]
        public string IsWordInstalled { get; set; }

        /// <summary>
        /// The Outlook time zone and locale are kept apart from the machine-level TimeZone and
        /// Locale above, which the constructor fills. These Outlook values are set only by callers.
        /// </summary>
        [DataMember(Name = "outlookTimeZone", EmitDefaultValue = false)]
        public string OutlookTimeZone { get; set; }

        [DataMember(Name = "outlookLocale", EmitDefaultValue = false)]
        public string OutlookLocale { get; set; }

        [DataMember(Name = "outlookBitness", EmitDefaultValue = false)]
        public string OutlookBitness { get; set; }

        /// <summary>
        /// IsPerMachine, IsPerUser and IsUpgrade are booleans with EmitDefaultValue false, so each
        /// key appears only when its value is true. A false value and an unset value look the same
        /// to the receiver.
        /// </summary>
        [DataMember(Name = "isPerMachine", EmitDefaultValue = false)]
        public bool IsPerMachine { get; set; }

        [DataMember(Name = "isPerUser", EmitDefaultValue = false)]
        public bool IsPerUser { get; set; }

        [DataMember(Name = "proxyEnabled", EmitDefaultValue = false)]
        public string ProxyEnabled { get; set; }

        [DataMember(Name = "errorInfo", EmitDefaultValue = false)]
        public string ErrorInfo { get; set; }

        [DataMember(Name = "isUpgrade", EmitDefaultValue = false)]
        public bool IsUpgrade { get; set; }
    }
}
