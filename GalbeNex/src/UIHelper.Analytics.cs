/*
 * Tracks usage sessions and sends analytics events in the background. StartAnalyticsTimer queues
 * an end event for any session id left in storage and records a fresh session id. It also records
 * the machine's first non-empty network hardware address, then starts a repeating timer and queues
 * a start event. Callers fill the shared Globals.eventData array and call EnqueueEvents, which
 * turns it into an event object on Globals.eventsQueue and then blanks the array for the next
 * event. On each timer tick PostEvents sends at most one queued event through Globals.restApi.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// Starts/Resumes Analytics Event handler at given interval
        /// </summary>
        /// <param name="timerInterval"></param>
        public static void StartAnalyticsTimer(int timerInterval)
        {
            //Check and post SESSION_END event for previous session, if any.
            var prevSessionId = GetFromStorage("SESSION_ID", true);
            _logger.InfoFormat("Previous Session Id: {0}", prevSessionId);
            // A non-empty stored id is treated as a session still open, so an end event is queued
            // for it before the new id overwrites the stored one.
            if (!String.IsNullOrEmpty(prevSessionId))
            {
                // Globals.sessionId holds the previous id while the end event is queued; it
                // switches to the new GUID only after this block.
                Globals.sessionId = prevSessionId;
                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_SESSION_END"; //Event Name
                // After a successful enqueue, EnqueueEvents blanks Globals.eventData, so the start
                // event built below carries only its name.
                EnqueueEvents(Globals.eventData);
            }
            
            SetAnalyticsBaseURL();
            Globals.sessionId = GetNewGuid();
            // The new id is stored so that the next start finds it and can queue its end event.
            AddToStorage("SESSION_ID", Globals.sessionId, true);
            // This is an empty string when no interface reports an address or the enumeration
            // fails.
            Globals.computerId = GetMACAddress();
            Globals.analyticsTimer = new System.Timers.Timer();
            // Interval is in milliseconds and must be positive; zero or a negative value makes
            // this assignment throw before the start event is queued.
            Globals.analyticsTimer.Interval = timerInterval;
            // AutoReset keeps its default of true, so the handler runs on every interval.
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so PostEvents runs off
            // the UI thread, and ticks can overlap if a post is slow.
            Globals.analyticsTimer.Elapsed += new System.Timers.ElapsedEventHandler(analyticsTimer_Elapsed);
            Globals.analyticsTimer.Start();
            GC.KeepAlive(Globals.analyticsTimer);

            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_SESSION_START"; //Event Name
            // The timer is already running at this point; any end event queued above sits ahead of
            // this start event in the queue.
            EnqueueEvents(Globals.eventData);
        }

        /// <summary>
        /// The parameter is declared as EventArgs rather than ElapsedEventArgs; delegate
        /// contravariance lets the method be attached as an ElapsedEventHandler. Both arguments are
        /// ignored.
        /// </summary>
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
                // Interfaces are checked in the order the system returns them, and the first one
                // whose address prints non-empty wins. Interfaces with no hardware address, such
                // as loopback, print empty and are passed over. PhysicalAddress prints hex digits
                // with no separators, so the bytes 00-1A-2B-3C-4D-5E become 001A2B3C4D5E.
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
                // Nothing was assigned before the failure, so an empty string is returned.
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
                // The default format is 32 hex digits in five hyphen-separated groups, 36
                // characters in all.
                guid = Guid.NewGuid().ToString();
            }
            catch (Exception ex)
            {
                // On failure the id is an empty string; if StartAnalyticsTimer stores that, the
                // next start queues no end event.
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
            // StandardName is the zone's standard-time name, even while daylight saving time is in
            // effect.
            return System.TimeZone.CurrentTimeZone.StandardName;
        }

        public static void SetAnalyticsBaseURL() 
        { //SetAnalyticsBaseURL need to be called on every new session. call it in StartAnalyticsTimer().           
            _logger.Info("Setting Analytics base URI.");
            // Only the first call sets the URL; once it is non-null it is kept for every later
            // session.
            if (Globals.analyticsBaseURL == null)
            {
                // Replace changes every occurrence of "api", not just the first, so a value
                // holding it in both host and path gets "stats" in both places.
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
            // Each call posts at most one event, because the loop breaks after the first success
            // and after any failure. Three queued events therefore need three ticks to go out.
            if (!Globals.eventsQueue.IsEmpty)
            {
                while (Globals.eventsQueue.TryDequeue(out analyticsEvent))
                {
                    // The event has already left the queue here; when the post fails, the loop
                    // ends without putting it back, and the remaining events wait for the next
                    // tick.
                    result = Globals.restApi.PostAnalyticsEvent(analyticsEvent);
                    _logger.InfoFormat("Event Name: {0}", analyticsEvent.EventName);
                    // Only status 200 counts as success; a null response or any other code,
                    // including other 2xx codes, counts as failure.
                    if (result != null && result.StatusCode == 200)
                    {
                        _logger.Info("Event posted successfully.");
                        count++;
                    }
                    else
                    {
                        _logger.Info("Failed to post analytics event.");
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
                // Nothing is queued for an event without a name, and Globals.eventData is then
                // left as it is. The array must hold at least 58 entries (indices 0 to 57); a
                // shorter or null array throws, the error is logged below, and nothing is queued.
                if(String.IsNullOrEmpty(data[0]))
                    return;
                var analyticsEvent = new GalbeNex.SecurePerimeter.Models.Analytics();

                analyticsEvent.EventName = String.IsNullOrEmpty(data[0]) ? null : data[0];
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
                // When its slot is empty, EnterpriseId keeps whatever value the new event object
                // already had instead of being set to null; EnterpriseName below works the same
                // way.
                analyticsEvent.EventData.EnterpriseId = String.IsNullOrEmpty(data[15]) ? analyticsEvent.EventData.EnterpriseId : data[15];
                analyticsEvent.EventData.ErrorStatus = String.IsNullOrEmpty(data[16]) ? null : data[16];
                analyticsEvent.EventData.IdpURL = String.IsNullOrEmpty(data[17]) ? null : data[17];
                analyticsEvent.EventData.MeetingTitle = String.IsNullOrEmpty(data[18]) ? null : data[18];
                analyticsEvent.EventData.StartTime = String.IsNullOrEmpty(data[19]) ? null : data[19];
                analyticsEvent.EventData.EndTime = String.IsNullOrEmpty(data[20]) ? null : data[20];
                analyticsEvent.EventData.RecurrencePattern = String.IsNullOrEmpty(data[21]) ? null : data[21];
                // The boolean fields are presence flags: any non-empty text, even "false" or "0",
                // makes them true, and only null or empty gives false.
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
                // The shared array is cleared after queuing, whichever array was passed in, so
                // values from one event do not carry into the next.
                NullifyStringArray();
            }
            catch (Exception ex)
            {
                _logger.Error("Exception in enqueuing events to the global event queue.", ex);
            }
        }

        public static void NullifyStringArray()
        {
            // Every slot is set to null while the array keeps its length, so the next
            // EnqueueEvents call can still index all its slots.
            for (int i = 0; i < Globals.eventData.Length; i++)
            {
                Globals.eventData[i] = null;
            }
        }
    }
}
