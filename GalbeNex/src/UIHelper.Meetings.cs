using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;
using GalbeNex.Carmel;
using GalbeNex.MeetingRequestHandler;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    /// <summary>
    /// The signed-in user's own meetings: add, schedule, remove, join and meet now, and what the
    /// ribbon and the item handlers ask about an appointment.
    /// </summary>
    internal partial class UIHelper
    {
        /// <summary>
        /// Adds a meeting to the appointment at its own start; an appointment that already has one
        /// opens its advanced options instead. Twin of AddDelegatorMeeting.
        /// </summary>
        public static void AddMeeting(Outlook.AppointmentItem apptItem, bool isMeetingRALSATIXTagged, MeetingRequestHandler.MeetingRequestHandler meetingRequestHandler)
        {
            if (!isMeetingRALSATIXTagged)
            {
                AddNewMeeting(apptItem, meetingRequestHandler, true);
            }
            else
            {
                _logger.Info("Already a RALSATIX meeting. Launching Edit Meeting Window.");
                ShowAdvancedSettingsDialog(apptItem, isMeetingRALSATIXTagged, meetingRequestHandler);
            }
        }

        /// <summary>
        /// Creates the meeting on the service (at the appointment's start, or one hour from now),
        /// then writes the tag, the invitation texts and the invitation block and shows the item.
        /// </summary>
        private static void AddNewMeeting(Outlook.AppointmentItem apptItem, MeetingRequestHandler.MeetingRequestHandler meetingRequestHandler, bool atItemStart)
        {
            _logger.Info("Adding RALSATIX Meeting to this Appointment Item.");
            try
            {
                ShowSpinner();
                bool isScheduledMeeting = true;

                //Store current composing meeting invitation.
                apptItem.Save();

                int status = Constants.HTTP_BAD_REQUEST_CODE;
                UserRoomSettings roomSettings = MeetingDataComposer.GetUserRoomSettings(meetingRequestHandler);
                if (roomSettings != null)
                {
                    status = atItemStart
                        ? MeetingDataComposer.CreateNewRALSATIXMeeting(ref apptItem, roomSettings, meetingRequestHandler, ref isScheduledMeeting, apptItem.Start)
                        : MeetingDataComposer.CreateNewRALSATIXMeeting(ref apptItem, roomSettings, meetingRequestHandler, ref isScheduledMeeting);
                }
                if (status == Constants.HTTP_SUCCESS_CODE)
                {
                    string moderatorDetails = "moderator";
                    string participantDetails = "participant";
                    status = MeetingDataComposer.GetMeetingICS(ref apptItem, ref moderatorDetails, ref participantDetails, ref isScheduledMeeting, meetingRequestHandler);
                    if (status == Constants.HTTP_SUCCESS_CODE)
                    {
                        apptItem.Companies = Properties.Resources.identifier_tag;
                        apptItem.Save();

                        AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorDetails);
                        AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantDetails);

                        CreateRALSATIXContent(ref apptItem, moderatorDetails, participantDetails);
                        apptItem.Display();

                        if (Globals.ribbon != null)
                        {
                            Globals.ribbon.Invalidate();
                        }

                        try
                        {
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_MEETING_SCHEDULING_SUCCESS";
                            Globals.eventData[18] = apptItem.Subject;
                            Globals.eventData[19] = apptItem.StartUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                            Globals.eventData[20] = apptItem.EndUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                            if (apptItem.IsRecurring)
                            {
                                Outlook.RecurrencePattern rcp = apptItem.GetRecurrencePattern();
                                Globals.eventData[21] = rcp.ToString();
                                ComObjects.Release(rcp);
                            }
                            Globals.eventData[22] = apptItem.Attachments.Count > 0 ? "true" : null;
                            Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = isScheduledMeeting ? null : "true";
                            EnqueueEvents(Globals.eventData);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error("Error in getting details to post analytics event.", ex);
                        }
                        return;
                    }
                    _logger.ErrorFormat("Problem in retrieving RALSATIX Meeting ICS. Status:{0}", status);
                }
                else
                {
                    _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", status);
                }
                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_MEETING_SCHEDULING_ERROR";
                Globals.eventData[16] = status.ToString();
                EnqueueEvents(Globals.eventData);
                Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to add RALSATIX Meeting.", ex);
                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_MEETING_SCHEDULING_ERROR";
                Globals.eventData[16] = ex.Message;
                EnqueueEvents(Globals.eventData);
            }
            finally
            {
                StopSpinner();
            }
        }

        /// <summary>
        /// New meeting without a chosen time: an appointment in the default calendar, one hour from
        /// now.
        /// </summary>
        public static void CreateNewMeetingItem(MeetingRequestHandler.MeetingRequestHandler meetingRequestHandler)
        {
            Outlook.AppointmentItem apptItem = NewAppointmentItem(false);
            if (apptItem != null)
            {
                AddNewMeeting(apptItem, meetingRequestHandler, false);
            }
        }

        /// <summary>
        /// New meeting in the current calendar for the selected time slot. A slot of zero length or
        /// of a whole day keeps Outlook's default end, as the calendar context menu does.
        /// </summary>
        public static void CreateNewMeetingItem(MeetingRequestHandler.MeetingRequestHandler meetingRequestHandler, DateTime start, DateTime end)
        {
            Outlook.AppointmentItem apptItem = NewAppointmentItem(true);
            if (apptItem != null)
            {
                apptItem.Start = start;
                if (end != start.AddHours(24) && end != start)
                {
                    apptItem.End = end;
                }
                AddNewMeeting(apptItem, meetingRequestHandler, true);
            }
        }

        public static void ScheduleMeeting(MeetingRequestHandler.MeetingRequestHandler meetingRequestHandler)
        {
            CreateNewMeetingItem(meetingRequestHandler);
        }

        /// <summary>
        /// A new appointment (in the current calendar folder, or the default calendar), after the
        /// sign-in the first use needs; null when there is none or the user did not sign in.
        /// </summary>
        private static Outlook.AppointmentItem NewAppointmentItem(bool inCurrentFolder)
        {
            try
            {
                if (!Globals.RALSATIXSettings.DoesTempFileExist())
                {
                    _logger.Error("Temp file doesn't exist yet. Credentials need to be entered");
                    Show(Properties.Resources.notify_operation_firstTime, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    using (UserLoginForm userLoginForm = new UserLoginForm())
                    {
                        userLoginForm.ShowDialog();
                    }
                    if (!Globals.RALSATIXSettings.DoesTempFileExist())
                    {
                        return null;
                    }
                }
                string folderId = Globals.currentCalendarFolder.FolderID;
                if (inCurrentFolder && !string.IsNullOrEmpty(folderId))
                {
                    Outlook.Folder folder = Globals.ThisAddIn._ns.GetFolderFromID(folderId) as Outlook.Folder;
                    return folder.Items.Add(Type.Missing) as Outlook.AppointmentItem;
                }
                return Globals.ThisAddIn._outlook.CreateItem(Outlook.OlItemType.olAppointmentItem) as Outlook.AppointmentItem;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to create new appointment item", ex);
                Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Deletes the meeting on the service (a personal meeting stays) and takes it off the
        /// appointment, which stays. Twin of RemoveDelegateMeeting.
        /// </summary>
        public static void RemoveMeeting(Outlook.AppointmentItem apptItem, bool isMeetingRALSATIXTagged)
        {
            if (!isMeetingRALSATIXTagged || apptItem.Companies != Properties.Resources.identifier_tag)
            {
                _logger.Info("This is not a SeldaNix meeting.");
                return;
            }
            if (!AppointmentItemWrapper.IsParentObject(apptItem))
            {
                _logger.Info("Removing SeldaNix meeting from a single occurrence is not supported. Please delete the SeldaNix content manually.");
                return;
            }
            _logger.Info("Removing SeldaNix meeting from this Appointment Item (RemoveMeeting).");
            Outlook.UserProperties userProperties = apptItem.UserProperties;
            Outlook.UserProperty idProp = null;
            Outlook.UserProperty pmMeetNow = null;
            string mid = string.Empty;
            try
            {
                idProp = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid);
                pmMeetNow = userProperties.Find(Properties.Resources.identifier_pm_tag);
                if ((pmMeetNow == null) || (idProp == null))
                {
                    _logger.Error("RALSATIX Meeting id not found. Cannot delete scheduled meeting in backend");
                    return;
                }
                bool immediateMeeting = Convert.ToBoolean(pmMeetNow.Value);
                mid = (string)idProp.Value;
                int status = 200;
                if (immediateMeeting == false)
                {
                    status = Globals.MeetingRequestHandler.MeetingDeleteRequest(Int64.Parse(mid));
                }
                if (status == 200)
                {
                    Show(Properties.Resources.notify_mtgcancel, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    apptItem.Companies = "";
                    Microsoft.Office.Interop.Word.Document doc = WordEditorOf(apptItem);
                    if (doc != null)
                    {
                        ClearRALSATIXContent(doc);
                    }
                    else
                    {
                        ClearRALSATIXContentPT(apptItem);
                    }
                    ClearItemSent(apptItem);
                    ClearUserProperties(apptItem);
                }
                else
                {
                    _logger.ErrorFormat("Failed to delete meeting id <{0}>. Error Status: {1}", mid, status);
                }
            }
            catch (Exception ex)
            {
                Show(Properties.Resources.whiledelmtg_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                _logger.ErrorFormat("Failed to delete meeting id <{0}>. Exception : {1}", mid, ex.Message);
            }
            finally
            {
                ComObjects.Release(userProperties);
            }
        }

        /// <summary>
        /// Joins the appointment's meeting as its moderator.
        /// </summary>
        public static void JoinMeeting(Outlook.AppointmentItem apptItem)
        {
            long meetingId;
            string moderatorPasscode, participantPasscode;
            if (GetJoinDetails(apptItem, out meetingId, out moderatorPasscode, out participantPasscode))
            {
                LaunchMeeting(meetingId, moderatorPasscode, participantPasscode);
            }
        }

        /// <summary>
        /// Starts an instant meeting in the user's personal room.
        /// </summary>
        public static void MeetNow()
        {
            JoinMeeting(null);
        }

        /// <summary>
        /// The meeting's numeric id and passcodes: the personal room's for a personal meeting (or no
        /// appointment); for a scheduled meeting the moderator passcode is the one in its moderator
        /// text's join address. A meeting on a mapped delegator's calendar is read through the
        /// delegate path with the delegator's token, its passcodes taken from the texts stored on the
        /// item. False, after telling the user, when the service does not give them.
        /// </summary>
        private static bool GetJoinDetails(Outlook.AppointmentItem apptItem, out long meetingId, out string moderatorPasscode, out string participantPasscode)
        {
            meetingId = 0;
            moderatorPasscode = participantPasscode = null;
            try
            {
                MeetingRequestHandler.MeetingRequestHandler handler = Globals.MeetingRequestHandler;
                ScheduledMeeting meeting = new ScheduledMeeting();
                DelegatedFolder delegated = apptItem == null ? null : Delegation.GetDelegatedFolderInfo(apptItem);
                if (delegated != null && !string.IsNullOrEmpty(delegated.DelegatorID))
                {
                    Globals.currentContextDelegatorId = Convert.ToInt64(delegated.DelegatorID);
                    Globals.restApi.dOAuthToken = delegated.DelegatorToken;
                    Globals.restApi.delegatorTokenCreationTime = delegated.TokenCreationTime;
                    DelegateScheduledMeeting delegateMeeting = Globals.DelegateRequestHandler.delegateScheduler.GetDelegateScheduledMeeting(
                        long.Parse((string)apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value));
                    if (delegateMeeting.StatusCode != 200)
                    {
                        ShowErrorMessage(delegateMeeting.StatusCode);
                        return false;
                    }
                    meetingId = delegateMeeting.MeetingId;
                    moderatorPasscode = PasscodeIn((string)apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_moderator_content).Value, meetingId);
                    participantPasscode = delegateMeeting.AddAttendeePasscode
                        ? PasscodeIn((string)apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_participant_content).Value, meetingId)
                        : null;
                    return true;
                }
                if (apptItem == null || GetApptItemPropertyValue(apptItem, Properties.Resources.identifier_pm_tag))
                {
                    UserRoomSettings room = new UserRoomSettings();
                    if (!handler.FetchUserRoomSettings(ref room) || !handler.FetchPersonalRoomSettings(ref meeting))
                    {
                        return false;
                    }
                    moderatorPasscode = room.ModeratorPasscode;
                }
                else
                {
                    long mid = long.Parse((string)apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value);
                    meeting = Globals.MeetingScheduler.GetScheduledMeeting(mid);
                    string moderatorContent = "moderator";
                    if (meeting.StatusCode != 200)
                    {
                        ShowErrorMessage(meeting.StatusCode);
                        return false;
                    }
                    if (handler.GetMailContent(mid, ref moderatorContent, true) != 200)
                    {
                        return false;
                    }
                    moderatorPasscode = PasscodeIn(moderatorContent, meeting.MeetingId);
                }
                meetingId = meeting.MeetingId;
                participantPasscode = meeting.AttendeePasscode;
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to read the meeting's join details.", ex);
                Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// The passcode in the meeting's join address within the text, or null when it has none.
        /// </summary>
        private static string PasscodeIn(string content, long meetingId)
        {
            string address = JoinAddress(meetingId, null);
            int at = content.IndexOf(address);
            int end = at == -1 ? -1 : content.IndexOf('/', at + address.Length);
            return end == -1 ? null : content.Substring(at + address.Length, end - at - address.Length);
        }

        /// <summary>
        /// Opens the meeting in the desktop app when the user chose it and it is installed, else in
        /// the browser.
        /// </summary>
        private static void LaunchMeeting(long meetingId, string moderatorPasscode, string participantPasscode)
        {
            try
            {
                if (String.Equals(GetFromStorage("DEFAULT_ENDPOINT", false), "SELDANIXAPP", StringComparison.CurrentCultureIgnoreCase)
                    && !string.IsNullOrEmpty(CarmelLauncher.CheckForCarmelInstall()))
                {
                    CarmelLauncher.LaunchMeeting(meetingId.ToString(), moderatorPasscode, participantPasscode);
                }
                else
                {
                    Process.Start(JoinAddress(meetingId, moderatorPasscode))?.Dispose();
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to launch the meeting.", ex);
                Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The meeting's address in the browser, as CarmelLauncher opens it.
        /// </summary>
        private static string JoinAddress(long meetingId, string passcode)
        {
            return Globals.RALSATIXSettings.RALSATIXUrl.Replace("api.", "") + "/" + meetingId + "/" + (string.IsNullOrEmpty(passcode) ? "" : passcode + "/");
        }

        /// <summary>
        /// The time slot selected in the explorer's calendar view; false for any other view or no
        /// selection.
        /// </summary>
        public static bool GetSelectedStartAndEndTimes(Outlook.Explorer exp, out DateTime start, out DateTime end)
        {
            start = end = DateTime.MinValue;
            try
            {
                Outlook.CalendarView view = exp.CurrentView as Outlook.CalendarView;
                if (view != null && view.SelectedStartTime != DateTime.MinValue)
                {
                    start = view.SelectedStartTime;
                    end = view.SelectedEndTime;
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to read the selected time slot.", ex);
            }
            return false;
        }

        /// <summary>
        /// 0: no appointment, or one occurrence of a series; 1: an appointment without a meeting;
        /// 2: an appointment (or series) that carries a meeting.
        /// </summary>
        public static int IsRALSATIXParentAppt(Outlook.AppointmentItem apptItem)
        {
            if (apptItem == null || !AppointmentItemWrapper.IsParentObject(apptItem))
            {
                return 0;
            }
            if (apptItem.Companies == Properties.Resources.identifier_tag && apptItem.MeetingStatus == Outlook.OlMeetingStatus.olMeeting)
            {
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Makes the calendar folder the current one: whether it is another user's (delegated)
        /// calendar and mapped to a delegator, its owner and rights. Other folders only refresh the
        /// delegator count. As InspectorWrapper does when the open item's folder changes.
        /// </summary>
        public static void SetupCurrentCalendarData(Outlook.Folder folder)
        {
            try
            {
                if (folder.DefaultItemType == Outlook.OlItemType.olAppointmentItem)
                {
                    DelegatedFolder delegatedFolderInfo = null;
                    Globals.DelegatedCalendars.TryGetValue(folder.EntryID, out delegatedFolderInfo);
                    if (delegatedFolderInfo == null)
                    {
                        delegatedFolderInfo = Delegation.GetDelegatedFolderInfo(folder);
                        if (delegatedFolderInfo != null)
                        {
                            Delegation.MatchDelegatedFolderDelegator(delegatedFolderInfo, true);
                        }
                    }
                    if (delegatedFolderInfo != null && !String.IsNullOrEmpty(delegatedFolderInfo.PrimarySMTPAddress) && !string.IsNullOrEmpty(delegatedFolderInfo.ProviderInfo.ProviderGuid))
                    {
                        Globals.DelegatedCalendars.Remove(delegatedFolderInfo.FolderID);
                        Globals.DelegatedCalendars.Add(delegatedFolderInfo.FolderID, delegatedFolderInfo);
                        Delegation.StoreDelegatedFolders();
                    }

                    Boolean canCreate = true;
                    Boolean isOwner = true;
                    String ownerName = "";
                    Outlook.AddressEntry ownerAddress = Delegation.GetStoreOwnerAsAddressEntry(folder);
                    if (ownerAddress != null)
                    {
                        isOwner = Delegation.DoesCurrentUserOwnFolder(ownerAddress);
                        canCreate = Delegation.CanCreateItems(folder);
                        ownerName = ownerAddress.Name;
                        ComObjects.Release(ownerAddress);
                    }
                    Globals.currentCalendarFolder.FolderID = folder.EntryID;
                    Globals.currentCalendarFolder.FolderName = folder.Name;
                    Globals.currentCalendarFolder.FolderOwnerName = ownerName;
                    Globals.currentCalendarFolder.Owner = isOwner;
                    Globals.currentCalendarFolder.CanCreate = canCreate;
                    Globals.currentCalendarFolder.DelegatorMapped = delegatedFolderInfo != null && !string.IsNullOrEmpty(delegatedFolderInfo.DelegatorID);
                }
                Globals.ralsatixDelegatorCount = Delegation.GetDelegatorsCount();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to set up the current calendar folder.", ex);
            }
        }

        /// <summary>
        /// An appointment of the user's own calendar that uses the personal meeting may be deleted
        /// without asking the service: the personal room stays, only the invitation text goes.
        /// </summary>
        public static bool AllowedToDeleteWithoutPermissionsCheck(Outlook.AppointmentItem apptItem)
        {
            return !Delegation.IsDelegatedFolder(apptItem);
        }

        public static bool AreLargeMeetingsEnabled(Outlook.AppointmentItem apptItem)
        {
            UserAdvanceMeetingSettings settings = GetAdvancedSettings(apptItem);
            return settings != null && settings.LargeMeetingsEnabled;
        }

        /// <summary>
        /// Turns on the large meeting option (QuietMode) of the appointment's meeting; the update on
        /// send takes it to the service.
        /// </summary>
        public static void UpdateSettingsForLargeMeeting(Outlook.AppointmentItem apptItem)
        {
            UserAdvanceMeetingSettings settings = GetAdvancedSettings(apptItem);
            if (settings != null)
            {
                settings.QuietMode = true;
                UpdateMeetingItemAdvancedSettings(ref apptItem, JsonDataHelper.Serialize<UserAdvanceMeetingSettings>(settings));
            }
        }

        private static UserAdvanceMeetingSettings GetAdvancedSettings(Outlook.AppointmentItem apptItem)
        {
            Outlook.UserProperty options = apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt);
            return options == null ? null : JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>((string)options.Value);
        }

        /// <summary>
        /// True for an appointment written by another version of the add-in (no or another meeting
        /// version stamp) or without its options.
        /// </summary>
        public static bool IsOldUnupdatedItem(string advOptionsContent, ref Outlook.AppointmentItem apptItem)
        {
            Outlook.UserProperty version = apptItem.UserProperties.Find(Properties.Resources.identifier_meeting_version);
            return string.IsNullOrEmpty(advOptionsContent) || version == null || (string)version.Value != Globals.APPOINTMENT_VERSION;
        }

        /// <summary>
        /// Brings an old scheduled-meeting appointment up to date: fetches the participant text,
        /// replaces the old invitation block with the current one and stamps the version. Returns
        /// the status of the fetch.
        /// </summary>
        public static int ProcessOldRALSATIXItem(ref Outlook.AppointmentItem apptItem, MeetingRequestHandler.MeetingRequestHandler request, ref string moderatorContent, ref string participantContent)
        {
            Outlook.UserProperty idProp = apptItem.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid);
            int status = request.GetMailContent(long.Parse((string)idProp.Value), ref participantContent, true);
            if (status == Constants.HTTP_SUCCESS_CODE)
            {
                Microsoft.Office.Interop.Word.Document doc = WordEditorOf(apptItem);
                if (doc != null)
                {
                    SearchReplaceTag(doc);
                    ClearRALSATIXContent(doc);
                }
                else
                {
                    ClearRALSATIXContentPT(apptItem);
                }
                CreateRALSATIXContent(ref apptItem, moderatorContent, participantContent);
                AddUserProperty(ref apptItem, Properties.Resources.identifier_meeting_version, Globals.APPOINTMENT_VERSION);
            }
            return status;
        }

        /// <summary>
        /// Whether the add-in is registered for all users of the machine rather than for this user.
        /// </summary>
        public static bool isPerMachineInstall()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\" + typeof(UIHelper).Assembly.GetName().Name))
                {
                    return key != null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to read the add-in's registration.", ex);
                return false;
            }
        }
    }
}
