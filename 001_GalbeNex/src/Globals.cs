using System;
using GalbeNex.SecurePerimeter;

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
    }
}
