using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.IO;

namespace GalbeNex.Carmel
{
    /// <summary>
    /// Class to decode Carmel launch contexts and launch Carmel
    /// </summary>
    public class CarmelLauncher
    {
        /// <summary>
        /// Method to build and launch Carmel launch context if Carmel is installed; on failure launch URL in a web browser 
        /// </summary>
        /// <param name="meetingId">Meeting Id</param>
        /// <param name="moderatorPasscode">Moderator Passcode</param>
        /// <param name="participantPasscode">Participant Passcode</param>
        public static void LaunchMeeting(string meetingId, string moderatorPasscode, string participantPasscode)
        {
            // Any exception here, including one from the LaunchContext constructor, from encoding,
            // from a missing app or from starting the process, falls to the catch and opens the
            // meeting in the browser instead.
            try
            {
                LaunchContext context = new LaunchContext
                {
                    meeting_id = meetingId,
                    participant_passcode = participantPasscode,
                    role_passcode = moderatorPasscode,
                };
                var launchContext = GetLaunchContext(context);
                // Null or empty means the app was not found; that is thrown as well, so the
                // browser fallback opens the meeting.
                var carmelPath = CheckForCarmelInstall();
                Process carmelProcess = new Process();
                //Launch Carmel URL only if Carmel is installed
                if (!string.IsNullOrEmpty(carmelPath))
                {
                    // The encoded context is the URL path and ctxver travels as a query parameter
                    // as well as inside the encoded JSON.
                    string arguments = $"ralsatix://meeting/{launchContext}?ctxver={context.ctxver}";
                    carmelProcess.StartInfo.Arguments = arguments;
                    carmelProcess.StartInfo.FileName = carmelPath;
                    carmelProcess.Start();
                    carmelProcess.Dispose();
                }
                else
                {
                    throw new FileNotFoundException("SeldaNix App is not installed.");
                }
            }
            catch (Exception exp)
            {
                _logger.Error("Exception in launching SeldaNix App.", exp);
                //On failure in building or launching Carmel launch context, launch URL in a browser
                Process.Start(
                          System.String.Format(Globals.RALSATIXSettings.RALSATIXUrl.Replace("api.", "") + "/{0}/{1}/",
                          meetingId, moderatorPasscode))?.Dispose();
            }
        }

        /// <summary>
        /// Method to check for Carmel installation in local windows machine  
        /// </summary>
        /// <returns>Carmel installation file path</returns>
        public static string CheckForCarmelInstall()
        {
            // Null is returned when the key is missing, the file does not exist, or the lookup
            // throws.
            string carmelPath = null;
            try
            {
                string keyPath = @"ralsatix\shell\open\command";
                // The default value of this HKCR key is the command line Windows runs for the
                // ralsatix: scheme.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(keyPath);
                if (key != null)
                {
                    // A key with no default value makes GetValue return null, so ToString throws
                    // and the catch leaves the path null.
                    carmelPath = key.GetValue(null).ToString();
                    // Order matters: the quoted "%1" is removed before the remaining quotes, e.g.
                    // "\"C:\\App\\a.exe\" \"%1\"" becomes C:\App\a.exe.
                    carmelPath = carmelPath.Replace("\"%1\"", "");
                    carmelPath = carmelPath.Trim();
                    carmelPath = carmelPath.Replace("\"", "");
                    if (File.Exists(carmelPath))
                    {
                        _logger.Info("SeldaNix App installed in this machine.");
                    }
                    else
                    {
                        // Any other arguments left in the command line make File.Exists fail, so
                        // the app is then treated as not installed.
                        carmelPath = null;
                    }
                }
            }
            catch (Exception exp)
            {
                _logger.Error("Error in checking for Carmel Installation.", exp);
            }
            _logger.InfoFormat("Carmel Installation Path: {0}", carmelPath);
            return carmelPath;
        }

        /// <summary>
        /// Method to serialize launch context and BASE32 encode the same 
        /// </summary>
        /// <param name="context">Carmel Launch Context</param>
        /// <returns></returns>
        public static string GetLaunchContext(LaunchContext context)
        {
            // Formatting.None keeps the JSON on one line before Base32 encoding turns it into a
            // URL path segment.
            return Base32Encoder.Encode(JsonConvert.SerializeObject(context, Formatting.None));
        }

        private static log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(CarmelLauncher));
    }

    /// <summary>
    /// structure class of Carmel Launch Context
    /// </summary>
    public class LaunchContext
    {
        /// <summary>
        /// Constructor of LaunchContext class
        /// </summary>
        public LaunchContext()
        {
            ctxver = "1.0.0";
            user_locale = "en";
            var apiUrl = Globals.RALSATIXSettings.RALSATIXUrl;
            meeting_api = apiUrl.Replace("api.", "");
            //To point to stage, live can be derived from RALSATIXUrl
            if (apiUrl.Contains("a.stage-meet.example"))
            {
                release_channel = "stage";
            }
            else
            {
                release_channel = "live";
            }
            // Takes the text after the first '=', e.g. "token=abc" gives "abc"; a token without
            // '=' throws IndexOutOfRangeException.
            user_token = Globals.RALSATIXSettings.LoadAccessToken().Split(new char[] { '=' }, 2)[1];
            user_email = Globals.userEmail;
            user_full_name = UIHelper.GetFromStorage("LOGIN_NAME", true);
            //Making this optional field as "true" as we don't have any accessibility option in Outlook add-in 
            user_accessibility = "true";
        }
        //Version of the launch context
        public string ctxver { get; set; }
        //Meeting API URL
        public string meeting_api { get; set; }
        //meeting id
        public string meeting_id { get; set; }
        //Participant passcode 
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string participant_passcode { get; set; }
        //Role passcode
        public string role_passcode { get; set; }
        //RALSATIX Access token
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string user_token { get; set; }
        //User email address
        public string user_email { get; set; }
        //User Locale
        public string user_locale { get; set; }
        //User full name
        public string user_full_name { get; set; }
        //Accessibility option
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string user_accessibility { get; set; }
        //Release channel
        public string release_channel { get; set; }
    }
}
