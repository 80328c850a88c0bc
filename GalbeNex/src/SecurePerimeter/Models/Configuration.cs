/*
 * Enums for the add-in update kind and for meeting recurrence, week of month, month, encryption
 * and authentication settings. All but the first are data contracts whose EnumMember values give
 * the text that DataContractSerializer reads and writes.
 */
namespace GalbeNex.SecurePerimeter.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// The add in update type.
    /// </summary>
    public enum AddinUpdateType
    {
        /// <summary>
        /// NONE is -1 and 0 has no member, so default(AddinUpdateType) matches no named value.
        /// </summary>
        NONE = -1,
        DOWNLOAD = 1,
        UPGRADE = 2
    }

    /// <summary>
    /// The recurrence type.
    /// </summary>
    [DataContract]
    public enum RecurrenceType
    {
        /// <summary>
        /// The wire text comes from Value, not from the member name, so renaming a member while
        /// keeping its Value leaves serialized data unchanged.
        /// </summary>
        [EnumMember(Value = "DAILY")]
        DAILY,

        [EnumMember(Value = "WEEKLY")]
        WEEKLY,

        [EnumMember(Value = "MONTHLY")]
        MONTHLY,

        [EnumMember(Value = "YEARLY")]
        YEARLY
    }

    /// <summary>
    /// The week of month type.
    /// </summary>
    [DataContract]
    public enum WeekOfMonthType
    {
        /// <summary>
        /// NONE takes 0, making it the default; FIRST to FOURTH are 1 to 4 and LAST is 5.
        /// </summary>
        [EnumMember(Value = "NONE")]
        NONE,

        [EnumMember(Value = "FIRST")]
        FIRST,

        [EnumMember(Value = "SECOND")]
        SECOND,

        [EnumMember(Value = "THIRD")]
        THIRD,

        [EnumMember(Value = "FOURTH")]
        FOURTH,

        [EnumMember(Value = "LAST")]
        LAST
    }

    /// <summary>
    /// The month of year type.
    /// </summary>
    [DataContract]
    public enum MonthOfYearType
    {
        /// <summary>
        /// With NONE at 0, JANUARY is 1 and DECEMBER is 12, so each month's integer equals its
        /// calendar number.
        /// </summary>
        [EnumMember(Value = "NONE")]
        NONE,

        [EnumMember(Value = "JANUARY")]
        JANUARY,

        [EnumMember(Value = "FEBRUARY")]
        FEBRUARY,

        [EnumMember(Value = "MARCH")]
        MARCH,

        [EnumMember(Value = "APRIL")]
        APRIL,

        [EnumMember(Value = "MAY")]
        MAY,

        [EnumMember(Value = "JUNE")]
        JUNE,

        [EnumMember(Value = "JULY")]
        JULY,

        [EnumMember(Value = "AUGUST")]
        AUGUST,

        [EnumMember(Value = "SEPTEMBER")]
        SEPTEMBER,

        [EnumMember(Value = "OCTOBER")]
        OCTOBER,

        [EnumMember(Value = "NOVEMBER")]
        NOVEMBER,

        [EnumMember(Value = "DECEMBER")]
        DECEMBER
    }

    /// <summary>
    /// The encryption type.
    /// </summary>
    [DataContract]
    public enum EncryptionType
    {
        /// <summary>
        /// Integers are implicit 0 to 2, so reordering members changes their numbers but not their
        /// serialized strings.
        /// </summary>
        [EnumMember(Value = "NO_ENCRYPTION")]
        NO_ENCRYPTION,

        [EnumMember(Value = "ENCRYPTED_ONLY")]
        ENCRYPTED_ONLY,

        [EnumMember(Value = "ENCRYPTED_OR_PSTN_ONLY")]
        ENCRYPTED_OR_PSTN_ONLY
    }

    /// <summary>
    /// The authentication type.
    /// </summary>
    [DataContract]
    public enum AuthenticationType
    {
        [EnumMember(Value = "PASSWORD")]
        PASSWORD, 

        [EnumMember(Value = "SAML")]
        SAML,

        [EnumMember(Value = "FB")]
        FB
    }
}
