using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;
using GalbeNex.MeetingRequestHandler;
using System.Threading;
using log4net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;
using System.Collections.Concurrent;
using GalbeNex.SecurePerimeter.Models;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using System.Runtime.InteropServices;
using Exception = System.Exception;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        private static void ContentFormatter(ref Microsoft.Office.Interop.Word.Range ralsatixRange)
        {

            string boldtag = "************************************************";
            string boldtag2 = "+************************************************";
            string emailContentPattern = PATTERN_TO_COMPARE;
            string emailContentPattern2 = "+" + PATTERN_TO_COMPARE;
            string temporaryText = Properties.Resources.no_internet_connection;
            // This wraps the no-connection message in line breaks so it stands on its own line
            // after the replace pass.
            string replacementText = System.Environment.NewLine + Properties.Resources.no_internet_connection + System.Environment.NewLine;

            try
            {
                // Every story range of the document is processed, not only the passed range.
                // Headers, footers and the main text all get the replacements.
                foreach (Microsoft.Office.Interop.Word.Range storyRange in ralsatixRange.FormattedText.Document.StoryRanges)
                {
                    storyRange.Find.Wrap = Microsoft.Office.Interop.Word.WdFindWrap.wdFindContinue;
                    object replace = Microsoft.Office.Interop.Word.WdReplace.wdReplaceAll;
                    // The doubled-"+" patterns are replaced first. The single-"+" passes that
                    // follow then see only one "+" prefix, so a "++" run collapses in two steps
                    // rather than leaving a stray "+".
                    string originalTextPattern = "+" + boldtag2;
                    string originalEmailContent = "+" + emailContentPattern2;

                    //bold tag
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = originalTextPattern;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = boldtag;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = originalEmailContent;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = emailContentPattern;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    //old ics content
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = boldtag2;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = boldtag;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = emailContentPattern2;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = emailContentPattern;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);

                    //generation failure
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = temporaryText;
                    storyRange.Find.Replacement.ClearFormatting();
                    // Each occurrence gains a newline on both sides. Running this formatter again
                    // adds more newlines each time.
                    storyRange.Find.Replacement.Text = replacementText;
                    storyRange.Find.Execute(
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref _missing, ref _missing,
                    ref _missing, ref _missing, ref replace, ref _missing, ref _missing, ref _missing, ref _missing);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in content formatter", ex);
            }

        }

        private static void SetFont(ref Microsoft.Office.Interop.Word.Font f)
        {
            //font properties set
            f.Size = 11;
            f.Italic = 0;
            f.Bold = 0;
            f.Name = "Calibri";
            f.AllCaps = 0;
            f.ColorIndex = WdColorIndex.wdBlack;
            f.Underline = WdUnderline.wdUnderlineNone;
        }
        
        public static void GoToDocStart(ref Microsoft.Office.Interop.Word.Document doc)
        {
            //Now move the cursor to the start of the document
            Bookmarks UpBm = doc.Bookmarks;
            // toBM is never assigned, so only toRange and UpBm are ever released.
            Bookmark toBM = null;
            Microsoft.Office.Interop.Word.Range toRange = null;

            try
            {
                // Start and end are both 0, so this gives an empty range at the document start.
                // Selecting it moves the cursor there.
                object Unit = 0;
                object Extend = 0;

                toRange = doc.Range(ref Unit, ref Extend);
                toRange.Select();
                toRange.Collapse(WdCollapseDirection.wdCollapseStart);
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
            finally
            {
                //Release the toRange, toBM and UpBM  objects
                if (toRange != null)
                {
                    ComObjects.Release(toRange);
                    toRange = null;
                }
                if (toBM != null)
                {
                    ComObjects.Release(toBM);
                    toBM = null;
                }
                if (UpBm != null)
                {
                    ComObjects.Release(UpBm);
                    UpBm = null;
                }
            }
        }
        
        public static void RemoveParticipantICSHeader(AppointmentItem apptItem, Microsoft.Office.Interop.Word.Document doc)
        {
            Microsoft.Office.Interop.Word.Range toRange = null;
            Microsoft.Office.Interop.Word.Range range = null;
            int ralsatixHeaderIndex = -1;

            try
            {
                toRange = doc.Content;
                range = toRange.FormattedText;
                ralsatixHeaderIndex = range.Text.IndexOf(Properties.Resources.email_body_participant_header);
                
                if (ralsatixHeaderIndex != -1)
                {
                    _logger.Info("Participant ICS header index found.");
                    string participantHeader = Properties.Resources.email_body_participant_header;

                    object head_start = ralsatixHeaderIndex;
                    // The +2 also removes the two characters after the header. These are assumed
                    // to be a line break pair, and the plain-text path assumes the same.
                    object head_end = ralsatixHeaderIndex + participantHeader.Length + 2;

                    ComObjects.Release(toRange);
                    toRange = doc.Range(ref head_start, ref head_end);
                    toRange.Delete(System.Type.Missing, System.Type.Missing);

                    // This reassignment uses the collapsed range left after Delete, and toRange is
                    // then replaced by doc.Content; each range is released before it is replaced.
                    toRange.Text = "";
                    ComObjects.Release(toRange);
                    toRange = doc.Content;
                }
                else
                {
                    // The header was not found in the Word text, so the plain-text body is tried
                    // as well.
                    RemoveParticipantICSHeaderPT(apptItem);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to remove participant ICS header. Trying as plain text.", ex);
                RemoveParticipantICSHeaderPT(apptItem);
            }

            // apptItem belongs to the caller, which releases it.
            if (toRange != null)
            {
                ComObjects.Release(toRange);
                toRange = null;
            }
            if (range != null)
            {
                ComObjects.Release(range);
                range = null;
            }
        }

        /// <summary>
        /// Adding participant ICS header back if it is not there.
        /// </summary>
        /// <param name="apptItem">Appointment with attachments</param>
        public static void AddParticipantICSHeaderPT(AppointmentItem apptItem)
        {
            int bodyIndexToInsert = -1;
            int ICSstartpos = -1;
            string body = apptItem.Body;
            bodyIndexToInsert = body.IndexOf(Properties.Resources.email_body_participant_header);
            if (bodyIndexToInsert != -1)
            {
                _logger.Info("Meeting body already contains participant ICS header.");
                return;
            }

            _logger.Info("Couldn't find participant ICS header. Adding it back.");
            string participantHeader = Properties.Resources.email_body_participant_header;
            ICSstartpos = body.IndexOf(PATTERN_TO_COMPARE);
            if (ICSstartpos != -1)
            {
                // The header goes on a line of its own right after the marker, ahead of the line
                // break that ends the marker's line. If the marker is absent, the body is saved
                // unchanged.
                bodyIndexToInsert = ICSstartpos + PATTERN_TO_COMPARE.Length;
                body = body.Insert(bodyIndexToInsert, Environment.NewLine + participantHeader);
            }

            apptItem.Body = body;
            apptItem.Save();
        }


        /// <summary>
        /// Removes participant ICS, if there
        /// </summary>
        /// <param name="apptItem"></param>
        public static void RemoveParticipantICSHeaderPT(AppointmentItem apptItem)
        {
            try
            {
                int ralsatixHeaderIndex = -1;
                string body = apptItem.Body;

                ralsatixHeaderIndex = body.IndexOf(Properties.Resources.email_body_participant_header);
                if (ralsatixHeaderIndex != -1)
                {
                    _logger.Info("Found email_body_participant_header in plain text body.");
                    string participantHeader = Properties.Resources.email_body_participant_header;
                    int ParticipantContentSize = participantHeader.Length + 2;

                    // This removes the header plus two trailing characters. If the header sits
                    // within the last two characters of the body, Remove throws and the catch only
                    // logs it.
                    body = body.Remove(ralsatixHeaderIndex, ParticipantContentSize);
                    apptItem.Body = body;
                    apptItem.Save();
                }
                else
                {
                    _logger.Info("Couldn't find participant header.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error in removing the participant ICS header as plain text.", ex);
            }
        }

        /// <summary>
        /// Inserts ICS moderator content at the bottom of current meeting response window
        /// </summary>
        private static void InsertRALSATIXModeratorContentPT(ref AppointmentItem appt, string modContent)
        {
            try
            {
                string body = appt.Body;
                int h = body.IndexOf(Properties.Resources.email_body_moderator_header);
                if (h != -1)
                {
                    _logger.Info("Found email_body_moderator_content_divider in body");
                    // This trims from the moderator header to the end of the body; the line below
                    // appends the new moderator block in its place.
                    appt.Body = appt.Body.Remove(h);
                }
                else { _logger.Info("Couldn't find moderator content"); }

                appt.Body += Properties.Resources.email_body_moderator_header + Environment.NewLine + modContent + Environment.NewLine;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Failed to add RALSATIX moderator content to appointment - {0}. Exception : {1}", appt.Subject, ex);
            }
        }

        /// <summary>
        /// Find and update RALSATIX content in EMAIL BODY
        /// </summary>
        private static void RefreshRALSATIXContentPT(ref AppointmentItem appt, string moderatorContent, string participantContent)
        {
            try
            {
                String body = appt.Body;
                int ICSstartpos = body.IndexOf(PATTERN_TO_COMPARE);
                if (ICSstartpos != -1)
                {
                    _logger.Info("Tags found in range");
                    // The body is cut at the marker, also when it begins with it, and the new
                    // content is appended after what is left.
                    if (ICSstartpos >= 0)
                        appt.Body = appt.Body.Remove(ICSstartpos);
                }
                else
                {
                    _logger.Info("Could not find tags in range, leaving existing content alone");
                }

                String emailcontent = "\n" + PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                body = InsertRALSATIXContentPT(emailcontent, moderatorContent);
                appt.Body += body;
                appt.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on search content", ex);
            }
        }

        /// <summary>
        /// Create RALSATIX content from participant and moderator content, insert at bottom
        /// of compose window
        /// </summary>
        private static void CreateRALSATIXContentPT(ref AppointmentItem appt, string moderatorContent, string participantContent)
        {
            string plainTextBody = "";
            try
            {
                string emailContent = "";
                // Content that already carries the participant header is taken as preformatted,
                // and the marker and header are not added again.
                if (!participantContent.Contains(Properties.Resources.email_body_participant_header))
                {
                    emailContent = "\n" + PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                }
                else
                {
                    emailContent = participantContent;
                }

                plainTextBody += InsertRALSATIXContentPT(emailContent, moderatorContent);
                appt.Body += plainTextBody;
                appt.Save();
            }
            catch (Exception ex)
            {
                _logger.Error("Error on creating RALSATIX content", ex);
            }
        }


        /// <summary>
        /// Append RALSATIX moderator content to plain text content
        /// </summary>
        /// <param name="content"></param>
        /// <param name="moderatorContent"></param>
        /// <returns></returns>
        private static string InsertRALSATIXContentPT(string content, string moderatorContent)
        {
            string plainTextBody = "";
            try
            {
                string ralsatixModeratorContent = Properties.Resources.email_body_moderator_header + "\n";
                ralsatixModeratorContent += moderatorContent;
                plainTextBody = content + "\n" + ralsatixModeratorContent;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to insert in plain text body", ex);
            }
            return plainTextBody;
        }

        public static void FetchUserLoginInfo()
        {
            // This runs only for non-SAML profiles that have a saved password. The login name is
            // fetched from the server only when it is not already cached in storage.
            if (!string.Equals(Globals.RALSATIXSettings.Profile, "SAML", StringComparison.CurrentCultureIgnoreCase) && !string.IsNullOrEmpty(Globals.RALSATIXSettings.Password))
            {
                var pName = GetFromStorage("LOGIN_NAME", true);
                if (string.IsNullOrEmpty(pName))
                {
                    Globals.MeetingScheduler.SetUsernamePassword(Globals.RALSATIXSettings.DecryptedEmail, Globals.RALSATIXSettings.DecryptedPassword);
                    if (Globals.MeetingScheduler.GetOAuthToken().StatusCode == 200)
                    {
                        pName = GetJoinName();
                        if (!string.IsNullOrEmpty(pName))
                        {
                            string[] displayName = pName.Split(new String[] { " " }, StringSplitOptions.None);
                            // With three or more words, the first and third are kept, so "A B C D"
                            // becomes "A C". With one or two words, only the first is kept.
                            if (displayName.Length > 2)
                            {
                                pName = displayName[0] + " " + displayName[2];
                            }
                            else
                            {
                                pName = displayName[0];
                            }
                            
                            AddToStorage("LOGIN_NAME", pName, true);
                        }
                    }
                }
                // The ribbon is refreshed whenever the profile check passes, even when the name
                // came from the cache or the token call failed.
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

        public static void AddToStorage(string storageIdentifier, string storageContent, bool encrypt)
        {
            _logger.Info(string.Format("Saving data to UserLoginInfo.txt"));
            bool isExist = false;

            if (encrypt)
            {
                // Encryption happens before the file is touched. The stored value is ciphertext
                // whenever encrypt is true, and GetFromStorage has to be called with the same flag
                // to read it back.
                storageContent = Utils.Encryption.Encrypt(storageContent, Globals.ENCRYPTION_PASSWORD);
            }

            try
            {
                // This locks a new object on every call, so calls never contend with each other.
                // Concurrent writers are not serialized by this block.
                lock (new object())
                {

                    // On a missing file the pair is written here first. The search below then
                    // finds it, so the same pair is written a second time through WriteAllLines.
                    if (!File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))
                    {
                        File.AppendAllText(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", storageIdentifier + "=" + storageContent + System.Environment.NewLine);
                    }

                    //Used to replace key-value pair, in case if data has been changed.
                    String[] var = File.ReadAllLines(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt");
                    // The key test is a substring match, not an exact match on the text before
                    // '='. A key that appears inside another line's key or value will match that
                    // line, and only the first match is replaced.
                    for (int i = 0; i < var.Length; i++)
                    {
                        if (var[i].Contains(storageIdentifier))
                        {
                            //clear existing text
                            var[i] = null;
                            //add new content
                            var[i] = storageIdentifier + "=" + storageContent;
                            isExist = true;
                            break;
                        }
                    }

                    if (isExist)
                    {
                        File.WriteAllLines(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", var);
                    }
                    else
                    {
                        File.AppendAllText(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt", storageIdentifier + "=" + storageContent + System.Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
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
            // An empty string is returned when the file is missing, the key is absent, or reading
            // fails. Callers cannot tell these cases apart.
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
                                // The split is capped at 2 parts, so a value that contains '='
                                // stays whole in split[1]. A line with no '=' yields one part, and
                                // if its key matches, split[1] throws. The inner catch logs that
                                // and returns the empty default.
                                string[] split = line.Split(new Char[] { '=' }, 2);
                                // Key lookup here is exact and case-insensitive. AddToStorage
                                // matches keys by a case-sensitive substring, so the two can
                                // disagree on which line a key belongs to.
                                if (string.Equals(split[0], storageIdentifier, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (encrypt)
                                    {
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

        public static bool IsLoggedIn_Refresh()
        {
            bool loggedIn = false;
            if (!string.IsNullOrEmpty(Globals.RALSATIXSettings.EmailId) && File.Exists(Globals.CONFIG_FOLDER + @"\UserLoginInfo.txt"))   
            {
                loggedIn = true;
            }

            return loggedIn;
        }

        /// <summary>
        /// Starts/Resumes Analytics Event handler at given interval
        /// </summary>
        /// <param name="timerInterval"></param>
        public static void StartAnalyticsTimer(int timerInterval)
        {
            //Check and post SESSION_END event for previous session, if any.
            var prevSessionId = GetFromStorage("SESSION_ID", true);
            _logger.InfoFormat("Previous Session Id: {0}", prevSessionId);
            // A session id left from a previous run means that session never posted its end event.
            // It is queued under the old id before a new id replaces it.
            if (!String.IsNullOrEmpty(prevSessionId))
            {
                Globals.sessionId = prevSessionId;
                Globals.eventData[0] = "EVT_SESSION_END"; //Event Name
                EnqueueEvents(Globals.eventData);
            }
            
            SetAnalyticsBaseURL();
            // The new id is persisted right away so that a later start can close this session if
            // it ends without clean-up.
            Globals.sessionId = GetNewGuid();
            AddToStorage("SESSION_ID", Globals.sessionId, true);
            Globals.computerId = GetMACAddress();
            Globals.analyticsTimer = new System.Timers.Timer();
            Globals.analyticsTimer.Interval = timerInterval;
            Globals.analyticsTimer.Elapsed += new System.Timers.ElapsedEventHandler(analyticsTimer_Elapsed);
            Globals.analyticsTimer.Start();
            // The timer is also held in Globals, which keeps it reachable. This call only keeps it
            // alive up to this point.
            GC.KeepAlive(Globals.analyticsTimer);

            Globals.eventData[0] = "EVT_SESSION_START"; //Event Name
            EnqueueEvents(Globals.eventData);
        }

        public static void analyticsTimer_Elapsed(Object sender, EventArgs e)
        {
            PostEvents();
        }

        /// <summary>
        /// Gets MAC Address of NIC. The first one if more than one NIC is found.
        /// </summary>
        /// <returns></returns>
        public static string GetMACAddress()
        {
            string macAddress = string.Empty;
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                // This takes the first interface with a non-empty physical address. The result
                // depends on the order GetAllNetworkInterfaces returns, and it is empty when no
                // interface has an address.
                for (int i = 0; i < nics.Count<NetworkInterface>(); i++)
                {
                    if (macAddress == string.Empty)
                    {
                        macAddress = nics[i].GetPhysicalAddress().ToString();
                        if (!string.IsNullOrEmpty(macAddress))
                                break;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in getting device identifier of the computer.", ex);
            }

            return macAddress;
        }

        /// <summary>
        /// Generates new GUID.
        /// </summary>
        /// <returns></returns>
        public static string GetNewGuid()
        {
            _logger.Info("Generating GUID.");
            string guid = "";
            try
            {
                guid = Guid.NewGuid().ToString();
            }
            catch (Exception ex)
            {
                _logger.Error("Error in generating GUID.", ex);
            }

            return guid;
        }

        /// <summary>
        /// Gets current timestamp in UTC
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTimeStamp()
        {
            // The time is UTC with a literal Z suffix, for example 2000-01-02T03:04:05Z, in the
            // invariant culture's separators and calendar.
            return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }

        public static string GetCurrentTimeZone()
        {
            // This returns the standard-time name even while daylight time is in effect.
            return System.TimeZone.CurrentTimeZone.StandardName;
        }

        public static void SetAnalyticsBaseURL() 
        { //SetAnalyticsBaseURL need to be called on every new session. call it in StartAnalyticsTimer().           
            _logger.Info("Setting Analytics base URI.");
            if (Globals.analyticsBaseURL == null)
            {
                // The URL is derived once per process, by replacing every "api" in the configured
                // URL with "stats". Later calls keep the first value even if settings change.
                Globals.analyticsBaseURL = Globals.RALSATIXSettings.RALSATIXUrl.Replace("api", "stats");
            }
        }

        /// <summary>
        /// Post events in the analytics global queue
        /// Called by timer event and in case of FIFO events
        /// </summary>
        public static void PostEvents()
        {
            GalbeNex.SecurePerimeter.Models.Analytics analyticsEvent = null;
            GalbeNex.SecurePerimeter.Models.SecurePerimeterResponse result = null;
            int count = 0;
            // Posting stops after the first success because count reaches 1. Each timer tick
            // therefore sends at most one event.
            if (!Globals.eventsQueue.IsEmpty)
            {
                while (Globals.eventsQueue.TryDequeue(out analyticsEvent))
                {
                    result = Globals.restApi.PostAnalyticsEvent(analyticsEvent);
                    _logger.InfoFormat("Event Name: {0}", analyticsEvent.EventName);
                    if (result != null && result.StatusCode == 200)
                    {
                        _logger.Info("Event posted successfully.");
                        count++;
                    }
                    else
                    {
                        _logger.Info("Failed to post analytics event.");
                        // A failed post has already been dequeued, so breaking here drops that
                        // event rather than retrying it.
                        break;
                    }

                    if (count >= 1)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Add events to queue
        /// </summary>
        /// <param name="data"></param>
        public static void EnqueueEvents(string[] data)
        {
            try
            {
                // The event name is required. Without it nothing is queued and the shared array is
                // left uncleared.
                if(String.IsNullOrEmpty(data[0]))
                    return;
                var analyticsEvent = new GalbeNex.SecurePerimeter.Models.Analytics();

                analyticsEvent.EventName = String.IsNullOrEmpty(data[0]) ? null : data[0];
                // Index 1 and index 14 are never read. Every index from 0 to 57 is otherwise
                // accessed, so data must have at least 58 entries or the catch logs the exception
                // and nothing is queued.
                analyticsEvent.EventData.CmdSwitch = String.IsNullOrEmpty(data[2]) ? null : data[2];
                analyticsEvent.EventData.PackageType = String.IsNullOrEmpty(data[3]) ? null : data[3];
                analyticsEvent.EventData.WhatsNewShown = String.IsNullOrEmpty(data[4]) ? null : data[4];
                analyticsEvent.EventData.UpgradedFrom = String.IsNullOrEmpty(data[5]) ? null : data[5];
                analyticsEvent.EventData.WindowsVersion = String.IsNullOrEmpty(data[6]) ? null : data[6];
                analyticsEvent.EventData.WindowsBitness = String.IsNullOrEmpty(data[7]) ? null : data[7];
                analyticsEvent.EventData.DotNetInstalled = String.IsNullOrEmpty(data[8]) ? null : data[8];
                analyticsEvent.EventData.VstoInstalled = String.IsNullOrEmpty(data[9]) ? null : data[9];
                analyticsEvent.EventData.OutlookInstalled = String.IsNullOrEmpty(data[10]) ? null : data[10];
                analyticsEvent.EventData.IsAdmin = String.IsNullOrEmpty(data[11]) ? null : data[11];
                analyticsEvent.EventData.ExistingVersion = String.IsNullOrEmpty(data[12]) ? null : data[12];
                analyticsEvent.EventData.AuthType = String.IsNullOrEmpty(data[13]) ? null : data[13];
                analyticsEvent.EventData.EnterpriseId = String.IsNullOrEmpty(data[15]) ? analyticsEvent.EventData.EnterpriseId : data[15];
                analyticsEvent.EventData.ErrorStatus = String.IsNullOrEmpty(data[16]) ? null : data[16];
                analyticsEvent.EventData.IdpURL = String.IsNullOrEmpty(data[17]) ? null : data[17];
                analyticsEvent.EventData.MeetingTitle = String.IsNullOrEmpty(data[18]) ? null : data[18];
                analyticsEvent.EventData.StartTime = String.IsNullOrEmpty(data[19]) ? null : data[19];
                analyticsEvent.EventData.EndTime = String.IsNullOrEmpty(data[20]) ? null : data[20];
                analyticsEvent.EventData.RecurrencePattern = String.IsNullOrEmpty(data[21]) ? null : data[21];
                // For the flag fields, any non-empty string counts as true, including "false".
                analyticsEvent.EventData.IsAttachment = String.IsNullOrEmpty(data[22]) ? false : true;
                analyticsEvent.EventData.ModeratorLess = String.IsNullOrEmpty(data[23]) ? false : true;
                analyticsEvent.EventData.EncryptMeeting = String.IsNullOrEmpty(data[24]) ? null : data[24];
                analyticsEvent.EventData.CropVideo = String.IsNullOrEmpty(data[25]) ? false : true;
                analyticsEvent.EventData.DisableChat = String.IsNullOrEmpty(data[26]) ? false : true;
                analyticsEvent.EventData.MuteOnEntry = String.IsNullOrEmpty(data[27]) ? false : true;
                analyticsEvent.EventData.SilentEntry = String.IsNullOrEmpty(data[28]) ? false : true;
                analyticsEvent.EventData.AutoRecording = String.IsNullOrEmpty(data[29]) ? false : true;
                analyticsEvent.EventData.RequirePasscode = String.IsNullOrEmpty(data[30]) ? false : true;
                analyticsEvent.EventData.ErrorInfo = String.IsNullOrEmpty(data[31]) ? null : data[31];
                analyticsEvent.EventData.TimeTaken = String.IsNullOrEmpty(data[32]) ? null : data[32];
                analyticsEvent.EventData.Sent = String.IsNullOrEmpty(data[33]) ? false : true;
                analyticsEvent.EventData.Saved = String.IsNullOrEmpty(data[34]) ? false : true;
                analyticsEvent.EventData.MeetingSwitch = String.IsNullOrEmpty(data[35]) ? null : data[35];
                analyticsEvent.EventData.IsPersonalMeeting = String.IsNullOrEmpty(data[36]) ? false : true;
                analyticsEvent.EventData.MeetingId = String.IsNullOrEmpty(data[37]) ? null : data[37];
                analyticsEvent.EventData.LaunchInstance = String.IsNullOrEmpty(data[38]) ? null : data[38];
                analyticsEvent.EventData.WindowsServicePack = String.IsNullOrEmpty(data[39]) ? null : data[39];
                analyticsEvent.EventData.OutlookVersion = String.IsNullOrEmpty(data[40]) ? null : data[40];
                analyticsEvent.EventData.OutlookServicePack = String.IsNullOrEmpty(data[41]) ? null : data[41];
                analyticsEvent.EventData.IsWordInstalled = String.IsNullOrEmpty(data[42]) ? null : data[42];
                analyticsEvent.EventData.OutlookTimeZone = String.IsNullOrEmpty(data[43]) ? null : data[43];
                analyticsEvent.EventData.OutlookLocale = String.IsNullOrEmpty(data[44]) ? null : data[44];
                analyticsEvent.EventData.OutlookBitness = String.IsNullOrEmpty(data[45]) ? null : data[45];
                analyticsEvent.EventData.IsPerMachine = String.IsNullOrEmpty(data[46]) ? false : true;
                analyticsEvent.EventData.IsPerUser = String.IsNullOrEmpty(data[47]) ? false : true;
                analyticsEvent.EventData.IsEXE = String.IsNullOrEmpty(data[48]) ? false : true;
                analyticsEvent.EventData.ProxyEnabled = String.IsNullOrEmpty(data[49]) ? null : data[49];
                analyticsEvent.EventData.NoOfAddins = String.IsNullOrEmpty(data[50]) ? null : data[50];
                analyticsEvent.EventData.AddIns = String.IsNullOrEmpty(data[51]) ? null : data[51];
                analyticsEvent.EventData.AccountType = String.IsNullOrEmpty(data[52]) ? null : data[52];
                analyticsEvent.EventData.ExchangeVersion = String.IsNullOrEmpty(data[53]) ? null : data[53];
                analyticsEvent.EventData.NoOfAccounts = String.IsNullOrEmpty(data[54]) ? null : data[54];
                analyticsEvent.EventData.IsSharedCalendar = String.IsNullOrEmpty(data[55]) ? null : data[55];
                analyticsEvent.EventData.EnterpriseName = String.IsNullOrEmpty(data[56]) ? analyticsEvent.EventData.EnterpriseName : data[56];
                analyticsEvent.EventData.DelegatorCount = String.IsNullOrEmpty(data[57]) ? null : data[57];
                Globals.eventsQueue.Enqueue(analyticsEvent);
                _logger.InfoFormat("Events Queue Length: {0}", Globals.eventsQueue.Count);
                // This clears the shared Globals.eventData after every enqueue. Callers have to
                // refill all their fields before each EnqueueEvents call.
                NullifyStringArray();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in enqueuing events to the global event queue.", ex);
            }
        }

        public static void NullifyStringArray()
        {
            for (int i = 0; i < Globals.eventData.Length; i++)
            {
                Globals.eventData[i] = null;
            }
        }

        public static void AddDelegatorMeeting(AppointmentItem apptItem, bool isMeetingRALSATIXTagged, DelegateRequestHandler meetingRequestHandler)
        {
            if (!isMeetingRALSATIXTagged)
            {
                _logger.Info("Adding RALSATIX Meeting (Delegator) to this Appointment Item.");
                try
                {
                    ShowSpinner();

                    bool isTimedMeeting = true;

                    //Store current composing meeting invitation.
                    apptItem.Save();

                    //Create New RALSATIX Meeting.
                    int status = DelegateMeetingDataComposer.CreateNewDelegateRALSATIXMeeting(ref apptItem, meetingRequestHandler, ref isTimedMeeting, apptItem.Start);
                    // Both 200 and 201 count as a created meeting. Any other status is reported as
                    // an error event and a message box.
                    if (status == 200 || status == 201)
                    {
                        int icsStatus = 200;
                        string moderatorDetails = "moderator";
                        string participantDetails = "participant";

                        //Get Meeting ICS.
                        icsStatus = DelegateMeetingDataComposer.GetMeetingICS(ref apptItem, ref participantDetails, ref moderatorDetails, ref isTimedMeeting, meetingRequestHandler);
                        if (icsStatus == 200)
                        {
                            // The Companies field is set to the identifier tag. This tag is what
                            // marks the item as already scheduled on later calls.
                            apptItem.Companies = Properties.Resources.identifier_tag;
                            apptItem.Save();

                            AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorDetails);
                            AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantDetails);

                            //Add Content to Body
                            CreateRALSATIXContent(ref apptItem, moderatorDetails, participantDetails);
                            apptItem.Display();

                            if (Globals.ribbon != null)
                            {
                                Globals.ribbon.Invalidate();
                            }

                            //Analytics
                            try
                            {
                                Globals.eventData[0] = "EVT_DELEGATE_MEETING_SCHEDULING_SUCCESS"; //Event Name
                                Globals.eventData[18] = apptItem.Subject; //Meeting Title - Index 19
                                Globals.eventData[19] = apptItem.StartUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); //Start Time - Index 20
                                Globals.eventData[20] = apptItem.EndUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); //End Time - Index 21
                                Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56

                                // The event is queued once, after the recurrence and attachment
                                // values below, because each enqueue clears eventData.
                                if (apptItem.IsRecurring)
                                {
                                    Microsoft.Office.Interop.Outlook.RecurrencePattern rcp = null;
                                    rcp = apptItem.GetRecurrencePattern();
                                    if (rcp != null)
                                        Globals.eventData[21] = rcp.ToString(); //Recurrence Pattern - Index 22
                                    // This runs even when rcp is null. It sits outside the null
                                    // check.
                                    ComObjects.Release(rcp);
                                    rcp = null;
                                }
                                var oAtts = apptItem.Attachments;
                                if (oAtts != null && oAtts.Count > 0)
                                {
                                    Globals.eventData[22] = "true"; //Is Attachment - Index 23
                                    ComObjects.Release(oAtts);
                                    oAtts = null;
                                }
                                else
                                {
                                    Globals.eventData[22] = null;
                                    if (oAtts != null)
                                    {
                                        ComObjects.Release(oAtts);
                                        oAtts = null;
                                    }
                                }

                                EnqueueEvents(Globals.eventData);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("Error in getting details to post analytics event.", ex);
                            }
                        }
                        else
                        {
                            _logger.ErrorFormat("Problem in retrieving RALSATIX Meeting ICS. Status:{0}", icsStatus);
                            
                            //Analytics
                            Globals.eventData[0] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                            Globals.eventData[16] = icsStatus.ToString(); //Error Status - Index 17
                            Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                            EnqueueEvents(Globals.eventData);

                            Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", status);
                        //Analytics
                        Globals.eventData[0] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                        Globals.eventData[16] = status.ToString(); //Error Status - Index 17
                        Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                        EnqueueEvents(Globals.eventData);
                        Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Failed to add delegator RALSATIX Meeting.", ex);

                    //Analytics
                    Globals.eventData[0] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                    // The exception message is used as the error status, in the slot where the
                    // other paths store a numeric HTTP status.
                    Globals.eventData[16] = ex.Message; //Error Status - Index 17
                    Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                    EnqueueEvents(Globals.eventData);
                }
                finally
                {
                    StopSpinner();
                }
            }
            else
            {
                _logger.Info("Already a RALSATIX meeting. Launching Edit Meeting Window.");
                //Display AdvancedSettings Dialog
                ShowDelegateAdvancedSettingsDialog(apptItem, isMeetingRALSATIXTagged);
            }
        }
    }
}
