/*
 * Keeps key=value lines in UserLoginInfo.txt in the config folder, with values optionally
 * encrypted under Globals.ENCRYPTION_PASSWORD. AddToStorage writes or rewrites a key and
 * GetFromStorage reads it back, so a value must be read with the same encrypt flag it was written
 * with. FetchUserLoginInfo uses this store to keep the user's shortened display name under
 * LOGIN_NAME, and the IsLoggedIn pair treat a known email plus an existing file as signed in.
 */
using System;
using System.IO;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// Runs only for a non-SAML profile with a stored password. A name already cached under
        /// LOGIN_NAME skips the sign-in request, but the ribbon is refreshed either way.
        /// </summary>
        public static void FetchUserLoginInfo()
        {
            if (!string.Equals(Globals.RALSATIXSettings.Profile, "SAML", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(Globals.RALSATIXSettings.Password))
            {
                var loginName = GetFromStorage("LOGIN_NAME", true);
                if (string.IsNullOrEmpty(loginName))
                {
                    Globals.MeetingScheduler.SetUsernamePassword(Globals.RALSATIXSettings.DecryptedEmail, Globals.RALSATIXSettings.DecryptedPassword);
                    // The join name is read only after the token request returns 200, since the
                    // stored email and password have just been set on the scheduler.
                    if (Globals.MeetingScheduler.GetOAuthToken().StatusCode == 200)
                    {
                        loginName = GetJoinName();
                        if (!string.IsNullOrEmpty(loginName))
                        {
                            // The name is split on single spaces: "Ann B Cole" keeps parts one and
                            // three, giving "Ann Cole". "Ann Cole" has only two parts and keeps
                            // "Ann".
                            string[] displayName = loginName.Split(new String[] { " " }, StringSplitOptions.None);
                            if (displayName.Length > 2)
                            {
                                loginName = displayName[0] + " " + displayName[2];
                            }
                            else
                            {
                                loginName = displayName[0];
                            }
                            
                            AddToStorage("LOGIN_NAME", loginName, true);
                        }
                    }
                }
                // These controls show the account name and account settings. Invalidating them
                // makes the ribbon ask for their labels again, so the name cached above appears.
                if (Globals.ribbon != null)
                {
                    _logger.Info("Invalidating Ribbon UI.");
                    Globals.ribbon.InvalidateControl("buttonMailAccountHolderName");
                    Globals.ribbon.InvalidateControl("buttonMailExplAccountCredentials");
                    Globals.ribbon.InvalidateControl("buttonMailExplSchedulingDefaults");
                    Globals.ribbon.InvalidateControl("buttonCalAccountHolderName");
                    Globals.ribbon.InvalidateControl("buttonCalExplAccountCredentials");
                    Globals.ribbon.InvalidateControl("buttonCalExplSchedulingDefaults");
                }
            }
        }

        /// <summary>
        /// The value is encrypted before any file work, so the stored line always holds the
        /// encrypted text when encrypt is true.
        /// </summary>
        public static void AddToStorage(string storageIdentifier, string storageContent, bool encrypt)
        {
            _logger.Info(string.Format("Saving data to UserLoginInfo.txt"));
            bool isExist = false;

            if (encrypt)
            {
                storageContent = Utils.Encryption.Encrypt(storageContent, Globals.ENCRYPTION_PASSWORD);
            }

            try
            {
                lock (new object())
                {

                    // A missing file first gets the new line appended. The loop below then finds
                    // that line and writes the same content back.
                    if (!File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))
                    {
                        File.AppendAllText(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", storageIdentifier + "=" + storageContent + System.Environment.NewLine);
                    }

                    //Used to replace key-value pair, in case if data has been changed.
                    String[] lines = File.ReadAllLines(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt");
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // The first line whose text contains the identifier anywhere is replaced
                        // whole. Only that line changes.
                        if (lines[i].Contains(storageIdentifier))
                        {
                            //clear existing text
                            lines[i] = null;
                            //add new content
                            lines[i] = storageIdentifier + "=" + storageContent;
                            isExist = true;
                            break;
                        }
                    }

                    // When no line matched, the pair is appended as a new line, so a key is added
                    // at most once per call.
                    if (isExist)
                    {
                        File.WriteAllLines(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", lines);
                    }
                    else
                    {
                        File.AppendAllText(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", storageIdentifier + "=" + storageContent + System.Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The caller gets no sign that the value was not saved.
                _logger.Error(string.Format("Error in saving data to UserLoginInfo.txt."), ex);
            }

        }

        /// <summary>
        /// Read value of required identifier from UserLoginInfo file.
        /// </summary>
        /// <param name="storageIdentifier">key/identifier (i.e. EmailId/ModeratorId. Default value will be null</param>       
        /// <returns></returns>
        public static string GetFromStorage(string storageIdentifier, bool encrypt)
        {
            _logger.Info(String.Format("Fetching data from UserLoginInfo.txt"));
            // Stays empty when the file or the key is missing, or when reading fails.
            string storageContent = "";

            try
            {
                if (File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))
                {
                    using (StreamReader r = File.OpenText(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))
                    {
                        string line = string.Empty;

                        try
                        {
                            while ((line = r.ReadLine()) != null)
                            {
                                // The split stops at the first '=', so a value that itself
                                // contains '=' is kept whole. For example, "K=a=b" gives the value
                                // "a=b".
                                string[] split = line.Split(new Char[] { '=' }, 2);
                                // Keys are compared without regard to case. The first matching
                                // line wins.
                                if (string.Equals(split[0], storageIdentifier, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (encrypt)
                                    {
                                        // A matching line with no '=' has no second part; the
                                        // exception is caught below, and the result stays empty.
                                        storageContent = Utils.Encryption.Decrypt(split[1], Globals.ENCRYPTION_PASSWORD);
                                        break;
                                    }
                                    else
                                    {
                                        storageContent = split[1]; break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("Error in reading UserInfo.txt", ex);
                        }
                    }

                }
            }
            catch (Exception exp)
            {
                _logger.Error("Error in reading user login information from file.", exp);
            }

            return storageContent;
            
        }
        
        /// <summary>
        /// Requires both a stored email and the storage file. A missing file counts as signed out
        /// even when an email is set.
        /// </summary>
        public static bool IsLoggedIn()
        {
            bool loggedIn = false;
            if (!string.IsNullOrEmpty(Globals.RALSATIXSettings.EmailId) && File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))   
            {
                _logger.Info("Logged in user.");
                loggedIn = true;
            };

            return loggedIn;
        }

        /// <summary>
        /// Uses the same test as IsLoggedIn without writing to the log.
        /// </summary>
        public static bool IsLoggedIn_Refresh()
        {
            bool loggedIn = false;
            if (!string.IsNullOrEmpty(Globals.RALSATIXSettings.EmailId) && File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))   
            {
                loggedIn = true;
            }

            return loggedIn;
        }
    }
}
