/*
 * Wraps the delegate scheduling service calls made when a user schedules meetings on behalf of a
 * delegator in Outlook: fetching invitation ICS text, creating scheduled or personal meetings, and
 * updating and deleting them. Each public method calls the shared DelegateScheduler instance,
 * takes an HTTP-style status code from the result, logs it and, for most failures, shows a dialog
 * through ShowMessage or UIHelper. The create methods write the returned meeting ID, a JSON copy
 * of the advanced options and a personal-meeting flag into the appointment's user properties.
 * MeetingUpdateRequest reads those same properties back to rebuild its request, so an update
 * carries the ID and options only if a create stored them first. Exceptions are caught and logged
 * inside each method rather than passed to callers, and most methods return 0 in that case.
 */
using GalbeNex.SecurePerimeter.Models;
#pragma warning disable 1591

namespace GalbeNex.MeetingRequestHandler
{
    using System;
    using System.Windows.Forms;
    using GalbeNex.Utils;
    using global::GalbeNex.SecurePerimeter;
    using log4net;
    using Microsoft.Office.Interop.Outlook;
    using Properties = global::GalbeNex.Properties;

#pragma warning restore 1591

    /// <summary>
    /// Request Handler for On Behalf Scheduling Scenario
    /// </summary>
    internal class DelegateRequestHandler
    {
        /// <summary>
        /// Log4Net Logger
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(DelegateRequestHandler));

        /// <summary>
        /// Built once per handler from the delegator ID that Globals holds when the handler is
        /// created, so a handler keeps that ID even if the global value later changes. Every
        /// request method in this class goes through this instance.
        /// </summary>
        public DelegateScheduler delegateScheduler = new DelegateScheduler(Globals.currentContextDelegatorId.ToString());

        /// <summary>
        /// Sent before new delegator meeting request is sent.
        /// Retrieve scheduled meeting ICS of all participants
        /// </summary>
        /// <param name="mid">Meeting ID</param>
        /// <param name="participantContent">Content of the mail for participants</param>
        /// <param name="moderatorContent">Content of the mail for moderator</param>
        /// <returns>Status Code after execution</returns>
        public int GetMailContentDelegatorScheduledMeeting(Int64 mid,
           ref string participantContent, ref string moderatorContent, bool showErrorPrompts)
        {
            // Holds the service's code on normal paths and 0 when an exception is thrown.
            int StatusCode = 0;
            _logger.Info("Fetching scheduled meeting email content (delegator).");
            try
            {
                ScheduledMeetingEmail meetingEmail = delegateScheduler.GetDelegatorScheduledMeetingEmail(mid, Globals.LOCALE);
                StatusCode = meetingEmail.StatusCode;

                // A 401 is only logged here. Because it is not 200, it also reaches the else
                // branch, where ShowMessage has no case for 401, so no dialog appears for it.
                if (StatusCode == 401)
                {
                    _logger.Error("User is Unauthorized.");
                }
                if (StatusCode == 200)
                {
                    if (meetingEmail != null)
                    {
                        // The ref strings are overwritten only on this path; for any other code
                        // the caller's original values are left untouched.
                        participantContent = meetingEmail.Participant.Create.Ics;
                        // String.Replace does not rescan its own output, so each pair of newlines
                        // becomes one: "a\n\n\nb" becomes "a\n\nb", not "a\nb".
                        participantContent = participantContent.Replace("\n\n", "\n");
                        // Appends a space after every occurrence of the separator resource text.
                        // The moderator text below gets the same two steps, so both bodies are
                        // normalized alike.
                        participantContent = participantContent.Replace(Properties.Resources.email_body_separator, Properties.Resources.email_body_separator + " ");

                        moderatorContent = meetingEmail.Moderator.Create.Ics;
                        moderatorContent = moderatorContent.Replace("\n\n", "\n");
                        moderatorContent = moderatorContent.Replace(Properties.Resources.email_body_separator, Properties.Resources.email_body_separator + " ");

                        _logger.InfoFormat("Received mail content for RALSATIX meeting: {0}", mid);
                        StatusCode = 200;
                    }
                }
                else
                {
                    _logger.ErrorFormat("Error in fetching email content for meeting {0}. Status: {1}", mid, StatusCode);
                    // Only this failure path consults showErrorPrompts. ShowMessage covers the
                    // proxy, server, update and generic codes, and the checks below add the
                    // 400/403 and 404 dialogs it has no case for.
                    if (showErrorPrompts == true)
                    {
                        ShowMessage(StatusCode);
                        if (StatusCode == 403 || StatusCode == 400)
                        {
                            UIHelper.Show(Properties.Resources.not_authorised, Properties.Resources.caption_defaultbjn);
                        }
                        else if (StatusCode == 404)
                        {
                            UIHelper.Show(Properties.Resources.mtng_notfound, Properties.Resources.caption_defaultbjn);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception thrown above yields 0 and a log entry, with no dialog regardless
                // of showErrorPrompts.
                StatusCode = 0;
                _logger.Error("Failed to fetch delegator's scheduled meeting ICS.", ex);
            }
            return StatusCode;
        }


        /// <summary>
        /// Sent before new delegator personal meeting request is sent.
        /// Retrieve Personal meeting ICS of all participants
        /// </summary>
        /// <param name="participantContent">ICS string of participants</param>
        /// <param name="moderatorContent">ICS string of Moderator</param>
        /// <returns>Status Code</returns>
        public int GetMailContentDelegatorPersonalMeeting(ref string participantContent,
            ref string moderatorContent, bool showErrorPrompts)
        {
            _logger.Info("Fetching personal meeting email content (delegator).");
            int StatusCode = 0;
            try
            {
                // Unlike the scheduled variant, no meeting ID is passed; the request carries only
                // Globals.LOCALE.
                ScheduledMeetingEmail personalMeetingEmail = delegateScheduler.GetDelegatorPersonalMeetingEmail(Globals.LOCALE);
                StatusCode = personalMeetingEmail.StatusCode;

                // Unlike the scheduled-meeting method, a 401 here always shows the
                // invalid-credentials dialog, even when showErrorPrompts is false. The else branch
                // then calls ShowMessage(401), which adds nothing.
                if (StatusCode == 401)
                {
                    UIHelper.Show(Properties.Resources.onread_invalid_cred, Properties.Resources.caption_defaultbjn);
                }
                if (StatusCode == 200)
                {
                    if (personalMeetingEmail != null)
                    {
                        // Same normalization as the scheduled-meeting method: newline pairs are
                        // collapsed, then a space is added after each separator.
                        participantContent = personalMeetingEmail.Participant.Create.Ics;
                        participantContent = participantContent.Replace("\n\n", "\n");
                        participantContent = participantContent.Replace(Properties.Resources.email_body_separator, Properties.Resources.email_body_separator + " ");

                        moderatorContent = personalMeetingEmail.Moderator.Create.Ics;
                        moderatorContent = moderatorContent.Replace("\n\n", "\n");
                        moderatorContent = moderatorContent.Replace(Properties.Resources.email_body_separator, Properties.Resources.email_body_separator + " ");

                        StatusCode = 200;
                        _logger.Info("Received personal meeting email content.");
                    }
                }
                else
                {
                    _logger.ErrorFormat("Failed to fetch delegator personal meeting ICS. Status: {0}", StatusCode);
                    if (showErrorPrompts == true)
                    {
                        ShowMessage(StatusCode);
                        if (StatusCode == 403 || StatusCode == 400)
                        {
                            UIHelper.Show(Properties.Resources.not_authorised, Properties.Resources.caption_defaultbjn);
                        }
                        else if (StatusCode == 404)
                        {
                            UIHelper.Show(Properties.Resources.mtng_notfound, Properties.Resources.caption_defaultbjn);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                StatusCode = 0;
                _logger.Error("Failed to fetch delegator's personal meeting", ex);
            }
            return StatusCode;
        }


        /// <summary>
        /// Invokes the create meeting function of Scheduled meeting api for the delegator
        /// </summary>
        /// <param name="ApptItem">Appointment Item to be added as a schedule meeting</param>
        /// <returns>Status Code</returns>
        public int MeetingCreateRequest(ref AppointmentItem ApptItem)
        {
            _logger.Info("Executing meeting create request for delegator.");
            // This initial 200 is always replaced, either by the service's code or by 0 in the
            // catch.
            int StatusCode = 200;
            try
            {
                DelegateScheduledMeeting schedulemeeting = new DelegateScheduledMeeting();
                // Fills the request from the appointment's fields. The service returns a new
                // object that replaces this one and carries the StatusCode and the assigned Id
                // read below.
                DelegateMeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref schedulemeeting);
                schedulemeeting = delegateScheduler.CreateScheduledMeeting(schedulemeeting);
                StatusCode = schedulemeeting.StatusCode;

                if (StatusCode == 401)
                {
                    _logger.Info("User unauthorized.");
                }
                // Both 200 and 201 count as success, and both are reported to the caller as 200
                // once the user properties are written.
                if (StatusCode == 200 || StatusCode == 201)
                {
                    if (schedulemeeting != null)
                    {
                        // Checked once, before any property is written. When it is false, the
                        // properties are set on the in-memory item but Save is skipped.
                        bool canModifyAppointment = Delegation.CanModifyAppointment(ApptItem);

                        UserProperties UserProps = ApptItem.UserProperties;
                        // Stores the server meeting ID as text under the resource-named property.
                        // MeetingUpdateRequest later finds it by the same name and casts its value
                        // to string.
                        UserProperty UserPropRALSATIXMid = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_RALSATIX_Mid,
                            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        if (UserPropRALSATIXMid != null)
                        {
                            UserPropRALSATIXMid.Value = Convert.ToString(schedulemeeting.Id);
                        }

                        UserProperty UserPropRALSATIXAdvncMtngOpt = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_RALSATIX_AdvncMtngOpt,
                            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        if (UserPropRALSATIXAdvncMtngOpt != null)
                        {
                            // The advanced options, plus AddAttendeePasscode and QuietMode, are
                            // stored as one JSON string. MeetingUpdateRequest deserializes it into
                            // DelegatorAdvancedOptions and copies it back field by field.
                            string serializedAdvOptions = JsonDataHelper.Serialize(
                                new DelegatorAdvancedOptions(schedulemeeting.DelegatorMeetingAdvancedOptions)
                                {
                                    AddAttendeePasscode = schedulemeeting.AddAttendeePasscode,
                                    QuietMode = schedulemeeting.QuietMode
                                });
                            UserPropRALSATIXAdvncMtngOpt.Value = serializedAdvOptions;

                            if (canModifyAppointment)
                            {
                                // This save also persists the ID property set just above, since
                                // both live on the same item.
                                ApptItem.Save();
                            }

                            // Each COM wrapper is released once it is no longer needed. The ID
                            // property is kept until after the log line below has read its value.
                            ComObjects.Release(UserPropRALSATIXAdvncMtngOpt);
                            UserPropRALSATIXAdvncMtngOpt = null;
                        }

                        UserProperty UserPropBJNpmtag = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_pm_tag,
                            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, Type.Missing);
                        if (UserPropBJNpmtag != null)
                        {
                            // The yes/no property receives the string "True" or "False" from
                            // Convert.ToString, and MeetingUpdateRequest reads it back with
                            // Convert.ToBoolean.
                            if (schedulemeeting.IsPersonalMeeting)
                                UserPropBJNpmtag.Value = Convert.ToString(true);
                            else
                                UserPropBJNpmtag.Value = Convert.ToString(false);

                            if (canModifyAppointment)
                            {
                                // A second save persists the personal-meeting flag as well, again
                                // only when the appointment may be modified.
                                ApptItem.Save();
                            }

                            ComObjects.Release(UserPropBJNpmtag);
                            UserPropBJNpmtag = null;
                        }

                        _logger.InfoFormat("Meeting created. RALSATIX Meeting ID: {0}", UserPropRALSATIXMid.Value);
                        ComObjects.Release(UserPropRALSATIXMid);
                        UserPropRALSATIXMid = null;

                        ComObjects.Release(UserProps);
                        UserProps = null;

                        StatusCode = 200;
                    }
                }
                else
                {
                    // Failures here always call ShowMessage, because this method has no flag to
                    // suppress dialogs. Codes that ShowMessage has no case for, such as 401,
                    // produce no dialog.
                    _logger.Error("Error in creating the meeting for delegator: " + StatusCode);
                    ShowMessage(StatusCode);
                }
            }
            catch (System.Exception ex)
            {
                StatusCode = 0;
                _logger.Error("Failed to schedule meeting on behalf of delegator.", ex);
            }
            return StatusCode;
        }

        /// <summary>
        /// Invokes the create meeting function of Personal meeting api for 
        /// the delegator
        /// </summary>
        /// <param name="ApptItem">Appoitment Item to be added as a
        /// schedule meeting</param>
        /// <returns>Status Code</returns>
        public int PersonalMeetingCreateRequest(ref AppointmentItem ApptItem)
        {
            _logger.Info("Executing personal meeting create request for delegator.");
            int StatusCode = 200;
            try
            {
                DelegateScheduledMeeting schedulepersonalmeeting = new DelegateScheduledMeeting();
                DelegateMeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref schedulepersonalmeeting);
                // Same flow as MeetingCreateRequest but through the personal-meeting endpoint.
                // There is no CanModifyAppointment check, so the item is saved without that
                // condition.
                schedulepersonalmeeting = delegateScheduler.CreatePersonalMeeting(schedulepersonalmeeting);
                StatusCode = schedulepersonalmeeting.StatusCode;

                if (StatusCode == 401)
                {
                    _logger.Info("User unauthorized.");
                }
                if (StatusCode == 200 || StatusCode == 201)
                {
                    if (schedulepersonalmeeting != null)
                    {
                        UserProperties UserProps = ApptItem.UserProperties;
                        UserProperty UserPropRALSATIXMid = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_RALSATIX_Mid,
                            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        if (UserPropRALSATIXMid != null)
                        {
                            UserPropRALSATIXMid.Value = Convert.ToString(schedulepersonalmeeting.Id);
                        }

                        
                        UserProperty UserPropRALSATIXAdvncMtngOpt = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_RALSATIX_AdvncMtngOpt,
                            Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false, Type.Missing);
                        if (UserPropRALSATIXAdvncMtngOpt != null)
                        {
                            string serializedAdvOptions = JsonDataHelper.Serialize(
                                new DelegatorAdvancedOptions(schedulepersonalmeeting.DelegatorMeetingAdvancedOptions)
                                {
                                    AddAttendeePasscode = schedulepersonalmeeting.AddAttendeePasscode,
                                    QuietMode = schedulepersonalmeeting.QuietMode
                                });
                            UserPropRALSATIXAdvncMtngOpt.Value = serializedAdvOptions;
                            // The only Save in this method. It runs only when the options property
                            // could be added, and it runs before the personal-meeting flag is set.
                            ApptItem.Save();
                            ComObjects.Release(UserPropRALSATIXAdvncMtngOpt);
                            UserPropRALSATIXAdvncMtngOpt = null;
                        }

                        UserProperty UserPropBJNpmtag = UserProps.Add(global::GalbeNex.Properties.Resources.identifier_pm_tag,
                        Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false, Type.Missing);
                        if (UserPropBJNpmtag != null)
                        {
                            // Always marked as personal, since this path creates only personal
                            // meetings. No Save follows this assignment within this method.
                            UserPropBJNpmtag.Value = Convert.ToString(true);
                            ComObjects.Release(UserPropBJNpmtag);
                            UserPropBJNpmtag = null;
                        }


                        _logger.InfoFormat("Meeting created. RALSATIX Meeting ID: {0}", UserPropRALSATIXMid.Value);
                        ComObjects.Release(UserPropRALSATIXMid);
                        UserPropRALSATIXMid = null;

                        ComObjects.Release(UserProps);
                        UserProps = null;
                        StatusCode = 200;
                    }
                }
                else
                {
                    _logger.Error("Error in creating the meeting for delegator: " + StatusCode);
                    ShowMessage(StatusCode);
                }
            }
            catch (System.Exception ex)
            {
                StatusCode = 0;
                _logger.Error("Failed to schedule meeting on behalf of delegator.", ex);
            }
            return StatusCode;
        }

        /// <summary>
        /// Sends Meeting update request
        /// </summary>
        /// <param name="ApptItem">Appointment Item to be updated</param>
        /// <returns>Status Code</returns>
        public int MeetingUpdateRequest(AppointmentItem ApptItem)
        {
            _logger.Info("Executing meeting update request for a delegator meeting.");
            // Stays 0 if an exception is thrown before the service call, because this catch does
            // not reset it. If the exception comes after the call, the service's code is returned.
            int StatusCode = 0;
            try
            {
                // Rebuilt from scratch on each update: the ID and options come from the user
                // properties written at creation, and the rest comes from the appointment.
                DelegateScheduledMeeting scheduleMeeting = new DelegateScheduledMeeting();

                
                UserProperties UserProps = ApptItem.UserProperties;
                UserProperty UserPropDelegateMid = UserProps.Find(global::GalbeNex.Properties.Resources.identifier_RALSATIX_Mid);
                if (UserPropDelegateMid != null)
                {
                    // If the ID property is absent, Id keeps the new object's default value and
                    // the update is still sent.
                    scheduleMeeting.Id = (string)UserPropDelegateMid.Value;
                    _logger.InfoFormat("Meeting ID: {0}", scheduleMeeting.Id);
                    ComObjects.Release(UserPropDelegateMid);
                    UserPropDelegateMid = null;
                }

                // A missing flag property is treated as a non-personal meeting.
                UserProperty UserPropDelegateIsPersonalMeeting = UserProps.Find(Properties.Resources.identifier_pm_tag);
                bool ispersonalmeeting = false;
                if (UserPropDelegateIsPersonalMeeting != null)
                {
                    ispersonalmeeting = Convert.ToBoolean(UserPropDelegateIsPersonalMeeting.Value);
                    if (ispersonalmeeting)
                    {
                        _logger.InfoFormat("This is a personal meeting  and hence set the boolean to nullify Advcanced Options.");
                        // Stored advanced options are skipped for personal meetings, so this flag
                        // is the only personal-meeting marker the request carries.
                        scheduleMeeting.IsPersonalMeeting = ispersonalmeeting;
                    }
                    ComObjects.Release(UserPropDelegateIsPersonalMeeting);
                    UserPropDelegateIsPersonalMeeting = null;
                }

                if (ispersonalmeeting == false)
                {
                    UserProperty UserPropDelegateAdvOpt = UserProps.Find(global::GalbeNex.Properties.Resources.identifier_RALSATIX_AdvncMtngOpt);
                    if (UserPropDelegateAdvOpt != null)
                    {
                        // Each field of the stored JSON is copied by hand onto the request. An
                        // option added to DelegatorAdvancedOptions must also be copied here, or it
                        // will not reach the update.
                        DelegatorAdvancedOptions advancedOptions = JsonDataHelper.Deserialize<DelegatorAdvancedOptions>(
                            UserPropDelegateAdvOpt.Value);

                        scheduleMeeting.AddAttendeePasscode = advancedOptions.AddAttendeePasscode;
                        scheduleMeeting.QuietMode = advancedOptions.QuietMode;

                        scheduleMeeting.DelegatorMeetingAdvancedOptions.DisallowChat = advancedOptions.DisallowChat;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.EncryptionType = advancedOptions.EncryptionType;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.MakeDefault = advancedOptions.MakeDefault;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.MeetingRecording = advancedOptions.MeetingRecording;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.ModeratorLess = advancedOptions.ModeratorLess;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.MuteOnEntry = advancedOptions.MuteOnEntry;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.PublishMeeting = advancedOptions.PublishMeeting;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.ShowAllAttendeesInMeetingInvite = advancedOptions.ShowAllAttendeesInMeetingInvite;
                        scheduleMeeting.DelegatorMeetingAdvancedOptions.VideoBestFit = advancedOptions.VideoBestFit;

                        ComObjects.Release(UserPropDelegateAdvOpt);
                        UserPropDelegateAdvOpt = null;
                    }
                }

                // Released before composing, because the steps below no longer read user
                // properties.
                if (UserProps != null)
                {
                    ComObjects.Release(UserProps);
                    UserProps = null;
                }

                // Runs after the stored values are loaded, so the appointment's fields are
                // composed onto an object that already holds the ID and options.
                DelegateMeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref scheduleMeeting);
                StatusCode = delegateScheduler.UpdateScheduledMeeting(scheduleMeeting);
                if (StatusCode == 401)
                {
                    _logger.Info("User unauthorized.");
                }
                // Only 200 counts as success for updates, so a 201 here is logged as an error and
                // passed to ShowMessage.
                if (StatusCode == 200)
                {
                    _logger.InfoFormat("Meeting Updated. RALSATIX Meeting ID: {0}", scheduleMeeting.Id);
                }
                else
                {
                    _logger.ErrorFormat("Error in updating RALSATIX Meeting {0}. Error status: {1}", scheduleMeeting.Id, StatusCode);
                    ShowMessage(StatusCode);
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Failed to update delegator meeting.", ex);
            }
            return StatusCode;
        }

        /// <summary>
        /// Invokes the delete function of scheduled meeting api
        /// </summary>
        /// <param name="mid">Meeting ID</param>
        /// <returns>Status Code</returns>
        public int MeetingDeleteRequest(Int64 mid)
        {
            _logger.Info("Executing meeting deletion request for a delegator meeting.");
            int StatusCode = 0;
            try
            {
                // A 401 is logged here and then also falls through to the final branch below.
                StatusCode = delegateScheduler.DeleteDelegateScheduledMeeting(mid);
                if (StatusCode == 401)
                {
                    _logger.Info("User unauthorized.");
                }
                if (StatusCode == 200)
                {
                    _logger.InfoFormat("Meeting Deleted. RALSATIX Meeting ID: {0}", mid);
                }
                else if (StatusCode == 403)
                {
                    // On 403 the not-authorised dialog is shown directly, and neither the error
                    // log nor ShowMessage runs.
                    UIHelper.Show(Properties.Resources.not_authorised, Properties.Resources.caption_defaultbjn);
                }
                else
                {
                    _logger.ErrorFormat("Error in deleting RALSATIX meeting {0}. Error Status: {1}", mid, StatusCode);
                    ShowMessage(StatusCode);
                    // ShowMessage has no case for 404, so this is the only dialog shown for a
                    // missing meeting.
                    if (StatusCode == 404)
                    {
                        UIHelper.Show(Properties.Resources.mtng_notfound, Properties.Resources.caption_defaultbjn);
                    }
                }
            }
            catch (System.Exception ex)
            {
                StatusCode = 0;
                _logger.Error("Failed to delete meeting.", ex);
            }
            return StatusCode;
        }

        /// <summary>
        /// Invokes the delete function of scheduled meeting api without uidialog
        /// </summary>
        /// <param name="mid">Meeting ID</param>
        /// <returns>Status Code</returns>
        public int MeetingDeleteRequestNoError(Int64 mid)
        {
            _logger.Info("Executing meeting deletion request for a delegator meeting.");
            int StatusCode = 0;
            try
            {
                // Returns the raw code with no status checks, logging or dialogs; only exceptions
                // are logged.
                StatusCode = delegateScheduler.DeleteDelegateScheduledMeeting(mid);
            }
            catch (System.Exception ex)
            {
                StatusCode = 0;
                _logger.Error("Failed to delete meeting.", ex);
            }
            return StatusCode;
        }


        /// <summary>
        /// Based on the Status Code displays user-friendly messages
        /// </summary>
        /// <param name="StatusCode">Status Code</param>
        public static void ShowMessage(int StatusCode)
        {
            _logger.Info("Showing error message to the user.");
            // Codes without a case, such as 400, 401, 403 and 404, show nothing here. Callers that
            // need dialogs for those codes show them separately.
            switch (StatusCode)
            {
                case 438:
                    UIHelper.Show(Properties.Resources.notify_addin_update, Properties.Resources.caption_defaultbjn);
                    break;
                case 502:
                // 502 and 407 share the same proxy-authentication message.
                case 407:
                    UIHelper.Show(global::GalbeNex.Properties.Resources.proxy_Auth_Error, Properties.Resources.caption_defaultbjn);
                    break;
                case 500:
                    UIHelper.Show(global::GalbeNex.Properties.Resources.internalserver_error, Properties.Resources.caption_defaultbjn);
                    break;
                case 601:
                    // Only 601 uses an OK button with a Stop icon. Code 0 shows the same generic
                    // text with UIHelper's default buttons.
                    UIHelper.Show(global::GalbeNex.Properties.Resources.generic_api_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    break;
                case 0:
                    {
                        UIHelper.Show(global::GalbeNex.Properties.Resources.generic_api_error, Properties.Resources.caption_defaultbjn);
                    }
                    break;
            }
        }
    }
}
