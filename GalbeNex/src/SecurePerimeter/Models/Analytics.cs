/*
 * Builds an analytics event payload for data-contract serialization. The outer Analytics object
 * carries the event's identity, and an inner EventData object carries context and event-specific
 * fields. Constructing an Analytics fills the identity fields from Globals and UIHelper and
 * creates a fresh EventData, whose own constructor reads time zone, culture, version, user and
 * enterprise values at that moment. Every member uses EmitDefaultValue = false, so null strings
 * and false booleans are left out of the serialized output. Only values a caller sets, or the
 * constructors fill, appear.
 */
using System;
using System.Runtime.Serialization;

namespace GalbeNex.SecurePerimeter.Models
{
    [DataContract]
    public class Analytics : SecurePerimeterResponse
    {
        /// <summary>
        /// Values are read once, at construction, so changing Globals afterwards does not alter an
        /// instance that already exists.
        /// </summary>
        public Analytics()
        {
            this.AppName = "arrow";
            // When Globals.computerId is null, the MAC address from UIHelper is used instead; the
            // fallback is kept only on this instance and is not written back to Globals.
            this.ComputerId = Globals.computerId == null ? UIHelper.GetMACAddress() : Globals.computerId;
            // While Globals.sessionId is null, each new Analytics gets its own GUID from UIHelper,
            // so two events built in that state carry different session ids.
            this.SessionId = Globals.sessionId == null ? UIHelper.GetNewGuid() : Globals.sessionId;
            // The timestamp is taken as a string from UIHelper at construction, not at
            // serialization, so an event built early and sent later keeps the time it was built.
            this.TimeStamp = UIHelper.GetCurrentTimeStamp();
            // Creating EventData here means the data member is never null on a newly built event
            // and already holds its context fields.
            this.EventData = new EventData();
        }

        /// <summary>
        /// EventName has no default, so if nothing sets it the event key is left out of the output.
        /// </summary>
        [DataMember(Name = "event", EmitDefaultValue = false)]
        public String EventName { get; set; }

        [DataMember(Name = "appName", EmitDefaultValue = false)]
        public String AppName { get; set; }

        [DataMember(Name = "cid", EmitDefaultValue = false)]
        public String ComputerId { get; set; }

        [DataMember(Name = "sid", EmitDefaultValue = false)]
        public String SessionId { get; set; }

        [DataMember(Name = "timestamp", EmitDefaultValue = false)]
        public String TimeStamp { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public EventData EventData { get; set; }
    }

    /// <summary>
    /// Property bag sent as the data member of Analytics. Only the context fields set in its
    /// constructor are filled automatically; the rest stay null or false unless a caller sets them.
    /// </summary>
    [DataContract]
    public class EventData
    {
        public EventData()
        {
            this.TimeZone = UIHelper.GetCurrentTimeZone();
            // Uses the culture name of the thread that builds the object; for example, a thread
            // running with the en-US culture yields en-US.
            this.Locale = System.Globalization.CultureInfo.CurrentCulture.Name;
            // When RALSATIXSettings is null, Version stays null and the version key is dropped
            // from the output rather than written as null.
            this.Version = Globals.RALSATIXSettings == null ? null : Globals.RALSATIXSettings.AssemblyVersion;
            this.UserId = Globals.userId;
            this.EnterpriseId = Globals.enterpriseId;
            this.UserName = Globals.userName;
            this.EnterpriseName = Globals.enterpriseName;
            // Any result of isPerMachineInstall other than true, including false, maps to PerUser,
            // so this constructor sets one of the two strings every time.
            this.PackageType = UIHelper.isPerMachineInstall() == true ? "PerMachine" : "PerUser";
            // AuthType is copied from the settings Profile; like Version, it is null and omitted
            // when the settings object is null.
            this.AuthType = Globals.RALSATIXSettings == null ? null : Globals.RALSATIXSettings.Profile;
        }

        [DataMember(Name="timeZone", EmitDefaultValue = false)]
        public String TimeZone { get; set; }

        [DataMember(Name="locale", EmitDefaultValue = false)]
        public String Locale { get; set; }

        [DataMember(Name="version", EmitDefaultValue = false)]
        public String Version { get; set; }

        [DataMember(Name="userId", EmitDefaultValue = false)]
        public string UserId { get; set; }

        [DataMember(Name="cmdSwitch", EmitDefaultValue = false)]
        public string CmdSwitch { get; set; }

        [DataMember(Name="packageType", EmitDefaultValue = false)]
        public string PackageType { get; set; }

        [DataMember(Name = "whatsnewShown", EmitDefaultValue = false)]
        public string WhatsNewShown { get; set; }

        [DataMember(Name = "upgradedFrom", EmitDefaultValue = false)]
        public string UpgradedFrom { get; set; }

        [DataMember(Name = "windowsVersion", EmitDefaultValue = false)]
        public string WindowsVersion { get; set; }

        [DataMember(Name = "windowsBitness", EmitDefaultValue = false)]
        public string WindowsBitness { get; set; }

        [DataMember(Name="dotnetInstalled", EmitDefaultValue = false)]
        public string DotNetInstalled { get; set; }

        [DataMember(Name="vstoInstalled", EmitDefaultValue = false)]
        public string VstoInstalled { get; set;  }

        [DataMember(Name = "outlookInstalled", EmitDefaultValue = false)]
        public String OutlookInstalled { get; set; }

        [DataMember(Name="isAdmin", EmitDefaultValue = false)]
        public string IsAdmin { get; set; }

        [DataMember(Name="existingVersion", EmitDefaultValue = false)]
        public string ExistingVersion { get; set; }

        [DataMember(Name="authType", EmitDefaultValue = false)]
        public string AuthType { get; set; }

        [DataMember(Name="userName", EmitDefaultValue = false)]
        public string UserName { get; set; }

        [DataMember(Name="enterpriseId", EmitDefaultValue = false)]
        public string EnterpriseId { get; set; }

        [DataMember(Name="errorStatus", EmitDefaultValue = false)]
        public string ErrorStatus { get; set; }

        [DataMember(Name="idpURL", EmitDefaultValue = false)]
        public string IdpURL { get; set; }

        [DataMember(Name="meetingTitle", EmitDefaultValue = false)]
        public string MeetingTitle { get; set; }

        [DataMember(Name="startTime", EmitDefaultValue = false)]
        public string StartTime { get; set; }

        [DataMember(Name="endTime", EmitDefaultValue = false)]
        public string EndTime { get; set; }

        [DataMember(Name="recurrencePattern", EmitDefaultValue = false)]
        public string RecurrencePattern { get; set; }

        /// <summary>
        /// Booleans with EmitDefaultValue = false are written only when true, so a false
        /// IsAttachment and the other false flags below never appear in the payload, and a reader
        /// sees the key missing rather than false.
        /// </summary>
        [DataMember(Name="isAttachment", EmitDefaultValue = false)]
        public bool IsAttachment { get; set; }

        [DataMember(Name = "moderatorLess", EmitDefaultValue = false)]
        public bool ModeratorLess { get; set; }

        [DataMember(Name="encryptMeeting", EmitDefaultValue = false)]
        public string EncryptMeeting { get; set; }

        [DataMember(Name = "cropVideo", EmitDefaultValue = false)]
        public Boolean CropVideo { get; set; }

        [DataMember(Name="disableChat", EmitDefaultValue = false)]
        public bool DisableChat { get; set; }

        [DataMember(Name="muteOnEntry", EmitDefaultValue = false)]
        public bool MuteOnEntry { get; set; }

        [DataMember(Name="silentEntry", EmitDefaultValue = false)]
        public bool SilentEntry { get; set; }

        [DataMember(Name="autoRecording", EmitDefaultValue = false)]
        public bool AutoRecording { get; set; }

        [DataMember(Name="requirePasscode", EmitDefaultValue = false)]
        public bool RequirePasscode { get; set; }

        [DataMember(Name="errorInfo", EmitDefaultValue = false)]
        public string ErrorInfo { get; set; }

        [DataMember(Name="timeTaken", EmitDefaultValue = false)]
        public string TimeTaken { get; set; }

        [DataMember(Name="sent", EmitDefaultValue = false)]
        public bool Sent { get; set; }

        [DataMember(Name="saved", EmitDefaultValue = false)]
        public bool Saved { get; set; }

        [DataMember(Name="meetingSwitch", EmitDefaultValue = false)]
        public string MeetingSwitch { get; set; }

        [DataMember(Name="isPersonalMeeting", EmitDefaultValue = false)]
        public bool IsPersonalMeeting { get; set; }

        [DataMember(Name="meetingId", EmitDefaultValue = false)]
        public string MeetingId { get; set; }

        [DataMember(Name="launchInstance", EmitDefaultValue = false)]
        public String LaunchInstance { get; set; }

        [DataMember(Name="windowsServicePack", EmitDefaultValue = false)]
        public string WindowsServicePack { get; set; }

        [DataMember(Name="outlookVersion", EmitDefaultValue = false)]
        public string OutlookVersion { get; set; }

        [DataMember(Name = "outlookServicePack", EmitDefaultValue = false)]
        public string OutlookServicePack { get; set; }

        [DataMember(Name="isWordInstalled", EmitDefaultValue = false)]
        public string IsWordInstalled { get; set; }

        [DataMember(Name="outlookTimeZone", EmitDefaultValue = false)]
        public string OutlookTimeZone { get; set; }

        [DataMember(Name="outlookLocale", EmitDefaultValue = false)]
        public string OutlookLocale { get; set; }

        [DataMember(Name="outlookBitness", EmitDefaultValue = false)]
        public string OutlookBitness { get; set; }

        /// <summary>
        /// IsPerMachine and IsPerUser are separate flags, unlike PackageType, and because false is
        /// omitted a payload may carry either, both or neither of them.
        /// </summary>
        [DataMember(Name="isPerMachine", EmitDefaultValue = false)]
        public bool IsPerMachine { get; set; }

        [DataMember(Name="isPerUser", EmitDefaultValue = false)]
        public bool IsPerUser { get; set; }

        [DataMember(Name="isEXE", EmitDefaultValue = false)]
        public bool IsEXE { get; set; }

        [DataMember(Name="proxyEnabled", EmitDefaultValue = false)]
        public string ProxyEnabled { get; set; }
        
        /// <summary>
        /// Counts such as NoOfAddins, NoOfAccounts and DelegatorCount are strings, so a count set
        /// to "0" is still written, while an unset count is omitted.
        /// </summary>
        [DataMember(Name="noOfAddins", EmitDefaultValue = false)]
        public string NoOfAddins { get; set; }

        [DataMember(Name="addIns", EmitDefaultValue = false)]
        public string AddIns { get; set; }

        [DataMember(Name="accountType", EmitDefaultValue = false)]
        public String AccountType { get; set; }

        [DataMember(Name="exchangeVersion", EmitDefaultValue = false)]
        public string ExchangeVersion { get; set; }

        [DataMember(Name="noOfAccounts", EmitDefaultValue = false)]
        public string NoOfAccounts { get; set; }

        [DataMember(Name="isSharedCalendar", EmitDefaultValue = false)]
        public string IsSharedCalendar { get; set; }

        [DataMember(Name = "enterpriseName", EmitDefaultValue = false)]
        public String EnterpriseName { get; set; }

        [DataMember(Name="delegatorCount", EmitDefaultValue = false)]
        public String DelegatorCount { get; set; }
    }
}
