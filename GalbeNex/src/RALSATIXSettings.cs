using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;
using log4net;

namespace GalbeNex
{
    /// <summary>
    /// The add-in's settings, kept in CONFIG_FOLDER\VendorSettings.settings as NAME=value lines
    /// with each value encrypted; the installer reads EMAIL and ASSEMBLYVERSION from the same file.
    /// EmailId and Password hold the encrypted text, the Decrypted* members the plain one. The
    /// signed-in user's token is kept apart in the temp file.
    /// </summary>
    internal class RALSATIXSettings
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(RALSATIXSettings));

        private static readonly string SETTINGS_FILE = @"\VendorSettings.settings";
        private static readonly string TEMP_FILE = @"\VendorSettings.tmp";
        private static readonly string ACCESS_TOKEN = "ACCESSTOKEN";

        public string EmailId { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// "PASSWORD" or "SAML".
        /// </summary>
        public string Profile { get; set; }

        /// <summary>
        /// The meeting service's address.
        /// </summary>
        public string RALSATIXUrl { get; set; }

        public bool UseMyMeetingId { get; set; }

        public string AssemblyVersion { get; set; }

        public string DecryptedEmail
        {
            get { return Encryption.Decrypt(EmailId, Globals.ENCRYPTION_PASSWORD); }
        }

        public string DecryptedPassword
        {
            get { return Encryption.Decrypt(Password, Globals.ENCRYPTION_PASSWORD); }
        }

        /// <summary>
        /// Reads the settings file; a missing file or line keeps the default (the service address
        /// from GALBENEX_SERVICE_URL when that is set, as for the installer).
        /// </summary>
        public static RALSATIXSettings GetRALSATIXSettings()
        {
            RALSATIXSettings settings = new RALSATIXSettings();
            settings.RALSATIXUrl = Environment.GetEnvironmentVariable("GALBENEX_SERVICE_URL") ?? "https://api.vendor.example";
            // A password sign-in is the default profile (Models.AuthenticationType.PASSWORD).
            settings.Profile = SecurePerimeter.Models.AuthenticationType.PASSWORD.ToString();
            settings.AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            try
            {
                if (File.Exists(Globals.CONFIG_FOLDER + SETTINGS_FILE))
                {
                    foreach (var line in File.ReadAllLines(Globals.CONFIG_FOLDER + SETTINGS_FILE))
                    {
                        var keyValue = line.Split(new char[] { '=' }, 2);
                        if (keyValue.Length < 2)
                        {
                            continue;
                        }
                        switch (keyValue[0].Trim().ToUpperInvariant())
                        {
                            case "EMAIL":
                                settings.EmailId = keyValue[1];
                                break;
                            case "PASSWORD":
                                settings.Password = keyValue[1];
                                break;
                            case "PROFILE":
                                settings.Profile = Encryption.Decrypt(keyValue[1], Globals.ENCRYPTION_PASSWORD);
                                break;
                            case "RALSATIXURL":
                                settings.RALSATIXUrl = Encryption.Decrypt(keyValue[1], Globals.ENCRYPTION_PASSWORD);
                                break;
                            case "USEMYMEETINGID":
                                settings.UseMyMeetingId = string.Equals(Encryption.Decrypt(keyValue[1], Globals.ENCRYPTION_PASSWORD), bool.TrueString, StringComparison.OrdinalIgnoreCase);
                                break;
                            case "ASSEMBLYVERSION":
                                settings.AssemblyVersion = Encryption.Decrypt(keyValue[1], Globals.ENCRYPTION_PASSWORD);
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in reading the settings file.", ex);
            }
            return settings;
        }

        /// <summary>
        /// The stored token as "ACCESSTOKEN=<OAuthResponse JSON>", or "" when none is stored.
        /// </summary>
        public string LoadAccessToken()
        {
            string accessToken = "";
            try
            {
                if (DoesTempFileExist())
                {
                    var keyValue = File.ReadAllText(Globals.CONFIG_FOLDER + TEMP_FILE).Trim().Split(new char[] { '=' }, 2);
                    accessToken = keyValue[0] + "=" + Encryption.Decrypt(keyValue[1], Globals.ENCRYPTION_PASSWORD);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in reading the access token.", ex);
            }
            return accessToken;
        }

        /// <summary>
        /// Keeps the signed-in user's token for LoadAccessToken.
        /// </summary>
        public void SaveAccessToken(OAuthResponse token)
        {
            Directory.CreateDirectory(Globals.CONFIG_FOLDER);
            File.WriteAllText(Globals.CONFIG_FOLDER + TEMP_FILE, ACCESS_TOKEN + "=" + Encryption.Encrypt(JsonDataHelper.Serialize<OAuthResponse>(token), Globals.ENCRYPTION_PASSWORD));
        }

        /// <summary>
        /// True once a sign-in has stored a token.
        /// </summary>
        public bool DoesTempFileExist()
        {
            return File.Exists(Globals.CONFIG_FOLDER + TEMP_FILE);
        }

        /// <summary>
        /// Writes the e-mail, password and personal meeting ID choice to the settings file as
        /// GetRALSATIXSettings reads them, ahead of the file's other lines, which are kept.
        /// </summary>
        public void SaveRALSATIXSettings()
        {
            string file = Globals.CONFIG_FOLDER + SETTINGS_FILE;
            string[] names = { "EMAIL", "PASSWORD", "USEMYMEETINGID" };
            string[] values = { EmailId, Password, Encryption.Encrypt(UseMyMeetingId.ToString(), Globals.ENCRYPTION_PASSWORD) };
            List<string> lines = new List<string>();
            for (int i = 0; i < names.Length; i++)
            {
                if (values[i] != null)
                {
                    lines.Add(names[i] + "=" + values[i]);
                }
            }
            if (File.Exists(file))
            {
                lines.AddRange(File.ReadAllLines(file).Where(line => Array.IndexOf(names, line.Split('=')[0].Trim().ToUpperInvariant()) < 0));
            }
            Directory.CreateDirectory(Globals.CONFIG_FOLDER);
            File.WriteAllLines(file, lines);
        }
    }
}
