/*
 * Translates between Outlook appointment items and the meeting-service data model, and drives
 * meeting creation, lookup and content retrieval through MeetingRequestHandler and the REST
 * client. In the outbound direction, ComposeAppointmentToScheduleMeeting fills a ScheduledMeeting
 * from the appointment's recurrence, times, stored option JSON, subject and resolved attendee
 * addresses. In the inbound direction, server meeting data, room settings and recording info are
 * merged into option JSON kept in a custom user property on the appointment. The Init methods fill
 * the Globals default personal and scheduled settings, and UpdateUserAdvancedSettings later reads
 * them, so the Init methods must run first. Most methods catch exceptions, log them, and report
 * failure as a bad-request status code or false; they release the COM objects they obtain through
 * ComObjects.Release.
 */
using GalbeNex.Properties;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using System;
using System.Net.Mail;
using System.Runtime.InteropServices;
using Convert = System.Convert;
using Exception = System.Exception;

namespace GalbeNex.MeetingRequestHandler
{
    using Resources = GalbeNex.Properties.Resources;

    /// <summary>
    /// Apart from RestApi, which needs an instance, every member here is static;
    /// GetAccessPermissionNoError creates an instance just to reach RestApi.
    /// </summary>
    internal class MeetingDataComposer
    {
        /// <summary>
        /// One logger serves every static and instance method here; errors are logged through it
        /// rather than rethrown.
        /// </summary>
        private static log4net.ILog _logger = log4net.LogManager.GetLogger(typeof(MeetingDataComposer));
        /// <summary>
        /// Replaced with a newly built client on each RestApi call, so nothing from an earlier
        /// client is reused.
        /// </summary>
        private SecurePerimeterRestApi _restApi;
        /// <summary>
        /// Holds the server address used by the most recent RestApi call, after the blank-input
        /// fallback has been applied.
        /// </summary>
        private string _apiServerUri;

        /// <summary>
        /// Builds a new REST client for the given server address and attaches the stored OAuth
        /// token for the SAML and PASSWORD profiles. Any other profile gets a client with no token
        /// set here.
        /// </summary>
        public SecurePerimeterRestApi RestApi(string apiServerUri)
        {
            if (string.IsNullOrWhiteSpace(apiServerUri))
            {
                // Blank input falls back to the configured service URL; for example, both "" and "
                // " resolve to Globals.RALSATIX_REST_SERVICE_URL.
                _apiServerUri = Globals.RALSATIX_REST_SERVICE_URL;
            }
            else
            {
                _apiServerUri = apiServerUri;
            }
            _restApi = new SecurePerimeterRestApi(_apiServerUri);
            // The profile comparison is exact and case-sensitive, so a stored value such as "saml"
            // skips the token step.
            if (Globals.RALSATIXSettings.Profile == "SAML" || Globals.RALSATIXSettings.Profile == "PASSWORD")
            {
                var accessTokenString = Globals.RALSATIXSettings.LoadAccessToken();
                // The stored token string is read as key=value, and all the text after the first
                // '=' is parsed as OAuth JSON. A string with no '=' throws here.
                var accessTokenStr = accessTokenString.Split(new char[] { '=' }, 2)[1];
                // Deserialization failures are not caught here. They propagate to the caller,
                // which in this file is GetAccessPermissionNoError; its catch turns them into a
                // bad-request code.
                var accessToken = JsonDataHelper.Deserialize<OAuthResponse>(accessTokenStr);

                _restApi.OAuthToken = accessToken;
            }
            return _restApi;
        }

        /// <summary>
        /// Fills meetingData from the appointment in a fixed order: recurrence, then time zone and
        /// start/end times, then stored advanced options, then title, then attendees. The three
        /// helpers catch their own exceptions, so if one fails its fields keep their previous
        /// values and the remaining steps still run. An exception in the title or attendee steps is
        /// caught below and logged, which leaves meetingData partly filled.
        /// </summary>
        public static void ComposeAppointmentToScheduleMeeting(AppointmentItem apptItem, ref ScheduledMeeting meetingData)
        {
            try
            {
                ComposeRecurrence(ref meetingData, apptItem);
                ComposeDate(ref meetingData, apptItem);
                ComposeAdvanceMeetingOption(ref meetingData, apptItem);
                // An empty subject is replaced by the localized no_subject text, so the composed
                // meeting never has an empty title.
                if (string.IsNullOrEmpty(apptItem.Subject))
                    meetingData.Title = Resources.no_subject;
                else
                    meetingData.Title = apptItem.Subject;

                // The description is sent empty; none of the appointment body is copied into the
                // meeting data.
                meetingData.Description = "";
                Recipients recips = apptItem.Recipients;
                Recipient recip = null;
                AddressEntry addrEntry = null;
                if (recips.Count > 0)
                {
                    // Outlook collections are 1-based, so the loop runs from Count down to 1. For
                    // example, with three recipients it visits 3, 2 and 1, and attendees are
                    // appended in the reverse of their order on the appointment.
                    for (int i = recips.Count; i >= 1; i--)
                    {
                        recip = recips[i];
                        addrEntry = recip.AddressEntry;

                        // The address is resolved by entry type. Plain SMTP and contact entries
                        // use the recipient address directly, while Exchange users and lists need
                        // their primary SMTP address. Any other type leaves emailId empty, and
                        // that recipient is skipped.
                        OlAddressEntryUserType addrType = addrEntry.AddressEntryUserType;
                        string emailId = string.Empty;
                        switch (addrType)
                        {
                            case OlAddressEntryUserType.olOutlookContactAddressEntry:
                            case OlAddressEntryUserType.olSmtpAddressEntry:
                                {
                                    emailId = recip.Address;
                                    break;
                                }
                            case OlAddressEntryUserType.olExchangeUserAddressEntry:
                            case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                                {
                                    // GetExchangeUser can return null, in which case no address is
                                    // taken for this recipient.
                                    ExchangeUser user = addrEntry.GetExchangeUser();
                                    if (user != null)
                                    {
                                        emailId = user.PrimarySmtpAddress;
                                        ComObjects.Release(user);
                                    }
                                    break;
                                }
                            // Outlook distribution lists share this branch with Exchange lists.
                            // When GetExchangeDistributionList returns null, emailId stays empty
                            // and the recipient is skipped.
                            case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            case OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                                {
                                    ExchangeDistributionList exList = addrEntry.GetExchangeDistributionList();
                                    if (exList != null)
                                    {
                                        emailId = exList.PrimarySmtpAddress;
                                        ComObjects.Release(exList);
                                    }
                                    break;
                                }
                        }

                        // Only non-blank addresses that MailAddress accepts become attendees. For
                        // example, a value such as "room1" with no @ fails parsing and is dropped.
                        if (!string.IsNullOrWhiteSpace(emailId))
                        {
                            if (IsValidEmailAddress(emailId))
                            {
                                var attendee = new Attendee();
                                attendee.Email = emailId;
                                meetingData.attendees.Add(attendee);
                            }
                        }

                        // Each recipient's COM objects are released and nulled inside the loop, so
                        // references do not pile up across iterations.
                        ComObjects.Release(addrEntry);
                        addrEntry = null;
                        ComObjects.Release(recip);
                        recip = null;
                    }
                }
                // Final cleanup releases whatever the loop still holds, then releases the
                // Recipients collection itself.
                if (addrEntry != null)
                {
                    ComObjects.Release(addrEntry);
                    addrEntry = null;
                }
                if (recip != null)
                {
                    ComObjects.Release(recip);
                    recip = null;
                }
                if (recips != null)
                {
                    ComObjects.Release(recips);
                    recips = null;
                }

                // Logs the composed values. For a non-recurring appointment, RecurrenceCount is
                // whatever value the pattern already held, because ComposeRecurrence does not
                // touch it.
                _logger.InfoFormat("Meeting Data - Name:{0}, TZ:{1}, Start:{2}, End:{3}, OccurenceCount:{4}", meetingData.Title,
                    meetingData.Timezone, meetingData.StartTime, meetingData.EndTime, meetingData.RecurrencePattern.RecurrenceCount);
            }
            catch (Exception ex)
            {
                // This catch covers the title and attendee steps; the exception is logged and not
                // passed on to the caller.
                _logger.Error("Failed to read address list", ex);
            }            
        }
        

        /// <summary>
        /// Refreshes the appointment's stored advanced-option JSON from server data and returns an
        /// HTTP-style status code. Room settings and then recording settings must be fetched
        /// successfully first. Next, the personal-meeting flag decides whether to fetch the user's
        /// personal meeting or the scheduled meeting named by the stored meeting ID. Finally,
        /// everything is passed to ComposeServerAdvanceMeetingOptions. A failed precondition yields
        /// bad request or the failing call's own status.
        /// </summary>
        public static int GetMeetingAdvancedOptionsFromServer(ref AppointmentItem apptItem)
        {
            bool bPersonalMeeting = false;
            // Starts as success and is overwritten by whichever step decides the outcome.
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            ScheduledMeeting retrievedMeeting = null;
            try
            {
                // Placeholder until the stored ID is read; it is parsed only after being replaced
                // by the property value.
                string meetingId = "000";
                var userRoomSettings = Globals.MeetingScheduler.GetUserRoomSettings();
                if ((userRoomSettings != null) && (userRoomSettings.StatusCode == Constants.HTTP_SUCCESS_CODE))
                {
                    var userRecordingSetting = Globals.MeetingScheduler.GetUserRecordingSetting();
                    if ((userRecordingSetting != null) && (userRecordingSetting.StatusCode == Constants.HTTP_SUCCESS_CODE))
                    {
                        // The property collection is released after composition has finished using
                        // the item.
                        UserProperties props = apptItem.UserProperties;
                        if (props != null)
                        {
                            // A missing flag leaves bPersonalMeeting false, so the item is treated
                            // as a scheduled meeting. Convert.ToBoolean throws on a value it
                            // cannot parse, and that exception lands in the catch below.
                            UserProperty flagPersonalMeeting = props.Find(Resources.identifier_pm_tag, true);
                            if (flagPersonalMeeting != null)
                            {
                                bPersonalMeeting = Convert.ToBoolean(flagPersonalMeeting.Value);
                                ComObjects.Release(flagPersonalMeeting);
                                flagPersonalMeeting = null;
                            }

                            if (!bPersonalMeeting)
                            {
                                UserProperty meetingIdProperty = props.Find(Resources.identifier_RALSATIX_Mid, true);
                                if (meetingIdProperty != null)
                                {
                                    meetingId = meetingIdProperty.Value;
                                    // long.Parse throws for a non-numeric or too-large ID such as
                                    // "12a", and the catch then reports bad request.
                                    retrievedMeeting = Globals.MeetingScheduler.GetScheduledMeeting(long.Parse(meetingId));
                                    ComObjects.Release(meetingIdProperty);
                                    meetingIdProperty = null;
                                }
                                else
                                {
                                    // A scheduled meeting without a stored ID cannot be looked up,
                                    // so the method returns immediately.
                                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                                    _logger.Info("Failed to read meeting ID user property.");
                                    return responseCode;
                                }
                            }
                            else
                            {
                                // Personal meetings are looked up without an ID, since this server
                                // call takes none.
                                retrievedMeeting = Globals.MeetingScheduler.GetPersonalMeeting();
                            }

                            responseCode = retrievedMeeting.StatusCode;
                            // Options are written only when the server returned the meeting with a
                            // success status; otherwise the server's status is what the caller
                            // receives.
                            if ((retrievedMeeting != null) && (retrievedMeeting.StatusCode == Constants.HTTP_SUCCESS_CODE))
                            {
                                // A false result from composition is reported as bad request, even
                                // though the server call itself succeeded.
                                if (!ComposeServerAdvanceMeetingOptions(retrievedMeeting, userRoomSettings, userRecordingSetting, ref apptItem))
                                {
                                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                                    _logger.ErrorFormat("Error composing appointment advanced options:{0}", responseCode);
                                }
                            }

                            if (props != null)
                            {
                                ComObjects.Release(props);
                                props = null;
                            }
                        }
                        else
                        {
                            responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                            _logger.Info("Failed to read User Property collection.");
                            return responseCode;
                        }
                    }
                    else
                    {
                        // When the recording call returned an object, its own status code is
                        // passed back so the caller sees the server's reason; a null result maps
                        // to bad request.
                        if (userRecordingSetting != null)
                        {
                            responseCode = userRecordingSetting.StatusCode;
                        }
                        else
                        {
                            responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                        }
                        _logger.InfoFormat("REST call to fetch Recording Info failed. Status Code: {0}", responseCode);
                    }
                }
                else
                {
                    _logger.Info("Failed to fetch user room settings.");
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                    return responseCode;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including ID parsing and COM failures, is reported as bad
                // request.
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                _logger.Error("Error reading appointment advanced options", ex);
            }
            return responseCode;
        }

        /// <summary>
        /// Writes a JSON blob into the appointment's advanced-option property by merging three
        /// sources. Meeting switches come from meetingData, chat and recording availability from
        /// recInfo, and the large-meeting flag from roomSettings. The property is created as text
        /// if it is missing. For a personal meeting, the same object also becomes the global
        /// personal default. Returns false when the property cannot be obtained or an exception
        /// occurs.
        /// </summary>
        private static bool ComposeServerAdvanceMeetingOptions(ScheduledMeeting meetingData, UserRoomSettings roomSettings, UserRecordingInfo recInfo, ref AppointmentItem apptItem)
        {
            bool bReturn = true;
            try
            {
                UserProperties props = apptItem.UserProperties;
                 UserProperty advancedOptionProperty = props.Find(Resources.identifier_RALSATIX_AdvncMtngOpt);
                if (props != null)
                {
                    bool bPersonalMeeting = false;
                    // The personal flag is read again here rather than passed in, so this method
                    // follows whatever flag is stored on the item.
                    UserProperty flagPersonalMeeting = props.Find(Resources.identifier_pm_tag, true);
                    if (flagPersonalMeeting != null)
                    {
                        bPersonalMeeting = Convert.ToBoolean(flagPersonalMeeting.Value);
                    }
                    
                    if (advancedOptionProperty == null)
                    {
                        // Add creates the property as olText; the third argument also adds it to
                        // the folder fields.
                        advancedOptionProperty = props.Add(Resources.identifier_RALSATIX_AdvncMtngOpt, OlUserPropertyType.olText, true);
                    }

                    if (advancedOptionProperty != null)
                    {
                        // Fields not assigned below keep the values of a newly constructed
                        // UserAdvanceMeetingSettings; MakeDefault is one of them.
                        UserAdvanceMeetingSettings advanceOption = new UserAdvanceMeetingSettings();
                        advanceOption.AddAttendeePasscode = meetingData.AddAttendeePasscode;
                        advanceOption.DisallowChat = meetingData.AdvancedMeetingOptions.DisallowChat;
                        advanceOption.EncryptionType = meetingData.AdvancedMeetingOptions.EncryptionType;
                        advanceOption.MeetingRecording = meetingData.AdvancedMeetingOptions.MeetingRecording;
                        advanceOption.ModeratorLess = meetingData.AdvancedMeetingOptions.ModeratorLess;
                        advanceOption.MuteOnEntry = meetingData.AdvancedMeetingOptions.MuteOnEntry;
                        advanceOption.PublishMeeting = meetingData.AdvancedMeetingOptions.PublishMeeting;
                        advanceOption.QuietMode = meetingData.QuietMode;
                        advanceOption.ShowAllAttendeesInMeetingInvite = meetingData.AdvancedMeetingOptions.ShowAllAttendeesInMeetingInvite;
                        advanceOption.VideoBestFit = meetingData.AdvancedMeetingOptions.VideoBestFit;

                        // Chat and recording availability come from the user's recording info, not
                        // from the meeting.
                        advanceOption.ChatAvailable = recInfo.ChatMessaging;
                        advanceOption.RecordingAvailable = recInfo.RecordingStatus;

                        advanceOption.LargeMeetingsEnabled = roomSettings.LargeMeetingsEnabled;
                        var jsonAdvMeetingOption = JsonDataHelper.Serialize<UserAdvanceMeetingSettings>(advanceOption);
                        // Assigning Value changes the item in memory; this method does not save
                        // the item.
                        advancedOptionProperty.Value = jsonAdvMeetingOption;

                        if (bPersonalMeeting)
                        {
                            // The global personal default now refers to this object, and
                            // UpdateUserAdvancedSettings later reads that global for personal
                            // meetings.
                            Globals.DefaultPersonalMeetingSettings = advanceOption;
                        }
                    }
                    else
                    {
                        bReturn = false;
                    }

                    if (flagPersonalMeeting != null)
                    {
                        ComObjects.Release(flagPersonalMeeting);
                        flagPersonalMeeting = null;
                    }
                }
                else
                {
                    _logger.Info("Error in reading user properties of Appointment Item.");
                    return false;
                }

                if (advancedOptionProperty != null)
                {
                    ComObjects.Release(advancedOptionProperty);
                    advancedOptionProperty = null;
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception e)
            {
                bReturn = false;
                _logger.Error("Error composing appointment advanced options"  + Environment.NewLine + e.Message, e);
            }
            return bReturn;
        }

        /// <summary>
        /// Prepares default option JSON for a new appointment and marks it as personal or
        /// scheduled. It fetches the user's aggregate info and refreshes both global default
        /// objects. It then checks the local setting UseMyMeetingId: true marks the item personal
        /// and writes the personal defaults, while false marks it scheduled and writes the
        /// scheduled defaults. Returns true only in the scheduled case; a caught exception is
        /// logged and returns false.
        /// </summary>
        public static bool SaveDefaultUserSettings(UserRoomSettings userRoomSettings, ref AppointmentItem apptItem, ScheduledMeeting personalMeeting)
        {
            bool scheduledMeeting = false;
            try
            {
                string advOption = "";
                UserAggregateInfo info = Globals.MeetingScheduler.GetUserMeetingInformation();
                // The aggregate info is stored globally before use, so the global reflects this
                // fetch even if a later step throws.
                Globals.UserAggregateMeetingInfo = info;
                // Both defaults are rebuilt before one of them is serialized below, so the JSON
                // reflects the data just fetched.
                InitPersonalMeetingSettings(personalMeeting, userRoomSettings);
                InitScheduledMeetingSettings(info, userRoomSettings);

                UserProperties props = apptItem.UserProperties;
                RALSATIXSettings settings = RALSATIXSettings.GetRALSATIXSettings();
              
                // The personal flag is added as a yes/no property, and its Value is set from the
                // string form of a bool, "True" or "False".
                UserProperty personalFlag = props.Add(Resources.identifier_pm_tag, OlUserPropertyType.olYesNo, false);
                // UseMyMeetingId comes from the locally loaded settings, not from the server, and
                // it selects which defaults are written.
                if (settings.UseMyMeetingId)
                {
                    personalFlag.Value = Convert.ToString(true);
                    advOption = JsonDataHelper.Serialize<UserAdvanceMeetingSettings>(Globals.DefaultPersonalMeetingSettings);
                }
                else
                {
                    scheduledMeeting = true;
                    personalFlag.Value = Convert.ToString(false);
                    advOption = JsonDataHelper.Serialize<UserAdvanceMeetingSettings>(Globals.DefaultScheduledMeetingSettings);
                }
                // UIHelper writes the chosen JSON onto the appointment item.
                UIHelper.UpdateMeetingItemAdvancedSettings(ref apptItem, advOption);

                if (personalFlag != null)
                {
                    ComObjects.Release(personalFlag);
                    personalFlag = null;
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to save default user settings in appointment item", ex);
            }
            return scheduledMeeting;
        }

        /// <summary>
        /// Copies Outlook's recurrence into meetingData.RecurrencePattern for recurring items only;
        /// a single appointment leaves the pattern untouched. Each Outlook recurrence type maps to
        /// DAILY, WEEKLY, MONTHLY or YEARLY, and only the fields that type uses are set.
        /// </summary>
        private static void ComposeRecurrence(ref ScheduledMeeting meetingData, AppointmentItem apptItem)
        {
            try
            {
                if (apptItem.IsRecurring)
                {
                    Microsoft.Office.Interop.Outlook.RecurrencePattern patt = apptItem.GetRecurrencePattern();
                    switch (patt.RecurrenceType)
                    {
                        case OlRecurrenceType.olRecursDaily:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.DAILY;
                                // Interval is the step in days and is passed on unchanged as
                                // Frequency; for example, every other day gives 2.
                                meetingData.RecurrencePattern.Frequency = patt.Interval;
                                break;
                            }

                        case OlRecurrenceType.olRecursWeekly:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.WEEKLY;
                                meetingData.RecurrencePattern.Frequency = patt.Interval;
                                // The Outlook day mask keeps its bit flags; for example, Monday
                                // (2) plus Wednesday (8) gives 10.
                                meetingData.RecurrencePattern.DaysOfWeekMask = (int)patt.DayOfWeekMask;
                                break;
                            }

                        case OlRecurrenceType.olRecursMonthly:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.MONTHLY;
                                meetingData.RecurrencePattern.Frequency = patt.Interval;
                                // Absolute monthly recurrence: for example, every 3 months on day
                                // 15 gives Frequency 3 and DayOfMonth 15.
                                meetingData.RecurrencePattern.DayOfMonth = patt.DayOfMonth;
                                break;
                            }
                        // Relative monthly recurrence shares the MONTHLY type. It is told apart by
                        // setting WeekOfMonth and DaysOfWeekMask instead of DayOfMonth.
                        case OlRecurrenceType.olRecursMonthNth:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.MONTHLY;
                                meetingData.RecurrencePattern.Frequency = patt.Interval;
                                // This cast relies on WeekOfMonthType using the same numbers as
                                // Outlook's Instance value.
                                meetingData.RecurrencePattern.WeekOfMonth = (WeekOfMonthType)patt.Instance;
                                meetingData.RecurrencePattern.DaysOfWeekMask = (int)patt.DayOfWeekMask;
                                break;
                            }

                        case OlRecurrenceType.olRecursYearly:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.YEARLY;
                                // For yearly patterns Outlook gives Interval in months, so it is
                                // divided by 12; for example, 12 gives Frequency 1 and 24 gives 2.
                                // Integer division drops any remainder.
                                meetingData.RecurrencePattern.Frequency = patt.Interval / 12;
                                // Like the week cast, the month cast depends on MonthOfYearType
                                // matching Outlook's month numbers.
                                meetingData.RecurrencePattern.MonthOfYear = (MonthOfYearType)patt.MonthOfYear;
                                meetingData.RecurrencePattern.DayOfMonth = patt.DayOfMonth;
                                break;
                            }

                        case OlRecurrenceType.olRecursYearNth:
                            {
                                meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.YEARLY;
                                meetingData.RecurrencePattern.Frequency = patt.Interval / 12;
                                meetingData.RecurrencePattern.DaysOfWeekMask = (int)patt.DayOfWeekMask;
                                meetingData.RecurrencePattern.WeekOfMonth = (WeekOfMonthType)patt.Instance;
                                meetingData.RecurrencePattern.MonthOfYear = (MonthOfYearType)patt.MonthOfYear;
                                break;
                            }

                        default:
                            break;
                    }

                    // A pattern with an end sends its occurrence count as a string, and a
                    // never-ending pattern sends "0". EndDate is cleared in both cases, so the end
                    // is expressed only through the count.
                    if (!patt.NoEndDate)
                    {
                        meetingData.RecurrencePattern.RecurrenceCount = patt.Occurrences.ToString();
                        meetingData.RecurrencePattern.EndDate = null;
                    }
                    else
                    {
                        meetingData.RecurrencePattern.RecurrenceCount = "0";
                        meetingData.RecurrencePattern.EndDate = null;
                    }

                    if (patt != null)
                    {
                        ComObjects.Release(patt);
                        patt = null;
                    }

                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Treats an address as valid when the MailAddress constructor parses it without a
        /// FormatException. Other exceptions from the constructor are not caught here, and the
        /// caller in this file passes only non-blank strings.
        /// </summary>
        private static bool IsValidEmailAddress(string emailAddress)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(emailAddress);
                return true;
            }
            catch (System.FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the time zone ID and expresses start and end as whole milliseconds after
        /// Globals.EPOCH_TIME in UTC. Each local time is converted to UTC, the epoch ticks are
        /// subtracted from its Ticks (100-nanosecond units), and the difference is divided by
        /// 10,000. For example, a UTC start 36,000,000,000 ticks after the epoch gives 3,600,000,
        /// which is one hour.
        /// </summary>
        private static void ComposeDate(ref ScheduledMeeting meetingData, AppointmentItem apptItem)
        {
            try
            {
                // If the system has no zone with Outlook's ID, FindSystemTimeZoneById throws and
                // none of the three fields is set.
                TimeZoneInfo apptTZ = TimeZoneInfo.FindSystemTimeZoneById(apptItem.StartTimeZone.ID);
                meetingData.Timezone = apptTZ.Id;
                // Integer division truncates any sub-millisecond part; for example, 15,000 ticks
                // becomes 1.
                meetingData.StartTime = (apptItem.Start.ToUniversalTime().Ticks - Globals.EPOCH_TIME) / 10000;
                meetingData.EndTime = (apptItem.End.ToUniversalTime().Ticks - Globals.EPOCH_TIME) / 10000;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Loads the option JSON stored on the appointment and copies ten of its settings into
        /// meetingData. When the property is absent, meetingData keeps its current options. If the
        /// JSON cannot be deserialized, the exception is logged and no option is copied.
        /// </summary>
        public static void ComposeAdvanceMeetingOption(ref ScheduledMeeting meetingData, AppointmentItem apptItem)
        {
            try
            {
                UserProperties props = apptItem.UserProperties;
                UserProperty advancedOptionProperty = props.Find(Resources.identifier_RALSATIX_AdvncMtngOpt);
                if (advancedOptionProperty != null)
                {
                    UserAdvanceMeetingSettings advancedOptions = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>((string)advancedOptionProperty.Value);
                    // ShowAllAttendeesInMeetingInvite and the availability flags are not copied,
                    // so those fields in meetingData keep their previous values.
                    meetingData.AdvancedMeetingOptions.EncryptionType = advancedOptions.EncryptionType;
                    meetingData.AdvancedMeetingOptions.ModeratorLess = advancedOptions.ModeratorLess;
                    meetingData.AdvancedMeetingOptions.PublishMeeting = advancedOptions.PublishMeeting;
                    meetingData.AdvancedMeetingOptions.VideoBestFit = advancedOptions.VideoBestFit;
                    meetingData.AddAttendeePasscode = advancedOptions.AddAttendeePasscode;
                    meetingData.AdvancedMeetingOptions.DisallowChat = advancedOptions.DisallowChat;
                    meetingData.AdvancedMeetingOptions.MeetingRecording = advancedOptions.MeetingRecording;
                    meetingData.AdvancedMeetingOptions.MuteOnEntry = advancedOptions.MuteOnEntry;
                    meetingData.QuietMode = advancedOptions.QuietMode;
                    meetingData.AdvancedMeetingOptions.MakeDefault = advancedOptions.MakeDefault;
                }
                if (advancedOptionProperty != null)
                {
                    ComObjects.Release(advancedOptionProperty);
                    advancedOptionProperty = null;
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Refreshes the global personal-meeting defaults in place. The values come from the
        /// personal meeting's own options plus the room's chat, recording and large-meeting flags.
        /// The global object is created on first use and then reused, so anything holding the same
        /// reference sees the new values.
        /// </summary>
        public static void InitPersonalMeetingSettings(ScheduledMeeting meeting, UserRoomSettings room)
        {
            try
            {
                if (Globals.DefaultPersonalMeetingSettings == null)
                {
                    Globals.DefaultPersonalMeetingSettings = new UserAdvanceMeetingSettings();
                }

                Globals.DefaultPersonalMeetingSettings.AddAttendeePasscode = meeting.AddAttendeePasscode;
                Globals.DefaultPersonalMeetingSettings.QuietMode = meeting.QuietMode;
                Globals.DefaultPersonalMeetingSettings.DisallowChat = meeting.AdvancedMeetingOptions.DisallowChat;
                Globals.DefaultPersonalMeetingSettings.ChatAvailable = room.ChatAvailable;
                Globals.DefaultPersonalMeetingSettings.EncryptionType = meeting.AdvancedMeetingOptions.EncryptionType;
                Globals.DefaultPersonalMeetingSettings.MeetingRecording = meeting.AdvancedMeetingOptions.MeetingRecording;
                Globals.DefaultPersonalMeetingSettings.RecordingAvailable = room.RecordingAvailable;
                Globals.DefaultPersonalMeetingSettings.ModeratorLess = meeting.AdvancedMeetingOptions.ModeratorLess;
                Globals.DefaultPersonalMeetingSettings.MuteOnEntry = meeting.AdvancedMeetingOptions.MuteOnEntry;
                Globals.DefaultPersonalMeetingSettings.PublishMeeting = meeting.AdvancedMeetingOptions.PublishMeeting;
                Globals.DefaultPersonalMeetingSettings.ShowAllAttendeesInMeetingInvite = meeting.AdvancedMeetingOptions.ShowAllAttendeesInMeetingInvite;
                Globals.DefaultPersonalMeetingSettings.VideoBestFit = meeting.AdvancedMeetingOptions.VideoBestFit;
                Globals.DefaultPersonalMeetingSettings.LargeMeetingsEnabled = room.LargeMeetingsEnabled;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Refreshes the global scheduled-meeting defaults from two sources. Most meeting switches
        /// come from the aggregate room info. Chat and recording availability, encryption,
        /// recording and the large-meeting flag come from the room settings.
        /// </summary>
        public static void InitScheduledMeetingSettings(UserAggregateInfo info, UserRoomSettings userRoomSettings)
        {
            try
            {
                if (Globals.DefaultScheduledMeetingSettings == null)
                {
                    Globals.DefaultScheduledMeetingSettings = new UserAdvanceMeetingSettings();
                }

                // New scheduled meetings start without an attendee passcode, regardless of any
                // server data.
                Globals.DefaultScheduledMeetingSettings.AddAttendeePasscode = false;
                Globals.DefaultScheduledMeetingSettings.QuietMode = info.Room.RoomInfo.QuietMode;
                Globals.DefaultScheduledMeetingSettings.DisallowChat = info.Room.RoomInfo.DisallowChat;
                Globals.DefaultScheduledMeetingSettings.ChatAvailable = userRoomSettings.ChatAvailable;
                Globals.DefaultScheduledMeetingSettings.EncryptionType = userRoomSettings.EncryptionType;
                Globals.DefaultScheduledMeetingSettings.MeetingRecording = userRoomSettings.MeetingRecording;
                Globals.DefaultScheduledMeetingSettings.RecordingAvailable = userRoomSettings.RecordingAvailable;
                Globals.DefaultScheduledMeetingSettings.ModeratorLess = info.Room.RoomInfo.ModeratorLess;
                Globals.DefaultScheduledMeetingSettings.MuteOnEntry = info.Room.RoomInfo.MuteOnEntry;
                Globals.DefaultScheduledMeetingSettings.PublishMeeting = info.Room.RoomInfo.PublishMeeting;
                // The invite-attendees switch is taken from the room's ShowAllParticipantsInIcs
                // value.
                Globals.DefaultScheduledMeetingSettings.ShowAllAttendeesInMeetingInvite = info.Room.RoomInfo.ShowAllParticipantsInIcs;
                Globals.DefaultScheduledMeetingSettings.VideoBestFit = info.Room.RoomInfo.VideoBestFit;
                Globals.DefaultScheduledMeetingSettings.LargeMeetingsEnabled = userRoomSettings.LargeMeetingsEnabled;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gathers billing, room and recording data through the request handler into one
        /// UserRoomSettings. The calls run in order and stop at the first failure. A billing
        /// failure returns null, while a failed room or recording fetch returns the object filled
        /// so far, so a non-null result does not by itself mean all three calls succeeded. An
        /// exception yields null.
        /// </summary>
        public static UserRoomSettings GetUserRoomSettings(MeetingRequestHandler request)
        {
            UserRoomSettings userRoomSettings = null;
            try
            {
                //fetch billing info
                var userBilling = new UserBillingInfo();
                // Billing is fetched first because its large-meeting flag is copied into the room
                // settings below.
                if (!request.FetchUserBillingInfo(ref userBilling))
                {
                    _logger.Warn("Failed to fetch user billing info");
                    return userRoomSettings;
                }

                //fetch room settings
                userRoomSettings = new UserRoomSettings();
                if (!request.FetchUserRoomSettings(ref userRoomSettings))
                {
                    _logger.Warn("Failed to fetch user room settings");
                    return userRoomSettings;
                }

                // The flag is applied after the room fetch, so that fetch, which fills this object
                // by reference, cannot overwrite it.
                userRoomSettings.LargeMeetingsEnabled = userBilling.LargeMeetingsEnabled;

                //fetch recording and chat info  
                var recordingSettings = new UserRecordingInfo();
                if (!request.FetchUserRecordingInfo(ref recordingSettings))
                {
                    _logger.Warn("Failed to fetch user recording or chat info");
                    return userRoomSettings;
                }

                userRoomSettings.RecordingAvailable = recordingSettings.RecordingStatus;
                userRoomSettings.ChatAvailable = recordingSettings.ChatMessaging;
                
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                // Any exception discards the partial data, and null is returned.
                userRoomSettings = null;
            }
            return userRoomSettings;
        }

        /// <summary>
        /// Rewrites existing option JSON from the current defaults and returns success or bad
        /// request. UIHelper.InitSchedulingSettings must succeed first; only then does
        /// UpdateUserAdvancedSettings run, and it reads the global defaults for the meeting type.
        /// existingOptions is replaced only when that update succeeds.
        /// </summary>
        public static int UpdateRALSATIXMeetingAdvancedOptions(MeetingRequestHandler request, bool scheduledMeeting, ref string existingOptions)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;

            try
            {
                if (UIHelper.InitSchedulingSettings(request))
                {
                    if (!UpdateUserAdvancedSettings(scheduledMeeting, ref existingOptions))
                    {
                        responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                    }
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
            }

            return responseCode;
        }

        /// <summary>
        /// Turns the appointment into a meeting and creates it on the server as either a scheduled
        /// or a personal meeting. The personal room settings are fetched first, and
        /// SaveDefaultUserSettings then writes default options and decides the meeting type. A
        /// blank subject or location gets a default, and a non-recurring item is moved to one hour
        /// from now. The matching create request is then sent, and a successful create adds a
        /// version property to the item.
        /// </summary>
        public static int CreateNewRALSATIXMeeting(ref AppointmentItem apptItem, UserRoomSettings userRoomSettings, MeetingRequestHandler request, ref bool scheduledMeeting)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            try
            {
                // The item is marked as a meeting before any server call, and nothing below
                // reverts this if those calls fail.
                apptItem.MeetingStatus = OlMeetingStatus.olMeeting;
                UserProperties props = apptItem.UserProperties;
                ScheduledMeeting personalMeeting = new ScheduledMeeting();
                if (request.FetchPersonalRoomSettings(ref personalMeeting))
                {
                    // The returned flag is also written back through the ref parameter, so the
                    // caller learns which kind of meeting was created.
                    scheduledMeeting = SaveDefaultUserSettings(userRoomSettings, ref apptItem, personalMeeting);
                    if (scheduledMeeting)
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = Resources.default_subject;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            // A personal meeting with no subject takes the title of the user's
                            // personal room.
                            apptItem.Subject = personalMeeting.Title;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(apptItem.Location))
                    {
                        apptItem.Location = Resources.default_location;
                    }

                    if (!apptItem.IsRecurring)
                    {
                        // Only single appointments are moved; recurring ones keep their pattern's
                        // times. The new start is the local time plus one hour; for example, 14:20
                        // becomes 15:20.
                        apptItem.Start = System.DateTime.Now.AddHours(1);
                    }

                    if (scheduledMeeting)
                    {
                        // The create call receives the item after all the defaults above have been
                        // applied.
                        responseCode = request.MeetingCreateRequest(apptItem);
                    }
                    else
                    {
                        responseCode = request.PersonalMeetingCreateRequest(apptItem);
                    }
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }

                // Only a successful create adds the version property, set to
                // Globals.APPOINTMENT_VERSION.
                if (responseCode == Constants.HTTP_SUCCESS_CODE)
                {
                    UserProperty meetingVersion = props.Add(Resources.identifier_meeting_version, OlUserPropertyType.olText, false);
                    if (meetingVersion != null)
                    {
                        meetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(meetingVersion);
                        meetingVersion = null;
                    }
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
            }

            return responseCode;
        }

        /// <summary>
        /// Follows the same steps as the other overload, except that a non-recurring appointment is
        /// moved to the given start instead of one hour from now.
        /// </summary>
        public static int CreateNewRALSATIXMeeting(ref AppointmentItem apptItem, UserRoomSettings userRoomSettings, MeetingRequestHandler request, ref bool scheduledMeeting, DateTime start)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            try
            {
                apptItem.MeetingStatus = OlMeetingStatus.olMeeting;
                UserProperties props = apptItem.UserProperties;
                ScheduledMeeting personalMeeting = new ScheduledMeeting();
                if (request.FetchPersonalRoomSettings(ref personalMeeting))
                {
                    scheduledMeeting = SaveDefaultUserSettings(userRoomSettings, ref apptItem, personalMeeting);
                    if (scheduledMeeting)
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = Resources.default_subject;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = personalMeeting.Title;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(apptItem.Location))
                    {
                        apptItem.Location = Resources.default_location;
                    }

                    if (!apptItem.IsRecurring)
                    {
                        apptItem.Start = start;
                        apptItem.Duration = apptItem.Duration;
                    }

                    if (scheduledMeeting)
                    {
                        responseCode = request.MeetingCreateRequest(apptItem);
                    }
                    else
                    {
                        responseCode = request.PersonalMeetingCreateRequest(apptItem);
                    }
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }

                if (responseCode == Constants.HTTP_SUCCESS_CODE)
                {
                    UserProperty meetingVersion = props.Add(Resources.identifier_meeting_version, OlUserPropertyType.olText, false);
                    if (meetingVersion != null)
                    {
                        meetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(meetingVersion);
                        meetingVersion = null;
                    }
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
            }

            return responseCode;
        }

        /// <summary>
        /// Sends a create request for the appointment through the global MeetingRequestHandler,
        /// without any of the defaulting done by CreateNewRALSATIXMeeting, and adds the version
        /// property on success.
        /// </summary>
        public static int ScheduleRALSATIXMeeting(ref AppointmentItem apptItem)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            try
            {
                MeetingRequestHandler reqAgent = Globals.MeetingRequestHandler;
                UserProperties props = apptItem.UserProperties;

                responseCode = reqAgent.MeetingCreateRequest(apptItem);
                if (responseCode == Constants.HTTP_SUCCESS_CODE)
                {
                    UserProperty meetingVersion = props.Add(Resources.identifier_meeting_version, OlUserPropertyType.olText, false);
                    if (meetingVersion != null)
                    {
                        meetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(meetingVersion);
                        meetingVersion = null;
                    }
                }

                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }  
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
            }

            return responseCode;
        }

        /// <summary>
        /// Confirms that the meeting can be fetched over REST and returns that fetch's status code.
        /// Personal meetings are fetched as the user's personal meeting, and others by the stored
        /// meeting ID. A new composer instance is created because RestApi is an instance method,
        /// and each RestApi call builds a new client carrying the currently stored token.
        /// </summary>
        public static int GetAccessPermissionNoError(ref AppointmentItem apptItem, MeetingRequestHandler request)
        {
            _logger.Info("Checking the access permission for this meeting item.");
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            bool bPersonalMeeting = false;
            MeetingDataComposer composer = new MeetingDataComposer();
            ScheduledMeeting retrievedMeeting = null;

            string meetingId = "000";
            try
            {
                UserProperties props = apptItem.UserProperties;

                if (props != null)
                {
                    UserProperty flagPersonalMeeting = props.Find(Resources.identifier_pm_tag, true);
                    if (flagPersonalMeeting != null)
                    {
                        bPersonalMeeting = Convert.ToBoolean(flagPersonalMeeting.Value);
                        ComObjects.Release(flagPersonalMeeting);
                        flagPersonalMeeting = null;
                    }

                    if (!bPersonalMeeting)
                    {
                        UserProperty meetingIdProperty = props.Find(Resources.identifier_RALSATIX_Mid, true);
                        if (meetingIdProperty != null)
                        {
                            meetingId = meetingIdProperty.Value;
                            // The configured service URL is passed in, so RestApi's blank-input
                            // fallback only matters if that setting itself is blank.
                            retrievedMeeting = composer.RestApi( Globals.RALSATIX_REST_SERVICE_URL).GetScheduledMeeting(long.Parse(meetingId));
                            ComObjects.Release(meetingIdProperty);
                            meetingIdProperty = null;
                        }
                        else
                        {
                            // Without an ID nothing is fetched, so retrievedMeeting stays null and
                            // the check below also yields bad request.
                            responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                            _logger.ErrorFormat("Error getting meeting:{0}", responseCode);
                        }
                    }
                    else
                    {
                        retrievedMeeting = composer.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetPersonalMeeting();
                    }

                    if (retrievedMeeting != null)
                    {
                        // The server's status code is returned as the result, whatever value it
                        // carries.
                        responseCode = retrievedMeeting.StatusCode;
                    }
                    else
                    {
                        responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                    }
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }
            }
            catch (Exception ex)
            {
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                _logger.Error(ex.Message, ex);
            }

            return responseCode;
        }

        /// <summary>
        /// Checks access by requesting the meeting's mail content for the moderator role, and
        /// returns that request's status code. A missing meeting ID gives bad request.
        /// </summary>
        public static int GetAccessPermission(ref AppointmentItem apptItem, MeetingRequestHandler request)
        {
            _logger.Info("Checking the access permission for the meeting item.");
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            try
            {
                UserProperties props = apptItem.UserProperties;

                if (props != null)
                {
                    string meetingId = "000";
                    string participantCode = "moderator";
                    UserProperty meetingIdProperty = props.Find(Resources.identifier_RALSATIX_Mid, true);
                    if (meetingIdProperty != null)
                    {
                        meetingId = meetingIdProperty.Value;
                        responseCode = request.GetMailContent(long.Parse(meetingId), ref participantCode, false);
                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }
                    else
                    {
                        responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                        _logger.ErrorFormat("Error reading mail content while creating:{0}", responseCode);
                    }                  
                }
            }
            catch(Exception ex)
            {
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                _logger.Error(ex.Message, ex);
            }

            return responseCode;
        }

        /// <summary>
        /// Fetches moderator and participant mail content for the appointment's meeting and stores
        /// the moderator content on the item. Moderator content for the stored ID is fetched first.
        /// If that succeeds, an item whose option JSON is in an old format has its options
        /// rewritten and is marked as updated. Scheduled meetings then fetch participant content
        /// or, for updated items, go through ProcessOldRALSATIXItem. Personal meetings fetch both
        /// contents from the personal meeting and, when updated, rebuild the meeting text in the
        /// Word editor.
        /// </summary>
        public static int GetMeetingICS(ref AppointmentItem apptItem, ref string moderatorContent, ref string participantContent, ref bool scheduledMeeting, MeetingRequestHandler request)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            // Declared outside the try so they can be released after it, including when an
            // exception was thrown.
            Inspector inspector = null;
            Microsoft.Office.Interop.Word.Document doc = null;

            try
            {
                bool bUpdatedMeeting = false;
                string advOptionsContent = "";
                UserProperties props = apptItem.UserProperties;
                if (props != null)
                {                    
                    string meetingId = "000";
                    UserProperty meetingIdProperty = props.Find(Resources.identifier_RALSATIX_Mid, true);
                    if (meetingIdProperty != null)
                    {
                        meetingId = meetingIdProperty.Value;
                        // The moderator content fetch also acts as the gate for the rest of the
                        // method: every later step runs only if it succeeds.
                        responseCode = request.GetMailContent(long.Parse(meetingId), ref moderatorContent, true);
                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }
                    else
                    {
                        responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                        _logger.ErrorFormat("Error reading mail content while creating:{0}", responseCode);
                    }

                    if(responseCode == Constants.HTTP_SUCCESS_CODE)
                    {
                        //Check for old updated items
                        UserProperty advancedOptionProperty = props.Find(Resources.identifier_RALSATIX_AdvncMtngOpt);
                        if (advancedOptionProperty != null)
                        {
                            advOptionsContent = advancedOptionProperty.Value;
                            // Old-format option JSON is rewritten from the current defaults for
                            // the meeting's type. The rewritten JSON is saved only if the update
                            // succeeds.
                            if(UIHelper.IsOldUnupdatedItem(advOptionsContent, ref apptItem))
                            {
                                bUpdatedMeeting = true;
                                if(UpdateRALSATIXMeetingAdvancedOptions(request, scheduledMeeting, ref advOptionsContent) == Constants.HTTP_SUCCESS_CODE)
                                {
                                    advancedOptionProperty.Value = advOptionsContent;
                                }
                            }
                            ComObjects.Release(advancedOptionProperty);
                        }

                        // scheduledMeeting is only read here; although passed by reference, this
                        // method never assigns it.
                        if (scheduledMeeting)
                        {
                            if (!bUpdatedMeeting)
                            {
                                _logger.InfoFormat("Creating RALSATIX scheduled meeting {0}", apptItem.Subject);
                                responseCode = request.GetMailContent(long.Parse(meetingId), ref participantContent, true);
                            }
                            else
                            {
                                // Old scheduled items get their content through
                                // ProcessOldRALSATIXItem instead of a plain participant fetch.
                                responseCode = UIHelper.ProcessOldRALSATIXItem(ref apptItem, request, ref moderatorContent, ref participantContent);
                            }
                        }
                        else
                        {
                            _logger.InfoFormat("Creating RALSATIX personal meeting {0}", apptItem.Subject);
                            // For personal meetings, the moderator content fetched by ID above is
                            // overwritten with the personal-meeting content.
                            responseCode = request.GetMailContentPersonalMeeting(ref moderatorContent);

                            if (responseCode == Constants.HTTP_SUCCESS_CODE)
                            {
                                // Participant content comes from the same personal-meeting call as
                                // the moderator content.
                                responseCode = request.GetMailContentPersonalMeeting(ref participantContent);
                                if (bUpdatedMeeting &&  responseCode == Constants.HTTP_SUCCESS_CODE)
                                {
                                    // Only updated personal meetings touch the editor. When the
                                    // inspector uses Word, tags are replaced and the old content
                                    // is cleared before new content is written.
                                    inspector = apptItem.GetInspector;
                                    if (inspector != null)
                                    {
                                        if (inspector.IsWordMail())
                                        {                                        
                                            doc = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;
                                            if (doc != null)
                                            {
                                                UIHelper.SearchReplaceTag(doc);
                                                UIHelper.ClearRALSATIXContent(doc);
                                            }
                                        }                                       
                                    }

                                    // Runs even when no Word editor was available, so the new
                                    // content is still added to the item.
                                    UIHelper.CreateRALSATIXContent(ref apptItem, moderatorContent, participantContent);
                                }
                            }
                            else
                            {
                                _logger.ErrorFormat("Error reading mail content while creating:{0}", responseCode);
                            }
                        }

                        //Moderator content tag on appointment
                        UserProperty contentTag = props.Add(Resources.identifier_RALSATIX_moderator_content, OlUserPropertyType.olText, false);
                        if (contentTag != null)
                        {
                            contentTag.Value = moderatorContent;
                            ComObjects.Release(contentTag);
                            contentTag = null;
                        }
                    }
                    ComObjects.Release(props);
                    props = null;
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }
            }
            catch (Exception ex)
            {
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                _logger.Error(ex.Message, ex);
            }
            // Released after the try, so they are freed on both the success and the exception
            // paths.
            if (doc != null)
            {
                ComObjects.Release(doc);
            }
            if (inspector != null)
            {
                ComObjects.Release(inspector);
            }

            return responseCode;
        }

        /// <summary>
        /// Follows GetMeetingICS step for step, with one difference: each GetMailContent call
        /// passes false instead of true as its last argument.
        /// </summary>
        public static int GetMeetingICSNoError(ref AppointmentItem apptItem, ref string moderatorContent, ref string participantContent, ref bool scheduledMeeting, MeetingRequestHandler request)
        {
            int responseCode = Constants.HTTP_SUCCESS_CODE;
            Inspector inspector = null;
            Microsoft.Office.Interop.Word.Document doc = null;

            try
            {
                bool bUpdatedMeeting = false;
                string advOptionsContent = "";
                UserProperties props = apptItem.UserProperties;
                if (props != null)
                {
                    string meetingId = "000";
                    UserProperty meetingIdProperty = props.Find(Resources.identifier_RALSATIX_Mid, true);
                    if (meetingIdProperty != null)
                    {
                        meetingId = meetingIdProperty.Value;
                        responseCode = request.GetMailContent(long.Parse(meetingId), ref moderatorContent, false);
                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }
                    else
                    {
                        responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                        _logger.ErrorFormat("Error reading mail content while creating:{0}", responseCode);
                    }

                    if (responseCode == Constants.HTTP_SUCCESS_CODE)
                    {
                        //Check for old updated items
                        UserProperty advancedOptionProperty = props.Find(Resources.identifier_RALSATIX_AdvncMtngOpt);
                        if (advancedOptionProperty != null)
                        {
                            advOptionsContent = advancedOptionProperty.Value;
                            if (UIHelper.IsOldUnupdatedItem(advOptionsContent, ref apptItem))
                            {
                                bUpdatedMeeting = true;
                                if (UpdateRALSATIXMeetingAdvancedOptions(request, scheduledMeeting, ref advOptionsContent) == Constants.HTTP_SUCCESS_CODE)
                                {
                                    advancedOptionProperty.Value = advOptionsContent;
                                }
                            }
                            ComObjects.Release(advancedOptionProperty);
                        }

                        if (scheduledMeeting)
                        {
                            if (!bUpdatedMeeting)
                            {
                                _logger.InfoFormat("Creating RALSATIX scheduled meeting {0}", apptItem.Subject);
                                responseCode = request.GetMailContent(long.Parse(meetingId), ref participantContent, false);
                            }
                            else
                            {
                                responseCode = UIHelper.ProcessOldRALSATIXItem(ref apptItem, request, ref moderatorContent, ref participantContent);
                            }
                        }
                        else
                        {
                            _logger.InfoFormat("Creating RALSATIX personal meeting {0}", apptItem.Subject);
                            responseCode = request.GetMailContentPersonalMeeting(ref moderatorContent);

                            if (responseCode == Constants.HTTP_SUCCESS_CODE)
                            {
                                responseCode = request.GetMailContentPersonalMeeting(ref participantContent);
                                if (bUpdatedMeeting && responseCode == Constants.HTTP_SUCCESS_CODE)
                                {
                                    inspector = apptItem.GetInspector;
                                    if (inspector != null)
                                    {
                                        if (inspector.IsWordMail())
                                        {
                                            doc = inspector.WordEditor as Microsoft.Office.Interop.Word.Document;
                                            if (doc != null)
                                            {
                                                UIHelper.SearchReplaceTag(doc);
                                                UIHelper.ClearRALSATIXContent(doc);
                                            }
                                        }
                                    }

                                    UIHelper.CreateRALSATIXContent(ref apptItem, moderatorContent, participantContent);
                                }
                            }
                            else
                            {
                                _logger.ErrorFormat("Error reading mail content while creating:{0}", responseCode);
                            }
                        }

                        //Moderator content tag on appointment
                        UserProperty contentTag = props.Add(Resources.identifier_RALSATIX_moderator_content, OlUserPropertyType.olText, false);
                        if (contentTag != null)
                        {
                            contentTag.Value = moderatorContent;
                            ComObjects.Release(contentTag);
                            contentTag = null;
                        }
                    }
                    ComObjects.Release(props);
                    props = null;
                }
                else
                {
                    responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                }
            }
            catch (Exception ex)
            {
                responseCode = Constants.HTTP_BAD_REQUEST_CODE;
                _logger.Error(ex.Message, ex);
            }
            if (doc != null)
            {
                ComObjects.Release(doc);
            }
            if (inspector != null)
            {
                ComObjects.Release(inspector);
            }

            return responseCode;
        }

        /// <summary>
        /// Rebases stored option JSON on the current defaults for the meeting type. The JSON is
        /// parsed, MakeDefault is cleared, six fields are taken from the matching global default,
        /// and the result is serialized back into currentOptions. Fields such as encryption, quiet
        /// mode and moderator-less keep their stored values. If parsing fails or the chosen default
        /// is null, the exception is logged and false is returned. currentOptions then keeps its
        /// old value, because it is assigned only at the end.
        /// </summary>
        public static bool UpdateUserAdvancedSettings(bool scheduledMeeting, ref string currentOptions)
        {
            bool bReturn = true;
            try
            {
                UserAdvanceMeetingSettings meetingOptions = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>(currentOptions);
                UserAdvanceMeetingSettings roomSettings = null;
                if (scheduledMeeting)
                {
                    roomSettings = Globals.DefaultScheduledMeetingSettings;
                }
                else
                {
                    roomSettings = Globals.DefaultPersonalMeetingSettings;
                }

                // For example, stored JSON with MuteOnEntry true combined with a default whose
                // MuteOnEntry is false comes out false, while its stored EncryptionType is kept.
                meetingOptions.MakeDefault = false;
                meetingOptions.ChatAvailable = roomSettings.ChatAvailable;
                meetingOptions.LargeMeetingsEnabled = roomSettings.LargeMeetingsEnabled;
                meetingOptions.MeetingRecording = roomSettings.MeetingRecording;
                meetingOptions.RecordingAvailable = roomSettings.RecordingAvailable;
                meetingOptions.DisallowChat = roomSettings.DisallowChat;
                meetingOptions.MuteOnEntry = roomSettings.MuteOnEntry;
                               
                currentOptions = JsonDataHelper.Serialize<UserAdvanceMeetingSettings>(meetingOptions);
            }
            catch (Exception ex)
            {
                bReturn = false;
                _logger.Error("Failed to update user settings in appointment item from earlier version.", ex);
            }
            return bReturn;
        }
    }
}
