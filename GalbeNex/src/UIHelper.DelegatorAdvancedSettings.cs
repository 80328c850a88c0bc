/*
 * Saves a delegator's advanced meeting options onto an Outlook appointment and, when the meeting
 * type or security-related options change, brings the server-side meeting in line through
 * Globals.DelegateRequestHandler. The method compares the options stored as JSON in a user
 * property with the new ones and writes the new JSON back. It then uses a personal-meeting tag
 * property and the stored meeting id to choose one path: delete and recreate as a personal
 * meeting, delete and reschedule, or send an update. A single status value, only ever 200 or 400,
 * gates the tag update, the result message and the follow-up server work. COM objects taken from
 * the appointment are released as soon as they are done with, in the catch on failure, and the
 * appointment itself in finally.
 */
using GalbeNex.MeetingRequestHandler;
using GalbeNex.Properties;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// personalMeeting is the requested meeting type and advancedSettings the options chosen by
        /// the user. When the appointment has no stored options property, the only effects are the
        /// spinner and the release of the appointment, and no message is shown.
        /// </summary>
        public static void SaveDelegatorAdvancedSettings(AppointmentItem apptItem, bool personalMeeting, GalbeNex.SecurePerimeter.Models.DelegatorAdvancedOptions advancedSettings)
        {
            // Declared outside the try so the catch block can release whichever of them are still
            // held when an exception is thrown.
            UserProperties userProperties = null;
            UserProperty advncMtngOptProp = null, pmTag = null, meetingId = null;
            try
            {
                bool isMeetingTypeChanged = false;
                bool isAdvancedSettingsModified = false;
                // Starts at 200 so that a save with no change of meeting type counts as a success
                // without any server call.
                int status = 200;
                userProperties = apptItem.UserProperties;
                // Paired with StopSpinner in finally, so the spinner stops on every exit path.
                ShowSpinner();
                advncMtngOptProp = userProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Type.Missing);
                if (advncMtngOptProp != null)
                {
                    DelegatorAdvancedOptions options = JsonDataHelper.Deserialize<DelegatorAdvancedOptions>(advncMtngOptProp.Value);
                    string updatedAdvOpts;
                    bool currentMeetingPersonalMeeting;
                    DelegateRequestHandler delegateRqstHandler;
                    string moderatorContent;
                    string participantContent;
                    bool scheduledMeeting;
                    Inspector inspector;
                    // A change to passcode, encryption or moderator-less mode later triggers a
                    // fresh ICS fetch and a rewrite of the body. A change to the fields compared
                    // on the next line only leads to a stored-options update and a server update.
                    bool isSecuritySettingsModified = (options.AddAttendeePasscode != advancedSettings.AddAttendeePasscode || options.EncryptionType != advancedSettings.EncryptionType || !(options.ModeratorLess == advancedSettings.ModeratorLess));
                    isAdvancedSettingsModified = (options.PublishMeeting != advancedSettings.PublishMeeting || options.VideoBestFit != advancedSettings.VideoBestFit || options.MuteOnEntry != advancedSettings.MuteOnEntry || !(options.QuietMode == advancedSettings.QuietMode));
                    // The new options are written to the item before any server call, so they stay
                    // on the appointment even if the calls below fail.
                    advncMtngOptProp.Value = JsonDataHelper.Serialize<GalbeNex.SecurePerimeter.Models.DelegatorMeetingAdvancedOptions>(advancedSettings);
                    bool isOldMeetingPersonalMeeting = false;
                    // A missing tag is read as "was a scheduled meeting". The tag is only created
                    // when switching to personal, so that later saves can detect the type; it
                    // reads scheduled until the switch below succeeds.
                    pmTag = userProperties.Find(Properties.Resources.identifier_pm_tag, Type.Missing);
                    if (pmTag != null)
                    {
                        isOldMeetingPersonalMeeting = Convert.ToBoolean(pmTag.Value);
                    }
                    else if (personalMeeting)
                    {
                        pmTag = userProperties.Add(Properties.Resources.identifier_pm_tag, OlUserPropertyType.olYesNo, false, Type.Missing);
                        if (pmTag != null)
                        {
                            pmTag.Value = Convert.ToString(false);
                        }
                    }
                    meetingId = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid, Type.Missing);
                    // Entered only when a meeting id is stored and the meeting is not personal
                    // both before and after. For example, requested personal with the tag reading
                    // True skips this block, and status stays 200.
                    if (meetingId != null && !(personalMeeting & isOldMeetingPersonalMeeting))
                    {
                        // Scheduled to personal: the old meeting is deleted first, and the
                        // personal meeting is created only if the delete returns 200.
                        if (personalMeeting && !isOldMeetingPersonalMeeting)
                        {
                            _logger.Info("Scheduled Meeting changed into Personal Meeting.");
                            isMeetingTypeChanged = true;
                            // long.Parse throws on a non-numeric stored id, which lands in the
                            // catch block without any message box.
                            if (Globals.DelegateRequestHandler.MeetingDeleteRequest(long.Parse(meetingId.Value)) == 200)
                            {
                                _logger.InfoFormat("Deleted Meeting - {0}", long.Parse(meetingId.Value));
                                _logger.InfoFormat("Subject: {0}", apptItem.Subject);
                                // 201 is accepted as well as 200 and folded to 200, so later
                                // checks only need to test for 200. Any other code becomes 400 and
                                // is shown in the failure message.
                                status = Globals.DelegateRequestHandler.PersonalMeetingCreateRequest(ref apptItem);
                                if (status == 200 || status == 201)
                                {
                                    status = 200;
                                }
                                else
                                {
                                    _logger.ErrorFormat("Failed to create delegator personal meeting. Status: {0}", status);
                                    status = 400;
                                }
                            }
                            else
                            {
                                status = 400;
                            }
                        }
                        else
                        {
                            // Reached when a scheduled meeting is requested. This is true only if
                            // the tag said personal; scheduled staying scheduled does nothing
                            // here.
                            currentMeetingPersonalMeeting = (!personalMeeting & isOldMeetingPersonalMeeting);
                            if (currentMeetingPersonalMeeting)
                            {
                                _logger.Info("Personal Meeting changed into Scheduled Meeting.");
                                // A failed delete is only logged. The switch to scheduled
                                // continues and status stays 200.
                                if (Globals.DelegateRequestHandler.MeetingDeleteRequest(long.Parse(meetingId.Value)) == 200)
                                {
                                    _logger.InfoFormat("Deleted delegator personal meeting instance - {0}", long.Parse(meetingId.Value));
                                }
                                else
                                {
                                    _logger.InfoFormat("Failed to delete delegator personal meeting instance - {0}", long.Parse(meetingId.Value));
                                }
                                UserProperty pmTagProp = userProperties.Find(Properties.Resources.identifier_pm_tag, Type.Missing);
                                if (pmTagProp != null)
                                {
                                    pmTagProp.Value = Convert.ToBoolean(false);
                                    ComObjects.Release(pmTagProp);
                                    pmTagProp = null;
                                }
                                // Marking the type as changed makes the follow-up skip
                                // MeetingUpdateRequest and go straight to fetching fresh ICS
                                // content.
                                isMeetingTypeChanged = true;
                                ScheduleExistingDelegateMeetingItem(apptItem);
                            }
                        }
                    }

                    // Assign UserProperty for appointment item 
                    if (status == 200 && pmTag != null)
                    {
                        if (personalMeeting == true)
                            pmTag.Value = Convert.ToString(true);
                        else
                            pmTag.Value = Convert.ToString(false);
                    }

                    // These property references are released before the message box and the server
                    // follow-up. Later steps look properties up again if they need them.
                    if (pmTag != null)
                    {
                        ComObjects.Release(pmTag);
                        pmTag = null;
                    }
                    if (advncMtngOptProp != null)
                    {
                        ComObjects.Release(advncMtngOptProp);
                        advncMtngOptProp = null;
                    }
                    if (meetingId != null)
                    {
                        ComObjects.Release(meetingId);
                        meetingId = null;
                    }

                    // The message reflects only the outcome of the type switch. The update and ICS
                    // steps below can still show their own error afterwards.
                    if (status == 200)
                    {
                        Show(Properties.Resources.saved_user_adv_settings, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        Show(string.Format(Properties.Resources.failed_save_user_adv_settings, status.ToString()), Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }

                    if (status == 200)
                    {
                        // The non-short-circuit | evaluates both flags, and either one leads into
                        // the ICS refresh path.
                        if (isSecuritySettingsModified | isMeetingTypeChanged)
                        {
                            int httpCode = 200;
                            delegateRqstHandler = Globals.DelegateRequestHandler;
                            // MeetingUpdateRequest runs only for a scheduled meeting whose type
                            // did not change. Personal meetings and meetings just switched keep
                            // httpCode at 200 and go straight to the ICS fetch.
                            if (personalMeeting == false)
                            {
                                _logger.InfoFormat("MeetingTypeChanged: {0}", isMeetingTypeChanged);
                                if (isMeetingTypeChanged == false)
                                {
                                    httpCode = delegateRqstHandler.MeetingUpdateRequest(apptItem);
                                }
                            }
                            if (httpCode == 200)
                            {
                                moderatorContent = "moderator";
                                participantContent = "participant";
                                scheduledMeeting = !personalMeeting;
                                if (httpCode == 200)
                                {
                                    _logger.Info("Fetching meeting ICS content.");
                                    // Both contents go in as role labels and are overwritten
                                    // by ref with the moderator and participant invitation text
                                    // when the result is 200.
                                    httpCode = DelegateMeetingDataComposer.GetMeetingICS(ref apptItem, ref participantContent, ref moderatorContent, ref scheduledMeeting, delegateRqstHandler);
                                }
                                // On success, the returned moderator and participant texts are
                                // kept as user properties and then used to rebuild the appointment
                                // body.
                                if (httpCode == 200)
                                {
                                    AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorContent);
                                    AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantContent);
                                    _logger.Info("Refreshing the Appointment Item body.");
                                    RefreshRALSATIXContent(ref apptItem, moderatorContent, participantContent);
                                    // The cast to _Inspector selects the Activate method; on the
                                    // Inspector interface, Activate also names an event, so
                                    // calling it without the cast is ambiguous.
                                    inspector = apptItem.GetInspector;
                                    try
                                    {
                                        ((_Inspector)inspector).Activate();
                                    }
                                    catch (System.Exception ex)
                                    {
                                        // Failure to bring the window forward is logged and
                                        // swallowed, so the save is still treated as complete.
                                        _logger.Error("Activate() method is not available. User has to click on the meeting Window!", ex);
                                    }
                                    if (inspector != null)
                                    {
                                        ComObjects.Release(inspector);
                                        inspector = null;
                                    }
                                }
                                else
                                {
                                    _logger.ErrorFormat("Problem in retrieving Meeting ICS. Status:{0}", httpCode);
                                    Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                            }
                            else
                            {
                                // Reached only when MeetingUpdateRequest on an unchanged scheduled
                                // meeting returned something other than 200; the ICS fetch is then
                                // skipped.
                                _logger.ErrorFormat("Problem in saving delegator meeting advnaced options. Status:{0}", httpCode);
                                Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }
                        else if (isAdvancedSettingsModified)
                        {
                            // Reached only when no security option changed and the type did not
                            // change. The stored JSON is read back, the listed fields are copied
                            // from advancedSettings, and the result is reserialized. Fields not
                            // copied keep whatever the stored JSON held.
                            UserProperty storedOptionsProperty = userProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt, Type.Missing);
                            if (storedOptionsProperty != null)
                            {
                                DelegatorAdvancedOptions previousOptions = JsonDataHelper.Deserialize<DelegatorAdvancedOptions>(storedOptionsProperty.Value);

                                previousOptions.PublishMeeting = advancedSettings.PublishMeeting;
                                previousOptions.QuietMode = advancedSettings.QuietMode;
                                previousOptions.MuteOnEntry = advancedSettings.MuteOnEntry;
                                previousOptions.VideoBestFit = advancedSettings.VideoBestFit;

                                previousOptions.AddAttendeePasscode = advancedSettings.AddAttendeePasscode;
                                previousOptions.ChatAvailable = advancedSettings.ChatAvailable;
                                previousOptions.DisallowChat = advancedSettings.DisallowChat;
                                previousOptions.EncryptionType = advancedSettings.EncryptionType;
                                previousOptions.LargeMeetingsEnabled = advancedSettings.LargeMeetingsEnabled;
                                previousOptions.MakeDefault = advancedSettings.MakeDefault;
                                previousOptions.MeetingRecording = advancedSettings.MeetingRecording;
                                previousOptions.ModeratorLess = advancedSettings.ModeratorLess;
                                previousOptions.RecordingAvailable = advancedSettings.RecordingAvailable;

                                updatedAdvOpts = JsonDataHelper.Serialize<DelegatorAdvancedOptions>(previousOptions);
                                storedOptionsProperty.Value = updatedAdvOpts;
                                int httpCode = 200;
                                // Sent for both personal and scheduled meetings. A failure is
                                // logged and shown, but the options already written to the item
                                // are kept.
                                httpCode = Globals.DelegateRequestHandler.MeetingUpdateRequest(apptItem);

                                if (httpCode == 200)
                                {
                                    _logger.Info("Delegator Meeting Advanced Options updated successfully.");
                                }
                                else
                                {
                                    _logger.ErrorFormat("Problem in saving delegator meeting advnaced options. Status:{0}", httpCode);
                                    Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                }
                                // Released and nulled here because it is local to this branch and
                                // the catch block does not track it.
                                ComObjects.Release(storedOptionsProperty);
                                storedOptionsProperty = null;
                            }
                        }
                    }
                }
                // Skipped when an exception is thrown; the catch releases what is still held.
                if (userProperties != null)
                {
                    ComObjects.Release(userProperties);
                    userProperties = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Failed to save advanced meeting options for a delegator meeting.", ex);
                // Properties released earlier were set to null, so only references still held are
                // passed to ComObjects.Release here.
                foreach (object held in new object[] { pmTag, meetingId, advncMtngOptProp, userProperties })
                {
                    if (held != null)
                    {
                        ComObjects.Release(held);
                    }
                }
            }
            finally
            {
                StopSpinner();
                // The appointment passed in is handed to ComObjects.Release on every exit path, so
                // callers should not rely on their reference after this method returns.
                if (apptItem != null)
                {
                    ComObjects.Release(apptItem);
                    apptItem = null;
                }
            }
        }
    }
}
