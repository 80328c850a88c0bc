/*
 * Wraps calls to the shared Globals.MeetingScheduler service for Outlook meetings: fetching
 * invitation text, creating, updating and deleting meetings, and fetching personal room,
 * recording, billing and room settings. Most methods follow one pattern: call the service, and on
 * status 401 show a credentials message, open the login dialog through ValidateCredentials, and
 * repeat the call once only if that returns 200. Results come back as integer status codes or
 * booleans, with 0 or false standing for a caught exception. Failures are logged and usually shown
 * through ShowMessage plus status-specific warnings. The create methods store the returned meeting
 * id and a personal-meeting flag as user properties on the appointment, and MeetingUpdateRequest
 * reads both back to choose between saving personal room settings and updating a scheduled
 * meeting.
 */
using System;
namespace GalbeNex.MeetingRequestHandler
{
    using System.Windows.Forms;
    using log4net;
    using GalbeNex.Utils;
    using GalbeNex.SecurePerimeter.Models;

    /// <summary>
    /// Holds no instance state; every member works through Globals and the Outlook item passed in.
    /// MeetingUpdateRequest itself reaches FetchPersonalRoomSettings through
    /// Globals.MeetingRequestHandler rather than through this instance.
    /// </summary>
    internal class MeetingRequestHandler
    {
        /// <summary>
        /// Static log4net logger named after this class and shared by all instances.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(MeetingRequestHandler));

        /// <summary>
        /// Uses content both ways: on entry it should be one of the selectors "participant",
        /// "participant;update", "moderator" or "moderator;update", and on a 200 response it is
        /// replaced by the matching ICS text for meeting mid. Any other selector leaves content
        /// unchanged while 200 is still returned. showErrorPrompts gates only the failure dialogs;
        /// the 401 credentials message and login dialog appear regardless. Returns the final status
        /// code, or 0 if an exception was caught.
        /// </summary>
        public int GetMailContent(long mid, ref string content, bool showErrorPrompts)
        {
            int response = 0;

            try
            {
                var result = Globals.MeetingScheduler.GetScheduledMeetingEmail(mid, Globals.LOCALE);
                response = result.StatusCode;

                // On 401 the call is repeated at most once, and only after a successful sign-in;
                // if the login dialog does not return 200, response stays 401 and the failure
                // branch below handles it.
                if (response == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.onread_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        result = Globals.MeetingScheduler.GetScheduledMeetingEmail(mid, Globals.LOCALE);
                        response = result.StatusCode;
                    }
                }
                // Only exactly 200 counts as success; any other code, including other 2xx values,
                // goes to the failure branch.
                if (response == 200 && result != null)
                {
                    if (content == "participant")
                    {
                        content = result.Participant.Create.Ics;
                        // Collapses blank lines in the ICS text. Replace does not rescan its own
                        // output, so one pass only halves each run: "a\n\n\nb" becomes "a\n\nb",
                        // and "a\n\n\n\nb" also becomes "a\n\nb".
                        content = content.Replace("\n\n", "\n");
                        // Appends a space after each occurrence of the email_body_separator
                        // resource text. It runs after the newline collapse, so it sees the
                        // shortened text; the four branches apply the same two rewrites and differ
                        // only in which ICS field they read.
                        content = content.Replace(GalbeNex.Properties.Resources.email_body_separator, GalbeNex.Properties.Resources.email_body_separator + " ");
                    }
                    else if (content == "participant;update")
                    {
                        content = result.Participant.Update.Ics;
                        content = content.Replace("\n\n", "\n");
                        content = content.Replace(GalbeNex.Properties.Resources.email_body_separator, GalbeNex.Properties.Resources.email_body_separator + " ");
                    }
                    else if (content == "moderator")
                    {
                        content = result.Moderator.Create.Ics;
                        content = content.Replace("\n\n", "\n");
                        content = content.Replace(GalbeNex.Properties.Resources.email_body_separator, GalbeNex.Properties.Resources.email_body_separator + " ");
                    }
                    else if (content == "moderator;update")
                    {
                        content = result.Moderator.Update.Ics;
                        content = content.Replace("\n\n", "\n");
                        content = content.Replace(GalbeNex.Properties.Resources.email_body_separator, GalbeNex.Properties.Resources.email_body_separator + " ");
                    }
                    response = 200;
                    _logger.InfoFormat("Received mail content <{0}>", mid);
                }
                else
                {
                    // Logged whether or not prompts are enabled, so silent callers still leave a
                    // record of the status and meeting id.
                    _logger.ErrorFormat("Error({0}) GetMailContent <{1}>", response, mid);
                    if (showErrorPrompts)
                    {
                        // ShowMessage covers generic, proxy, server and outdated add-in codes;
                        // 400, 403 and 404 have no case there, so they get their own warnings
                        // here. Example: a 404 shows nothing from ShowMessage and then the
                        // meeting-not-found warning.
                        ShowMessage(response);
                        if (response == 403 || response == 400)
                            UIHelper.Show(GalbeNex.Properties.Resources.not_authorised, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else if (response == 404)
                            UIHelper.Show(GalbeNex.Properties.Resources.mtng_notfound, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, such as a missing Participant or Moderator section in the result,
                // yields 0 without any dialog. Because content is passed by ref, an assignment
                // made before the exception, such as a null Ics value that then fails in Replace,
                // is still visible to the caller.
                response = 0;
                _logger.Error("Failed to schedule meeting", ex);
            }

            return response;
        }

        /// <summary>
        /// Same flow as GetMailContent but for the user's personal meeting, so no meeting id is
        /// passed. The text is returned without the newline and separator rewrites, and failure
        /// dialogs are always shown because there is no prompt flag.
        /// </summary>
        public int GetMailContentPersonalMeeting(ref string content)
        {
            int response = 0;

            try
            {
                var result = Globals.MeetingScheduler.GetPersonalMeetingEmail(Globals.LOCALE);
                response = result.StatusCode;

                if (response == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.onread_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        result = Globals.MeetingScheduler.GetPersonalMeetingEmail(Globals.LOCALE);
                        response = result.StatusCode;
                    }
                }
                if (response == 200 && result != null)
                {
                    // Both "participant" and "participant;update" read Participant.Create, and
                    // both moderator selectors read Moderator.Create; there is no separate update
                    // text on this path.
                    if (content == "participant" || content == "participant;update")
                    {
                        content = result.Participant.Create.Ics;
                    }
                    else if (content == "moderator" || content == "moderator;update")
                    {
                        content = result.Moderator.Create.Ics;
                    }
                    response = 200;
                    _logger.Info("Received personal mail content");
                }
                else
                {
                    // Unlike GetMailContent, failures here always prompt the user.
                    _logger.ErrorFormat("Failed to schedule personal meeting. Status: {0}", response);

                    ShowMessage(response);
                    if (response == 403 || response == 400)
                        UIHelper.Show(GalbeNex.Properties.Resources.not_authorised, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else if (response == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.mtng_notfound, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                response = 0;
                // Exceptions return 0 and show no dialog.
                _logger.Error("Failed to schedule personal meeting", ex);
            }

            return response;
        }

        /// <summary>
        /// Builds a ScheduledMeeting from the appointment, asks the service to create a personal
        /// meeting, and on success writes the returned id and personal-meeting flag into the
        /// appointment's user properties for later updates. Returns 200 for a 200 or 201 reply, the
        /// service status otherwise, or 0 on an exception.
        /// </summary>
        public int PersonalMeetingCreateRequest(Microsoft.Office.Interop.Outlook.AppointmentItem ApptItem)
        {
            // This initial 200 is always replaced before returning: by the service status, by the
            // normalised 200, or by 0 in the catch.
            int res = 200;

            try
            {
                ScheduledMeeting meetingData = new ScheduledMeeting();
                // ComposeAppointmentToScheduleMeeting fills meetingData from the appointment
                // through its ref parameter.
                MeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref meetingData);
                // Keeps the composed request, because meetingData is reassigned to the service's
                // reply on the next call; the retry after sign-in resends this object rather than
                // the 401 reply.
                ScheduledMeeting composedMeeting = meetingData;
                //will set id and status code in the msg
                meetingData = Globals.MeetingScheduler.CreatePersonalMeeting(meetingData);

                // The status is read from the reply object itself, not from a separate return
                // value.
                res = meetingData.StatusCode;

                if (res == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.onschedulemtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        meetingData = Globals.MeetingScheduler.CreatePersonalMeeting(composedMeeting);
                        res = meetingData.StatusCode;
                    }
                }
                // Both 200 and 201 count as created; the success branch reports either as 200 so
                // callers need check only one code.
                if ((res == 200 || res == 201))
                {
                    if (meetingData != null)
                    {
                        // Properties are written only for a 200 or 201 reply; if the item yields
                        // no UserProperties collection, nothing is stored yet 200 is still
                        // returned.
                        var userProperties = ApptItem.UserProperties;
                        if (userProperties != null)
                        {
                            // Adds a text property named by the identifier_RALSATIX_Mid resource
                            // to this item only; the false argument keeps it out of the folder's
                            // fields. MeetingUpdateRequest finds it by the same name and casts its
                            // value back to string.
                            var mtngIdProp = userProperties.Add(GalbeNex.Properties.Resources.identifier_RALSATIX_Mid, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false);
                            if (mtngIdProp != null)
                            {
                                // The id comes from the service reply, not from the composed
                                // request.
                                mtngIdProp.Value = meetingData.Id;
                                _logger.InfoFormat("Personal meeting created <{0}>", mtngIdProp.Value);
                                // Each property object is released right after it is written, and
                                // userProperties only after both, since both were obtained from
                                // it.
                                ComObjects.Release(mtngIdProp);
                                mtngIdProp = null;
                            }

                            //set personal meeting tag
                            var pmTagProp = userProperties.Add(GalbeNex.Properties.Resources.identifier_pm_tag, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false);

                            // Adds a yes/no property under identifier_pm_tag; MeetingUpdateRequest
                            // reads it with Convert.ToBoolean and needs it true to take the
                            // personal room path.
                            if (pmTagProp != null)
                            {
                                // Any value of IsPersonalMeeting other than true writes false.
                                // Convert.ToString on a bool gives "True" or "False", which
                                // Convert.ToBoolean parses back.
                                if (meetingData.IsPersonalMeeting == true)  
                                    pmTagProp.Value = Convert.ToString(true);
                                else
                                    pmTagProp.Value = Convert.ToString(false);

                                ComObjects.Release(pmTagProp);
                                pmTagProp = null;
                            }
                            ComObjects.Release(userProperties);
                            userProperties = null;
                        }
                        // Normalises 201 to 200 so the caller sees a single success code.
                        res = 200;
                    }
                    else
                    {
                        _logger.Error("Error Create:" + res);
                        ShowMessage(res);
                    }
                }
                else
                {
                    // Failures here go only through ShowMessage, so codes without a case there,
                    // such as 400, 403 or 404, are logged but show no dialog.
                    _logger.Error("Error Create:" + res);
                    ShowMessage(res);
                }
            }
            catch (Exception ex)
            {
                // An exception thrown by the Outlook property calls after a successful create also
                // returns 0, even though the meeting may already exist on the service.
                res = 0;
                _logger.Error("Failed to schedule personal meeting", ex);
            }

            return res;

        }

        /// <summary>
        /// Same flow as PersonalMeetingCreateRequest but calls CreateScheduledMeeting; the
        /// personal-meeting flag stored on the item still comes from the reply's IsPersonalMeeting
        /// rather than being fixed to false.
        /// </summary>
        public int MeetingCreateRequest(Microsoft.Office.Interop.Outlook.AppointmentItem ApptItem)
        {
            int res = 200;

            try
            {
                ScheduledMeeting meetingData = new ScheduledMeeting();
                MeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref meetingData);
                ScheduledMeeting composedMeeting = meetingData;
                //will set id and status code in the msg
                meetingData = Globals.MeetingScheduler.CreateScheduledMeeting(meetingData);

                res = meetingData.StatusCode;

                if (res == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.onschedulemtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        // The retry resends the composed request, not the 401 reply.
                        meetingData = Globals.MeetingScheduler.CreateScheduledMeeting(composedMeeting);
                        res = meetingData.StatusCode;
                    }
                }
                if ((res == 200 || res == 201))
                {
                    if (meetingData != null)
                    {
                        // As in PersonalMeetingCreateRequest, each property is released right
                        // after it is written and the collection is released last.
                        var userProperties = ApptItem.UserProperties;
                        if (userProperties != null)
                        {
                            //set mtngId property                       
                            var mtngIdProp = userProperties.Add(GalbeNex.Properties.Resources.identifier_RALSATIX_Mid, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, false);
                            if (mtngIdProp != null)
                            {
                                mtngIdProp.Value = meetingData.Id;
                                _logger.InfoFormat("Meeting created <{0}>", mtngIdProp.Value);
                                ComObjects.Release(mtngIdProp);
                                mtngIdProp = null;
                            }

                            //set personal meeting tag
                            var pmTagProp = userProperties.Add(GalbeNex.Properties.Resources.identifier_pm_tag, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo, false);
                            if (pmTagProp != null)
                            {
                                if (meetingData.IsPersonalMeeting == true)
                                    pmTagProp.Value = Convert.ToString(true);
                                else
                                    pmTagProp.Value = Convert.ToString(false);

                                ComObjects.Release(pmTagProp);
                                pmTagProp = null;
                            }
                            ComObjects.Release(userProperties);
                            userProperties = null;
                        }
                        res = 200;
                    }
                    else
                    {
                        _logger.Error("Error Create:" + res);
                        ShowMessage(res);
                    }
                }
                else
                {
                    _logger.Error("Error Create:" + res);
                    ShowMessage(res);
                }
            }
            catch (Exception ex)
            {
                res = 0;
                _logger.Error("Failed to schedule meeting", ex);
            }

            return res;
        }

        /// <summary>
        /// Chooses between two kinds of update for the appointment. If the stored meeting id equals
        /// the user's personal room id and the personal-meeting flag is set, it saves the advanced
        /// options JSON stored on the item as personal room settings; otherwise it recomposes the
        /// appointment and updates the scheduled meeting. Returns the final status, where 200 can
        /// also mean there were no personal room options to save.
        /// </summary>
        public int MeetingUpdateRequest(Microsoft.Office.Interop.Outlook.AppointmentItem ApptItem)
        {
            int response = 0;
            // Declared outside the try so the outer catch can still release it.
            Microsoft.Office.Interop.Outlook.UserProperties userProperties = null;

            try
            {
                ScheduledMeeting meetingData = new ScheduledMeeting();
                userProperties = ApptItem.UserProperties;
                // If the id property is missing, meetingData.Id keeps its default value, and the
                // Trim below may throw. That exception is caught and the result reported as 0.
                var ralsatixMid = userProperties.Find(GalbeNex.Properties.Resources.identifier_RALSATIX_Mid, Type.Missing);
                if (ralsatixMid != null)
                {
                    // The stored value is cast straight to string, matching the olText property
                    // the create methods add.
                    meetingData.Id = (string)ralsatixMid.Value;
                    ComObjects.Release(ralsatixMid);
                    ralsatixMid = null;
                }
                // A missing tag leaves pmTag false, which sends the update down the scheduled
                // meeting path.
                bool pmTag = false;
                var ralsatixPm = userProperties.Find(GalbeNex.Properties.Resources.identifier_pm_tag, true);
                if (ralsatixPm != null)
                {
                    pmTag = Convert.ToBoolean(ralsatixPm.Value);
                    ComObjects.Release(ralsatixPm);
                    ralsatixPm = null;
                }

                //fetch personal meeting settings
                var personalMeetingSettings = new ScheduledMeeting();
                // FetchPersonalRoomSettings can show its own login and error dialogs, including
                // the non-activated warning on 404, before this method goes on. If it returns
                // false, the update falls through to the scheduled meeting branch below instead of
                // failing.
                if (Globals.MeetingRequestHandler.FetchPersonalRoomSettings(ref personalMeetingSettings) == true && personalMeetingSettings != null)
                {
                    try
                    {
                        // Both ids are trimmed and compared ordinally, so " 98765 " and "98765"
                        // match, while any differing character sends the update to the scheduled
                        // meeting path.
                        string personalMeetingId = personalMeetingSettings.Id.Trim();
                        string meetingId = meetingData.Id.Trim();

                        //pm tag is set and mid is personal meeting id
                        if (string.Equals(personalMeetingId, meetingId) && pmTag)
                        {
                            try
                            {
                                if (userProperties != null)
                                {
                                    // Looks up the property holding the advanced meeting options
                                    // saved on the item as JSON.
                                    var ralsatixAdvanceSetting = userProperties.Find(GalbeNex.Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Type.Missing);

                                    // A missing or empty options property means nothing needs
                                    // saving, so the branch reports 200 without calling the
                                    // service.
                                    if (ralsatixAdvanceSetting != null && !string.IsNullOrEmpty((string)ralsatixAdvanceSetting.Value))
                                    {
                                        // JsonDataHelper turns the stored JSON back into
                                        // UserAdvanceMeetingSettings; a parse failure lands in the
                                        // catch below and yields 0.
                                        UserAdvanceMeetingSettings updatedPmSettings = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>((string)ralsatixAdvanceSetting.Value);

                                        //updatedPmSettings.Status, saving personal room settings
                                        response = Globals.MeetingScheduler.UpdatePersonalMeetingSettings(updatedPmSettings);

                                        // UpdatePersonalMeetingSettings returns the status
                                        // directly, and a 401 is retried once after sign-in like
                                        // the other calls.
                                        if (response == 401)
                                        {
                                            UIHelper.Show(GalbeNex.Properties.Resources.onupdatemtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                            if (ValidateCredentials() == 200)
                                            {
                                                _logger.Info("Personal Meeting updated.");

                                                //updatedPmSettings.Status, saving personal room settings
                                                response = Globals.MeetingScheduler.UpdatePersonalMeetingSettings(updatedPmSettings);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        response = 200;
                                    }
                                    // Released on both the save and the nothing-to-save path; the
                                    // null check covers an absent property.
                                    if (ralsatixAdvanceSetting != null)
                                    {
                                        ComObjects.Release(ralsatixAdvanceSetting);
                                        ralsatixAdvanceSetting = null;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error("Error in updating personal meeting settings.", e);
                                // Failures while saving personal room settings are reported as
                                // 0, so the caller does not take the settings as saved.
                                response = 0;
                            }
                        }
                        else
                        {
                            //pm tag is removed or mid is not personal meeting id
                            //this is scheduled meeting
                            MeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref meetingData);

                            // meetingData already holds the stored Id before the appointment's
                            // details are composed into it.
                            response = Globals.MeetingScheduler.UpdateScheduledMeeting(meetingData);

                            if (response == 401)
                            {
                                UIHelper.Show(GalbeNex.Properties.Resources.onupdatemtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                if (ValidateCredentials() == 200)
                                {
                                    _logger.Info("Scheduled Meeting updated.");
                                    // The retry resends the same composed object.
                                    response = Globals.MeetingScheduler.UpdateScheduledMeeting(meetingData);
                                }
                            }
                        }
                    }
                    catch (Exception exMid)
                    {
                        _logger.Error("Error in updating personal meeting settings.", exMid);
                        // This also catches failures of the scheduled-meeting update in the else
                        // branch, which are likewise reported as 0.
                        response = 0;
                    }
                }
                else
                {
                    //this is scheduled meeting
                    MeetingDataComposer.ComposeAppointmentToScheduleMeeting(ApptItem, ref meetingData);

                    // Reached when the personal room settings could not be fetched; the scheduled
                    // update runs with the same stored id and the same retry handling as the inner
                    // branch.
                    response = Globals.MeetingScheduler.UpdateScheduledMeeting(meetingData);

                    if (response == 401)
                    {
                        UIHelper.Show(GalbeNex.Properties.Resources.onupdatemtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        if (ValidateCredentials() == 200)
                        {
                            _logger.Info("Scheduled Meeting updated.");
                            response = Globals.MeetingScheduler.UpdateScheduledMeeting(meetingData);
                        }
                    }
                }

                // Only 200 counts as updated; any other code, including 0 from the inner catches,
                // logs an error and goes to ShowMessage, which shows the generic error for 0.
                if (response == 200)
                {
                    _logger.InfoFormat("Meeting Updated <{0}>", meetingData.Id);
                }
                else
                {
                    _logger.ErrorFormat("Error({0}) MeetingUpdateRequest <{1}>", response, meetingData.Id);
                    ShowMessage(response);
                }

                // Skipped when an exception escapes to the outer catch, which releases
                // userProperties instead.
                if (userProperties != null)
                {
                    ComObjects.Release(userProperties);
                    userProperties = null;
                }
            }
            catch (Exception ex)
            {
                // response is not reset here, so the method returns whatever was assigned before
                // the exception, or 0 if nothing was. No dialog is shown on this path.
                _logger.Error("Failed to update meeting", ex);
                if (userProperties != null)
                {
                    ComObjects.Release(userProperties);
                }
            }

            return response;
        }

        /// <summary>
        /// Deletes scheduled meeting mid with the usual single retry after sign-in. A 403 shows
        /// only the not-authorised warning and is not logged as an error; other failures are logged
        /// and go through ShowMessage, with an extra warning for 404. Returns the final status, or
        /// 0 on an exception.
        /// </summary>
        public int MeetingDeleteRequest(long mid)
        {
            int response = 0;

            try
            {
                response = Globals.MeetingScheduler.DeleteScheduledMeeting(mid);

                if (response == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.oncancelmtg_invalid_cred, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        response = Globals.MeetingScheduler.DeleteScheduledMeeting(mid);
                    }
                }
                if (response == 200)
                {
                    _logger.InfoFormat("Meeting Deleted <{0}>", mid);
                }
                else if (response == 403)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.not_authorised, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    _logger.ErrorFormat("Error({0}) MeetingDeleteRequest(mid= {1})", response, mid);
                    ShowMessage(response);

                    // ShowMessage has no case for 404, so this warning is the only dialog for a
                    // missing meeting.
                    if (response == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.mtng_notfound, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                response = 0;
                _logger.Error("Failed to delete meeting", ex);
            }

            return response;
        }

        /// <summary>
        /// Deletes without any dialog or sign-in retry: a 401 or any other failure code is returned
        /// as-is for the caller to judge, and only exceptions are logged, returning 0.
        /// </summary>
        public int MeetingDeleteRequestNoError(long mid)
        {
            int response = 0;

            try
            {
                response = Globals.MeetingScheduler.DeleteScheduledMeeting(mid);
            }
            catch (Exception ex)
            {
                response = 0;
                _logger.Error("Failed to delete meeting", ex);
            }

            return response;
        }

        /// <summary>
        /// Replaces meeting with the service's personal meeting record whenever the service call
        /// returns, and returns true only when the final status is 200. After a 401 and a
        /// successful sign-in, the intermediate true is overwritten by the status check that
        /// follows; for example, a retry answering 500 ends in ShowMessage's server error dialog
        /// and false.
        /// </summary>
        public bool FetchPersonalRoomSettings(ref ScheduledMeeting meeting)
        {
            bool result = false;
            try
            {
                meeting = Globals.MeetingScheduler.GetPersonalMeeting();

                if (meeting.StatusCode == 401)
                {
                    // Uses the generic operation-incomplete message rather than a per-operation
                    // credentials message, as do the other fetch methods.
                    UIHelper.Show(GalbeNex.Properties.Resources.notify_operation_incomplete, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        meeting = Globals.MeetingScheduler.GetPersonalMeeting();
                        result = true;
                    }
                    else
                        result = false;
                }
                if (meeting.StatusCode == 200 && meeting != null)
                {
                    _logger.Info("Fetched Personal Room data");
                    result = true;
                }
                else
                {
                    _logger.ErrorFormat("Failed to fetch personal room details from back end. Status: {0}", meeting.StatusCode);

                    ShowMessage(meeting.StatusCode);
                    // A 404 adds the notify_non_activated warning, since ShowMessage has no 404
                    // case.
                    if (meeting.StatusCode == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_non_activated, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    result = false;
                }
            }
            catch (Exception e)
            {
                // The exception is appended to the message text instead of being passed as
                // log4net's exception argument, so only its string form is logged.
                _logger.Error("Failed to fetch personal room settings" + e);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as FetchPersonalRoomSettings for the user's recording and chat
        /// capabilities; on 200 both flags are logged. A 400 shows an invalid-credentials warning
        /// and a 404 the non-activated one. Returns true only for a final 200.
        /// </summary>
        public bool FetchUserRecordingInfo(ref UserRecordingInfo recordingInfo)
        {
            bool result = false;
            try
            {
                //fetch user recording info
                recordingInfo = Globals.MeetingScheduler.GetUserRecordingSetting();

                if (recordingInfo.StatusCode == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.notify_operation_incomplete, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        recordingInfo = Globals.MeetingScheduler.GetUserRecordingSetting();
                        result = true;
                    }
                    else
                        result = false;
                }
                if (recordingInfo.StatusCode == 200 && recordingInfo != null)
                {
                    _logger.InfoFormat("Fetched User Recording & Chat Info. Recording Available: {0}, Chat Available: {1}", recordingInfo.RecordingStatus.ToString(), recordingInfo.ChatMessaging.ToString());
                    result = true;
                }
                else
                {
                    _logger.ErrorFormat("Failed to fetch user recording and chat info from backend. Status: {0}", recordingInfo.StatusCode);

                    result = false;
                    ShowMessage(recordingInfo.StatusCode);

                    if (recordingInfo.StatusCode == 400)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_invalid_creds, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    else if (recordingInfo.StatusCode == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_non_activated, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to fetch user recording and chat info", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Fetches billing info and returns true only for a final 200 whose billing status is not
        /// inactive. An inactive account shows the expired warning and returns false, while
        /// billingInfo still holds the fetched data.
        /// </summary>
        public bool FetchUserBillingInfo(ref UserBillingInfo billingInfo)
        {
            bool result = false;
            try
            {
                //fetch user billing info
                billingInfo = Globals.MeetingScheduler.GetUserBillingInfo();

                if (billingInfo.StatusCode == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.notify_operation_incomplete, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        billingInfo = Globals.MeetingScheduler.GetUserBillingInfo();
                        result = true;
                    }
                    else
                        result = false;
                }
                if (billingInfo.StatusCode == 200 && billingInfo != null)
                {
                    _logger.InfoFormat("Fetched User Billing Info. Billing Status: {0}", (string)billingInfo.BillingStatus);
                    // Compared case-sensitively with BillingStatus.INACTIVE.ToString(); any other
                    // text, including a differently cased form of the same word, counts as active.
                    if (((string)billingInfo.BillingStatus) == (BillingStatus.INACTIVE.ToString()))
                    {
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_expired, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        result = false;
                    }
                    else
                        result = true;
                }
                else
                {
                    _logger.ErrorFormat("Failed to fetch billing info from backend. Satus: {0}", billingInfo.StatusCode);

                    result = false;
                    ShowMessage(billingInfo.StatusCode);

                    if (billingInfo.StatusCode == 400)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_invalid_creds, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    else if (billingInfo.StatusCode == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_non_activated, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to fetch user billing info", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern for the user's room settings: it returns true only for a final
        /// 200 and shows the invalid-credentials or non-activated warning for 400 or 404.
        /// </summary>
        public bool FetchUserRoomSettings(ref UserRoomSettings settings)
        {
            bool result = false;
            try
            {
                //fetch user room setting
                settings = Globals.MeetingScheduler.GetUserRoomSettings();

                if (settings.StatusCode == 401)
                {
                    UIHelper.Show(GalbeNex.Properties.Resources.notify_operation_incomplete, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (ValidateCredentials() == 200)
                    {
                        settings = Globals.MeetingScheduler.GetUserRoomSettings();
                        result = true;
                    }
                    else
                        result = false;
                }
                if (settings.StatusCode == 200 && settings != null)
                {
                    _logger.Info("Fetched User Settings");
                    result = true;
                }
                else
                {
                    _logger.ErrorFormat("Failed to fetch user room settings from back end. Status: {0}", settings.StatusCode);

                    result = false;
                    ShowMessage(settings.StatusCode);
                    if (settings.StatusCode == 400)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_invalid_creds, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    else if (settings.StatusCode == 404)
                        UIHelper.Show(GalbeNex.Properties.Resources.notify_non_activated, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Failed to fetch user room settings", e);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Shows the login dialog modally and returns its CloseStatus: 200 once signed in, 405 when
        /// the user closed the dialog without signing in. Callers treat only 200 as a successful
        /// sign-in.
        /// </summary>
        public int ValidateCredentials()
        {
            UserLoginForm frm = new UserLoginForm();
            // Preset to 401 so that, if the form closes without changing CloseStatus, callers see
            // the failed-auth code and skip their retry.
            frm.CloseStatus = 401;
            // ShowDialog blocks until the form closes, so every caller's retry waits on the user.
            frm.ShowDialog();
            frm.Dispose();
            return frm.CloseStatus;
        }

        /// <summary>
        /// Shows a dialog for the codes it recognises and nothing for the rest, so callers add
        /// their own warnings for 400, 403 and 404. It is static, so it can be called without an
        /// instance.
        /// </summary>
        public static void ShowMessage(int StatusCode)
        {
            switch (StatusCode)
            {
                //generic error message
                case 0:
                    // Callers report a caught exception as 0, as MeetingUpdateRequest does, so 0
                    // gets the generic error.
                    UIHelper.Show(GalbeNex.Properties.Resources.generic_api_error, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;

                //outdated addin message
                case 438:
                    UIHelper.Show(GalbeNex.Properties.Resources.notify_addin_update, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;

                //proxy authentication error
                case 407:
                    // 407 and 502 share the same proxy authentication message.
                    UIHelper.Show(GalbeNex.Properties.Resources.proxy_Auth_Error, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;

                //internal server error
                case 500:
                    UIHelper.Show(GalbeNex.Properties.Resources.internalserver_error, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;

                //proxy authentication error
                case 502:
                    UIHelper.Show(GalbeNex.Properties.Resources.proxy_Auth_Error, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    break;

                //generic error message
                case 601:
                    // 601 reuses the generic text but with the Hand icon instead of the
                    // exclamation icon.
                    UIHelper.Show(GalbeNex.Properties.Resources.generic_api_error, GalbeNex.Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;

                // Unlisted codes, including 401, 403 and 404, show nothing here.
                default:
                    break;
            }
        }
    }
}
