using System;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;

namespace GalbeNex
{
    /// <summary>
    /// State shared across the add-in. Other parts of the add-in add their members in their own
    /// partial files.
    /// </summary>
    internal static partial class Globals
    {
        /// <summary>
        /// Folder of the settings file and the stored sign-in data, without a trailing '\'.
        /// </summary>
        internal static string CONFIG_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Example Vendor\Outlook Addin\config";

        /// <summary>
        /// Key for Utils.Encryption, which cuts characters 7 to 53, so it needs at least 54.
        /// </summary>
        internal static readonly string ENCRYPTION_PASSWORD = "<add-in-settings-encryption-password: placeholder of 54 or more characters>";

        internal static readonly string RALSATIX_APP_BASE_DIRECTORY = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Loaded at start-up through RALSATIXSettings.GetRALSATIXSettings(); null until then.
        /// </summary>
        internal static RALSATIXSettings RALSATIXSettings;

        /// <summary>
        /// The long-lived client that holds the signed-in user's token and the current delegator
        /// token.
        /// </summary>
        internal static SecurePerimeterRestApi restApi;

        internal static MeetingScheduler MeetingScheduler = new MeetingScheduler();

        /// <summary>
        /// Where usage events are posted; set when the usage session starts.
        /// </summary>
        internal static string analyticsBaseURL;

        /// <summary>
        /// Calendar folders of other users' stores by folder EntryID, with the delegator each is
        /// mapped to; saved in DelegatedFolderList.txt and read back at start-up.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<string, DelegatedFolder> DelegatedCalendars = new System.Collections.Generic.Dictionary<string, DelegatedFolder>();

        /// <summary>
        /// Whether the "scheduling on behalf of" notice is shown; saved with the delegated folders.
        /// </summary>
        internal static bool ShowDelegatorConfirmationDialog = true;

        /// <summary>
        /// The delegator the delegate calls act for, and his name; set before each delegate job.
        /// </summary>
        internal static long currentContextDelegatorId;

        internal static string delegatorName;

        /// <summary>
        /// The service address the handlers fall back to; set at start-up from the settings.
        /// </summary>
        internal static string RALSATIX_REST_SERVICE_URL;

        /// <summary>
        /// Two-letter language of the invitation texts asked of the service; set at start-up.
        /// </summary>
        internal static string LOCALE;

        /// <summary>
        /// Ticks of 1970-01-01 00:00 UTC: meeting times are sent as milliseconds from it.
        /// </summary>
        internal static readonly long EPOCH_TIME = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

        /// <summary>
        /// Stamped on each appointment that carries a meeting.
        /// </summary>
        internal static readonly string APPOINTMENT_VERSION = "1";

        /// <summary>
        /// From this many recipients on, sending asks whether to turn on the large meeting
        /// settings.
        /// </summary>
        internal static readonly int LARGE_MEETING_THRESHOLD = 25;

        internal static Microsoft.Office.Core.IRibbonUI ribbon;

        /// <summary>
        /// The calendar folder the user works in now (explorer folder or the open item's folder).
        /// </summary>
        internal static CalendarFolderInfo currentCalendarFolder = new CalendarFolderInfo();

        internal static int ralsatixDelegatorCount;

        internal static UserAdvanceMeetingSettings DefaultPersonalMeetingSettings;
        internal static UserAdvanceMeetingSettings DefaultScheduledMeetingSettings;
        internal static UserAggregateInfo UserAggregateMeetingInfo;

        /// <summary>
        /// The usage event being filled: slot 0 the event name, the others its data (see
        /// UIHelper.EnqueueEvents); cleared after each enqueue.
        /// </summary>
        internal static string[] eventData = new string[58];
        internal static System.Timers.Timer analyticsTimer;
        internal static string sessionId;
        internal static string computerId;

        /// <summary>
        /// The signed-in user, as usage events carry it; set at start-up.
        /// </summary>
        internal static string userId;
        internal static string userEmail;
        internal static string userName;
        internal static string enterpriseId;
        internal static string enterpriseName;
    }

    /// <summary>
    /// What the ribbon needs to know of the current calendar folder.
    /// </summary>
    internal class CalendarFolderInfo
    {
        public string FolderID { get; set; }
        public string FolderName { get; set; }
        public string FolderOwnerName { get; set; }
        public bool Owner { get; set; } = true;
        public bool CanCreate { get; set; } = true;
        public bool DelegatorMapped { get; set; }
    }
}
