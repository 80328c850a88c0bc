/*
 * Turns an Outlook appointment into a delegate meeting on the remote service and keeps the link
 * between the two as custom user properties on the item. Creation composes a
 * DelegateScheduledMeeting from the item (recurrence, UTC times, title, attendees) and sends it
 * through Globals.restApi. It then stamps the returned meeting id, a personal-meeting flag and a
 * version string onto the item. The access-check and ICS methods later find those same properties
 * by name, so they only work on items that a create method has already stamped. Every Outlook COM
 * object the code obtains is handed to ComObjects.Release once it is done with it.
 */
using System;
using System.Diagnostics;
using log4net;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Newtonsoft.Json;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Ribbon;
using System.Runtime.InteropServices;

namespace GalbeNex.MeetingRequestHandler
{
    /// <summary>
    /// Holds only static members. Apart from the logger and Globals, each method works solely on
    /// the appointment and data passed to it.
    /// </summary>
    class DelegateMeetingDataComposer
    {
        private static ILog _logger = LogManager.GetLogger(typeof(DelegateMeetingDataComposer));

        /// <summary>
        /// Fills meetingData from the item in a fixed order: recurrence, times, title, description,
        /// then attendees. It expects meetingData.attendees and meetingData.RecurrencePattern to be
        /// non-null. A null there throws, and the exception is only logged. The item itself is
        /// never modified here; only meetingData changes.
        /// </summary>
        public static void ComposeAppointmentToScheduleMeeting(Outlook.AppointmentItem apptItem, ref DelegateScheduledMeeting meetingData)
        {
            _logger.Info("Preparing Appointment Item to schedule a RALSATIX Meeting.");

            try
            {
                // Recurrence and dates each have their own try/catch. A failure in either is
                // logged and the title and attendees below are still filled in.
                ComposeRecurrence(ref meetingData, apptItem);
                ComposeDate(ref meetingData, apptItem);

                if (string.IsNullOrEmpty(apptItem.Subject))
                {
                    // The item's own subject stays empty here; only the payload gets the default.
                    // The create methods set the item's subject separately after the service
                    // replies.
                    meetingData.Title = Properties.Resources.default_subject;
                }
                else
                {
                    meetingData.Title = apptItem.Subject;
                }

                meetingData.Description = "";

                Outlook.Recipients oRecips = apptItem.Recipients;
                Outlook.Recipient oRecip = null;
                Outlook.AddressEntry oAE = null;

                if (oRecips.Count > 0)
                {
                    // The Recipients collection is indexed from 1, so the loop runs from Count
                    // down to 1. With three recipients it reads indices 3, 2 and 1. As a result,
                    // the attendees list ends up in the reverse of the collection's order.
                    for (int i = oRecips.Count; i != 0; i--)
                    {
                        oRecip = oRecips[i];
                        oAE = oRecip.AddressEntry;

                        Outlook.OlAddressEntryUserType addrEntryUserType = oAE.AddressEntryUserType;
                        string email = string.Empty;

                        // Contact and SMTP entries use the recipient address directly, while
                        // Exchange users and distribution lists resolve a primary SMTP address. A
                        // null user or list, or any other entry type, leaves email empty, and that
                        // recipient is skipped.
                        switch (addrEntryUserType)
                        {
                            case Outlook.OlAddressEntryUserType.olOutlookContactAddressEntry:
                            case Outlook.OlAddressEntryUserType.olSmtpAddressEntry:
                                email = oRecip.Address;
                                break;

                            case Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry:
                            case Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                                Outlook.ExchangeUser exUser = oAE.GetExchangeUser();
                                if (exUser != null) { email = exUser.PrimarySmtpAddress; ComObjects.Release(exUser); }
                                break;

                            case Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                            case Outlook.OlAddressEntryUserType.olOutlookDistributionListAddressEntry:
                                Outlook.ExchangeDistributionList exDL = oAE.GetExchangeDistributionList();
                                if (exDL != null) { email = exDL.PrimarySmtpAddress; ComObjects.Release(exDL); }
                                break;
                        }

                        // IsNullOrWhiteSpace runs first, so IsValidEmailAddress never sees an
                        // empty string. Duplicates are not filtered: two recipients with the same
                        // address give two attendees.
                        if (!string.IsNullOrWhiteSpace(email) && IsValidEmailAddress(email))
                        {
                            Attendee a = new Attendee();
                            a.Email = email;
                            meetingData.attendees.Add(a);
                        }

                        // Each recipient and its address entry are released and nulled inside the
                        // loop, so references do not pile up over a long list. After a normal loop
                        // both variables are already null, and only oRecips is still held for the
                        // cleanup below.
                        ComObjects.Release(oAE);
                        oAE = null;
                        ComObjects.Release(oRecip);
                        oRecip = null;
                    }
                }

                //clean up
                if (oAE != null)
                {
                    ComObjects.Release(oAE);
                    oAE = null;
                }

                if (oRecip != null)
                {
                    ComObjects.Release(oRecip);
                    oRecip = null;
                }

                if (oRecips != null)
                {
                    ComObjects.Release(oRecips);
                    oRecips = null;
                }
                // The count logged here is the string ComposeRecurrence stored. It is "0" for a
                // series with no end and unchanged for a non-recurring item. A null
                // RecurrencePattern makes this line throw into the catch below.
                _logger.InfoFormat("Meeting Data - Name:{0}, TZ:{1}, Start:{2}, End:{3}, OccurenceCount:{4}"
                    , meetingData.Title, meetingData.Timezone, meetingData.StartTime, meetingData.EndTime,
                    meetingData.RecurrencePattern.RecurrenceCount);
            }
            catch (Exception ex)
            {
                // A failure here is logged as an error. The caller still receives whatever
                // meetingData had been filled in so far.
                _logger.Error("Failed to read address list", ex);
            }
        }

        /// <summary>
        /// Runs only for a recurring item; a single appointment leaves
        /// meetingData.RecurrencePattern as it was. Each Outlook recurrence type is mapped to a
        /// RecurrenceType plus the fields that type needs. An exception part way through is logged,
        /// and whatever was already set stays set.
        /// </summary>
        private static void ComposeRecurrence(ref DelegateScheduledMeeting meetingData, Outlook.AppointmentItem apptItem)
        {
            try
            {
                if (apptItem.IsRecurring)
                {
                    Outlook.RecurrencePattern recurPatt = apptItem.GetRecurrencePattern();

                    switch (recurPatt.RecurrenceType)
                    {
                        case Outlook.OlRecurrenceType.olRecursDaily:
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.DAILY;
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval;
                            break;

                        case Outlook.OlRecurrenceType.olRecursWeekly:
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.WEEKLY;
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval;
                            // The Outlook day-of-week bit mask is copied through as a plain int,
                            // so several days stay combined in one value.
                            meetingData.RecurrencePattern.DaysOfWeekMask = (int)recurPatt.DayOfWeekMask;
                            break;

                        case Outlook.OlRecurrenceType.olRecursMonthly:
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.MONTHLY;
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval;
                            meetingData.RecurrencePattern.DayOfMonth = recurPatt.DayOfMonth;
                            break;

                        case Outlook.OlRecurrenceType.olRecursMonthNth:
                            // Outlook's "Nth weekday of the month" form is sent as MONTHLY too. It
                            // is told apart from the day-of-month form only by WeekOfMonth and the
                            // day mask being set instead of DayOfMonth.
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.MONTHLY;
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval;
                            // Instance is cast to WeekOfMonthType by its numeric value, so the
                            // enum's member values must line up with Outlook's instance numbers.
                            // The same holds for MonthOfYear below.
                            meetingData.RecurrencePattern.WeekOfMonth = (WeekOfMonthType)recurPatt.Instance;
                            meetingData.RecurrencePattern.DaysOfWeekMask = (int)recurPatt.DayOfWeekMask;
                            break;

                        case Outlook.OlRecurrenceType.olRecursYearly:
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.YEARLY;
                            // The interval is divided by 12 with integer division. An interval of
                            // 12 gives Frequency 1 and 24 gives 2, while any value below 12 gives
                            // 0.
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval / 12;
                            meetingData.RecurrencePattern.MonthOfYear = (MonthOfYearType)recurPatt.MonthOfYear;
                            meetingData.RecurrencePattern.DayOfMonth = recurPatt.DayOfMonth;
                            break;

                        case Outlook.OlRecurrenceType.olRecursYearNth:
                            meetingData.RecurrencePattern.RecurrenceType = RecurrenceType.YEARLY;
                            meetingData.RecurrencePattern.Frequency = recurPatt.Interval / 12;
                            meetingData.RecurrencePattern.DaysOfWeekMask = (int)recurPatt.DayOfWeekMask;
                            meetingData.RecurrencePattern.WeekOfMonth = (WeekOfMonthType)recurPatt.Instance;
                            meetingData.RecurrencePattern.MonthOfYear = (MonthOfYearType)recurPatt.MonthOfYear;
                            break;

                        // Other recurrence types set no type fields. The end handling below still
                        // runs for them.
                        default:
                            break;
                    }

                    // The end is sent only as an occurrence count; EndDate is null on both paths.
                    // A series ending after 10 occurrences gives "10", and an open-ended series
                    // gives "0".
                    if (!recurPatt.NoEndDate)
                    {
                        meetingData.RecurrencePattern.RecurrenceCount = recurPatt.Occurrences.ToString();
                        meetingData.RecurrencePattern.EndDate = null;
                    }
                    else
                    {
                        meetingData.RecurrencePattern.RecurrenceCount = "0";
                        meetingData.RecurrencePattern.EndDate = null;
                    }

                    //clean up
                    if (recurPatt != null)
                    {
                        ComObjects.Release(recurPatt);
                        recurPatt = null;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Validity is decided by whether MailAddress can parse the string. Only FormatException is
        /// turned into false; any other exception reaches the caller's catch.
        /// </summary>
        private static bool IsValidEmailAddress(string emailAddress)
        {
            try
            {
                //simply new it.
                new System.Net.Mail.MailAddress(emailAddress);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Converts the item's start zone and times for the payload. FindSystemTimeZoneById throws
        /// if the Outlook zone ID is not a zone known to Windows. Because that lookup comes first,
        /// such a failure also leaves StartTime and EndTime unset, and it is only logged.
        /// </summary>
        private static void ComposeDate(ref DelegateScheduledMeeting meetingData, Outlook.AppointmentItem apptItem)
        {
            try
            {
                //Time Zone
                TimeZoneInfo tz = TimeZoneInfo.FindSystemTimeZoneById(apptItem.StartTimeZone.ID);
                meetingData.Timezone = tz.Id;

                //Meeting Date                
                meetingData.StartTime = (apptItem.Start.ToUniversalTime().Ticks - Globals.EPOCH_TIME) / 10000L;
                meetingData.EndTime = (apptItem.End.ToUniversalTime().Ticks - Globals.EPOCH_TIME) / 10000L;
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Marks the item as a meeting, creates the meeting on the service and stamps the reply
        /// onto the item. It returns the service's 200 or 201 unchanged, 400 for any other status,
        /// and 400 if anything throws. scheduledMeeting is written only after a successful reply;
        /// on failure the caller's value is left as it was.
        /// </summary>
        public static int CreateNewDelegateRALSATIXMeeting(ref Outlook.AppointmentItem apptItem, DelegateRequestHandler request, ref bool scheduledMeeting)
        {
            _logger.Info("Creating delegators' meeting.");
            int status = 200;
            try
            {
                apptItem.MeetingStatus = Outlook.OlMeetingStatus.olMeeting;
                Outlook.UserProperties userProperties = apptItem.UserProperties;
                DelegateScheduledMeeting delegateMeeting = new DelegateScheduledMeeting();
                // ComposeAppointmentToScheduleMeeting does not touch this field, so clearing it
                // before or after that call has the same effect.
                delegateMeeting.DelegatorMeetingAdvancedOptions = null;
                ComposeAppointmentToScheduleMeeting(apptItem, ref delegateMeeting);
                // The local variable is replaced by the service's reply, and Id,
                // IsPersonalMeeting, Title and StatusCode are read from that reply. A null reply
                // throws and ends as 400.
                delegateMeeting = Globals.restApi.CreateDelegateScheduledMeeting(delegateMeeting);
                status = delegateMeeting.StatusCode;
                if (status == 200 || status == 201)
                {
                    scheduledMeeting = !delegateMeeting.IsPersonalMeeting;
                    if (scheduledMeeting)
                    {
                        // An empty subject is filled differently by kind: a scheduled meeting gets
                        // the default resource text, and a personal meeting gets the title the
                        // service returned.
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = Properties.Resources.default_subject;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = delegateMeeting.Title;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(apptItem.Location))
                    {
                        apptItem.Location =  Properties.Resources.default_location;
                    }
                    // The meeting id is stored as text. GetAccessPermission,
                    // GetAccessPermissionNoError and GetMeetingICS all find the meeting through
                    // this property.
                    Outlook.UserProperty meetingIdProperty = userProperties.Add(Properties.Resources.identifier_RALSATIX_Mid, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                    if (meetingIdProperty != null)
                    {
                        meetingIdProperty.Value = Convert.ToString(delegateMeeting.Id);
                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }

                    // This is a yes/no property, but it is given Convert.ToString of a bool, which
                    // is "True" or "False". Readers turn it back with Convert.ToBoolean. It is
                    // "True" for a personal meeting.
                    Outlook.UserProperty personalMeetingTag = userProperties.Add(Properties.Resources.identifier_pm_tag, Outlook.OlUserPropertyType.olYesNo, false, Type.Missing);
                    if (personalMeetingTag != null)
                    {
                        if (scheduledMeeting)
                        {
                            personalMeetingTag.Value = Convert.ToString(false);
                        }
                        else
                        {
                            personalMeetingTag.Value = Convert.ToString(true);
                        }
                        // This save runs only when Delegation.CanModifyAppointment allows it. The
                        // save at the end of the success path has no such check.
                        if (Delegation.CanModifyAppointment(apptItem))
                        {
                            apptItem.Save();
                        }
                        ComObjects.Release(personalMeetingTag);
                        personalMeetingTag = null;
                    }

                    Outlook.UserProperty meetingVersion = userProperties.Add(Properties.Resources.identifier_meeting_version, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                    if (meetingVersion != null)
                    {
                        meetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(meetingVersion);
                        meetingVersion = null;
                    }

                    // The final save persists the subject, location and all three properties
                    // together, including the version written just above.
                    apptItem.Save();
                }
                else
                {
                    // Any status other than 200 or 201 is reported to the caller as 400.
                    status = 400;
                }

                //cleanup
                if (userProperties != null)
                {
                    ComObjects.Release(userProperties);
                    userProperties = null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                status = 400;
            }
            return status;
        }

        /// <summary>
        /// Same flow as the overload above, but a non-recurring item takes the given start. This
        /// overload has no final Save of its own, so the version property is persisted only if
        /// something saves the item later.
        /// </summary>
        public static int CreateNewDelegateRALSATIXMeeting(ref Outlook.AppointmentItem apptItem, DelegateRequestHandler request, ref bool scheduledMeeting, DateTime start)
        {
            _logger.Info("Creating delegators' meeting.");
            int status = 200;
            try
            {
                apptItem.MeetingStatus = Outlook.OlMeetingStatus.olMeeting;
                Outlook.UserProperties userProperties = apptItem.UserProperties;
                DelegateScheduledMeeting delegateMeeting = new DelegateScheduledMeeting();
                // The meeting is composed from the item's current Start, before the given start is
                // applied below. The payload sent to the service therefore carries the old time,
                // not start.
                ComposeAppointmentToScheduleMeeting(apptItem, ref delegateMeeting);
                // Compose does not set this field, so clearing it here matches clearing it before
                // the call as the other overload does.
                delegateMeeting.DelegatorMeetingAdvancedOptions = null;
                delegateMeeting = Globals.restApi.CreateDelegateScheduledMeeting(delegateMeeting);
                status = delegateMeeting.StatusCode;
                if (delegateMeeting.StatusCode == 200 || delegateMeeting.StatusCode == 201)
                {
                    scheduledMeeting = !delegateMeeting.IsPersonalMeeting;//scheduled

                    if (scheduledMeeting)
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = Properties.Resources.default_subject;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(apptItem.Subject))
                        {
                            apptItem.Subject = delegateMeeting.Title;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(apptItem.Location))
                    {
                        apptItem.Location = Properties.Resources.default_location;
                    }
                    // Only a single appointment is moved to the given start; for a recurring item
                    // this parameter is ignored.
                    if (!apptItem.IsRecurring)
                    {
                        apptItem.Start = start;
                        // Writes the current Duration back after Start has moved, so End is
                        // derived again from the new start and that duration.
                        apptItem.Duration = apptItem.Duration;
                    }
                    Outlook.UserProperty meetingIdProperty = userProperties.Add(Properties.Resources.identifier_RALSATIX_Mid, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                    if (meetingIdProperty != null)
                    {
                        meetingIdProperty.Value = Convert.ToString(delegateMeeting.Id);
                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }

                    Outlook.UserProperty personalMeetingTag = userProperties.Add(Properties.Resources.identifier_pm_tag, Outlook.OlUserPropertyType.olYesNo, false, Type.Missing);
                    if (personalMeetingTag != null)
                    {
                        if (scheduledMeeting)
                        {
                            personalMeetingTag.Value = Convert.ToString(false);
                        }
                        else
                        {
                            personalMeetingTag.Value = Convert.ToString(true);
                        }
                        if (Delegation.CanModifyAppointment(apptItem))
                        {
                            apptItem.Save();
                        }
                        ComObjects.Release(personalMeetingTag);
                        personalMeetingTag = null;
                    }

                    Outlook.UserProperty meetingVersion = userProperties.Add(Properties.Resources.identifier_meeting_version, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                    if (meetingVersion != null)
                    {
                        meetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(meetingVersion);
                        meetingVersion = null;
                    }
                }
                else
                {
                    status = 400;
                }

                //cleanup
                if (userProperties != null)
                {
                    ComObjects.Release(userProperties);
                    userProperties = null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                status = 400;
            }

            // Every path logs its final status: the service's 200 or 201, or 400.
            _logger.InfoFormat("Status: {0}", status);
            return status;
        }

        /// <summary>
        /// Creation itself is done by Globals.DelegateRequestHandler.MeetingCreateRequest. This
        /// wrapper only adds the version property, and does not save the item. Any exception,
        /// including one from the handler, becomes 400.
        /// </summary>
        public static int ScheduleRALSATIXMeeting(ref Outlook.AppointmentItem apptItem)
        {
            int status = 200;
            DelegateRequestHandler request;
            try
            {
                request = Globals.DelegateRequestHandler;
                Outlook.UserProperties props = apptItem.UserProperties;
                status = request.MeetingCreateRequest(ref apptItem);
                // Only exactly 200 adds the version; a 201 from the handler leaves the item
                // without it.
                if (status == 200)
                {
                    Outlook.UserProperty customPropMeetingVersion = props.Add(Properties.Resources.identifier_meeting_version, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                    if (customPropMeetingVersion != null)
                    {
                        customPropMeetingVersion.Value = Globals.APPOINTMENT_VERSION;
                        ComObjects.Release(customPropMeetingVersion);
                        customPropMeetingVersion = null;
                    }
                }

                //cleanup
                if (props != null)
                {
                    ComObjects.Release(props);
                    props = null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
                status = 400;
            }
            return status;
        }

        /// <summary>
        /// Returns the service's status for the meeting whose id is stored on the item. Status
        /// starts at 0. If the id is present but the lookup returns null, it stays 0, or 400 when
        /// the personal tag was also missing. An id that long.Parse cannot read throws and gives
        /// 400.
        /// </summary>
        public static int GetAccessPermissionNoError(ref Outlook.AppointmentItem apptItem, DelegateRequestHandler request)
        {
            _logger.Info("Checking the access permission for this delegate meeting item.");
            int status = 0;
            bool personalMeeting = false;
            DelegateScheduledMeeting data = null;
            string meetingId = "000";

            try
            {
                Outlook.UserProperties userProperties = apptItem.UserProperties;
                if (userProperties != null)
                {
                    Outlook.UserProperty personalMeetingTag = userProperties.Find(Properties.Resources.identifier_pm_tag, true);
                    if (personalMeetingTag != null)
                    {
                        personalMeeting = Convert.ToBoolean(personalMeetingTag.Value);
                        ComObjects.Release(personalMeetingTag);
                        personalMeetingTag = null;
                    }
                    else
                    {
                        // A missing tag sets 400 but does not stop the method. personalMeeting
                        // stays false, and the lookup below can overwrite this status.
                        status = 400;
                        _logger.ErrorFormat("Error reading mail content while creating:{0}", status);
                    }

                    // Both branches run the same id lookup, so the returned status does not depend
                    // on the tag's value. The tag only matters when it is missing.
                    if (!personalMeeting)
                    {
                        Outlook.UserProperty meetingIdProperty = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid, true);

                        if (meetingIdProperty != null)
                        {
                            meetingId = meetingIdProperty.Value;
                            // The stored text id is parsed and the service's record is fetched.
                            // Its StatusCode becomes the result, overwriting any 400 set for a
                            // missing tag.
                            data = Globals.restApi.GetDelegateScheduledMeeting(long.Parse(meetingId));
                            if (data != null)
                            {
                                status = data.StatusCode;
                            }

                            ComObjects.Release(meetingIdProperty);
                            meetingIdProperty = null;
                        }
                        else
                        {
                            status = 400;
                            _logger.ErrorFormat("Error getting meeting:{0}", status);
                        }
                    }
                    else
                    {
                        Outlook.UserProperty meetingIdProperty = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid, true);

                        if (meetingIdProperty != null)
                        {
                            meetingId = meetingIdProperty.Value;
                            data = Globals.restApi.GetDelegateScheduledMeeting(long.Parse(meetingId));
                            if (data != null)
                            {
                                status = data.StatusCode;
                            }

                            ComObjects.Release(meetingIdProperty);
                            meetingIdProperty = null;
                        }
                        else
                        {
                            status = 400;
                            _logger.ErrorFormat("Error getting meeting:{0}", status);
                        }
                    }
                }
                else
                {
                    _logger.Info("Error in reading user properties of this Appointment Item.");
                    status = 400;
                }
            }
            catch (Exception e)
            {
                status = 400;
                _logger.Error(e.Message, e);
            }
            return status;
        }

        /// <summary>
        /// Checks access by asking the request handler for the meeting's invitation content and
        /// returning that call's status. The content strings start as placeholder words, and what
        /// the handler writes into them is not used further; only the status matters. If
        /// UserProperties is null, nothing is checked and the initial 200 is returned.
        /// </summary>
        public static int GetAccessPermission(ref Outlook.AppointmentItem apptItem, DelegateRequestHandler request)
        {
            int status = 200;

            try
            {
                Outlook.UserProperties userProperties = apptItem.UserProperties;
                if (userProperties != null)
                {
                    string meetingId = "000";
                    string participantContent = "participant";
                    string moderatorContent = "moderator";
                    bool personalMeeting = false;

                    // Without a stored meeting id the item is treated as never created, and 400 is
                    // returned.
                    Outlook.UserProperty meetingIdProperty = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid, true);

                    if (meetingIdProperty != null)
                    {
                        meetingId = meetingIdProperty.Value;
                        Outlook.UserProperty personalMeetingTag = userProperties.Find(Properties.Resources.identifier_pm_tag, Type.Missing);
                        if (personalMeetingTag != null)
                        {
                            personalMeeting = Convert.ToBoolean(personalMeetingTag.Value);
                            ComObjects.Release(personalMeetingTag);
                            personalMeetingTag = null;
                        }

                        // A missing personal tag leaves personalMeeting false, so such an item
                        // goes down the scheduled path with its parsed id. The personal path does
                        // not pass the id at all.
                        if (!personalMeeting)
                        {
                            status = request.GetMailContentDelegatorScheduledMeeting(long.Parse(meetingId), ref participantContent, ref moderatorContent, false);
                        }
                        else
                        {
                            status = request.GetMailContentDelegatorPersonalMeeting(ref participantContent, ref moderatorContent, false);
                        }

                        ComObjects.Release(meetingIdProperty);
                        meetingIdProperty = null;
                    }
                    else
                    {
                        status = 400;
                        _logger.ErrorFormat("Error in checking the access permission for a RALSATIX Meeting. Status:{0}", status);
                    }
                }
            }
            catch (Exception e)
            {
                status = 400;
                _logger.Error(e.Message, e);
            }
            return status;
        }

        /// <summary>
        /// Fetches the invitation content for a stamped item into participantContent and
        /// moderatorContent, and stores the moderator text on the item. For a personal meeting it
        /// also rewrites the item body. For a scheduled meeting it fetches the advanced options and
        /// stores them as JSON. scheduledMeeting is updated from the personal tag when that tag
        /// exists; otherwise the caller's incoming value decides the path.
        /// </summary>
        public static int GetMeetingICS(ref Outlook.AppointmentItem apptItem, ref string participantContent, ref string moderatorContent, ref bool scheduledMeeting, DelegateRequestHandler request)
        {
            _logger.Info("Fetching ICS Content.");
            int status = 200;
            string meetingId = "000";
            Outlook.Inspector oInspector = null;
            Microsoft.Office.Interop.Word.Document oWDoc = null;
            try
            {
                // Whether the item may be saved is decided once, before any property is changed,
                // and reused for both saves below.
                bool canModify = Delegation.CanModifyAppointment(apptItem);
                Outlook.UserProperties userProperties = apptItem.UserProperties;
                if (userProperties != null)
                {
                    Outlook.UserProperty meetingIdProperty = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid, true);

                    if (meetingIdProperty != null)
                    {
                        _logger.InfoFormat("Meeting ID: {0}", meetingIdProperty.Value);
                        meetingId = meetingIdProperty.Value;
                    }
                    else
                    {
                        // A missing id sets 400 but does not return. The content fetch below is
                        // skipped, while the rest of the method still runs.
                        status = 400;
                        _logger.ErrorFormat("Error reading mail content while creating:{0}", status);
                    }

                    Outlook.UserProperty personalMeetingTag = userProperties.Find(Properties.Resources.identifier_pm_tag, true);
                    if (personalMeetingTag != null)
                    {
                        scheduledMeeting = !Convert.ToBoolean(personalMeetingTag.Value);
                    }

                    if (status == 200)
                    {
                        if (scheduledMeeting)
                        {
                            // long.Parse inside the log call runs before the request. A
                            // non-numeric id therefore throws here and the method returns 400.
                            _logger.InfoFormat("Creating Scheduled Meeting on behalf of delegator. Subject: {0}, RALSATIX Meeting ID: {1}", apptItem.Subject, long.Parse(meetingId));
                            status = request.GetMailContentDelegatorScheduledMeeting(Convert.ToInt64(meetingId), ref participantContent, ref moderatorContent, true);
                        }
                        else
                        {
                            _logger.InfoFormat("Fetching Personal Meeting of Delegator. Subject: {0}", apptItem.Subject);
                            status = request.GetMailContentDelegatorPersonalMeeting(ref participantContent, ref moderatorContent, true);
                            if (status == 200)
                            {
                                // On success, a Word-based inspector first has SearchReplaceTag
                                // and then ClearRALSATIXContent applied, both before
                                // CreateRALSATIXContent writes the new content. Without a Word
                                // editor, only CreateRALSATIXContent runs.
                                oInspector = apptItem.GetInspector;
                                if (oInspector != null && oInspector.IsWordMail())
                                {
                                    oWDoc = oInspector.WordEditor as Microsoft.Office.Interop.Word.Document;
                                    if (oWDoc != null)
                                    {
                                        UIHelper.SearchReplaceTag(oWDoc);
                                        UIHelper.ClearRALSATIXContent(oWDoc);
                                    }
                                }
                                UIHelper.CreateRALSATIXContent(ref apptItem, moderatorContent, participantContent);
                            }
                            else
                            {
                                _logger.ErrorFormat("Error in reading email content while creating: {0}", status);
                            }
                        }

                        // Runs after either branch, including when the content call failed, so it
                        // stores whatever moderatorContent holds at that point.
                        Outlook.UserProperty userPropContentModerator = userProperties.Add(Properties.Resources.identifier_RALSATIX_moderator_content, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        if (userPropContentModerator != null)
                        {
                            userPropContentModerator.Value = moderatorContent;
                            ComObjects.Release(userPropContentModerator);
                            userPropContentModerator = null;
                        }
                    }

                    // Depends only on scheduledMeeting, not on status. With no id property, the
                    // default "000" parses to 0 and meeting 0 is queried. A null reply throws and
                    // gives 400.
                    if (scheduledMeeting)
                    {
                        DelegateScheduledMeeting data = new DelegateScheduledMeeting();
                        data = Globals.restApi.GetDelegateScheduledMeeting(Convert.ToInt64(meetingId));
                        // The options object is built from the meeting's nested advanced options,
                        // then overlaid with AddAttendeePasscode and QuietMode taken from the top
                        // level of the reply.
                        DelegatorAdvancedOptions opt = new DelegatorAdvancedOptions(data.DelegatorMeetingAdvancedOptions);
                        opt.AddAttendeePasscode = data.AddAttendeePasscode;
                        opt.QuietMode = data.QuietMode;
                        string advancedOptionsAsString = JsonDataHelper.Serialize<DelegatorAdvancedOptions>(opt);
                        // An existing options property is updated in place; otherwise one is
                        // added. In both cases the item is saved only when canModify was true at
                        // the start.
                        Outlook.UserProperty customPropAdvncMtngOptions = userProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Type.Missing);
                        if (customPropAdvncMtngOptions != null)
                        {
                            customPropAdvncMtngOptions.Value = advancedOptionsAsString;
                            if (canModify)
                            {
                                apptItem.Save();
                            }
                            ComObjects.Release(customPropAdvncMtngOptions);
                            customPropAdvncMtngOptions = null;
                        }
                        else
                        {
                            Outlook.UserProperty customPropAdvOptions = userProperties.Add(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Outlook.OlUserPropertyType.olText, false, Type.Missing);
                            if (customPropAdvOptions != null)
                            {
                                customPropAdvOptions.Value = advancedOptionsAsString;
                                if (canModify)
                                {
                                    apptItem.Save();
                                }
                                ComObjects.Release(customPropAdvOptions);
                                customPropAdvOptions = null;
                            }
                        }
                    }

                    //cleanup
                    ComObjects.Release(userProperties);
                    userProperties = null;
                }
                else
                {
                    status = 400;
                }
            }
            catch (Exception e)
            {
                status = 400;
                _logger.Error(e.Message, e);
            }
            finally
            {
                // The finally block releases the inspector and the Word document on every path,
                // including after an exception. Both are null unless the personal-meeting path
                // reached them.
                if (oInspector != null)
                {
                    ComObjects.Release(oInspector);
                    oInspector = null;
                }

                if (oWDoc != null)
                {
                    ComObjects.Release(oWDoc);
                    oWDoc = null;
                }
            }

            return status;
        }
    }
}
