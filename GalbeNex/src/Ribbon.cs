/*
 * Supplies Outlook's ribbon through IRibbonExtensibility. GetCustomUI returns a ribbon XML
 * resource chosen by ribbon ID, and the public Ribbon_ methods receive the IRibbonControl that
 * Office passes for each control. They compute its label, image, tip, description, visibility and
 * enabled state, and they act on its clicks. Most of these methods branch first on the type of
 * control.Context (Inspector, Explorer, View or Selection) and then on control.Id. They read
 * shared state from Globals: the current calendar folder, the delegated-calendar map, the request
 * handlers and the event-data dictionary. The 0, 1 or 2 value from UIHelper.IsRALSATIXParentAppt
 * steers the appointment-level controls. A repurposed delete goes through RepurposeWorker, which
 * checks permissions and may remove the meeting first, then reports whether Outlook's own delete
 * should be cancelled.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using log4net;
using GalbeNex.MeetingRequestHandler;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;


namespace GalbeNex
{
    /// <summary>
    /// ComVisible(true) exposes the class to COM, so Office can call GetCustomUI and the public
    /// Ribbon_ callbacks by name. Renaming a callback or changing its parameter list breaks the
    /// match with the ribbon XML that refers to it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Set from Globals.MeetingRequestHandler at the top of RepurposeWorker and
        /// Ribbon_onAction. Ribbon_getVisible reads it without setting it, so it sees whatever
        /// handler the last of those two methods stored.
        /// </summary>
        private MeetingRequestHandler.MeetingRequestHandler _meetingRequestHandler;
        /// <summary>
        /// One static logger, shared by all instances and named after the declaring type found
        /// through reflection, so entries from every callback carry the same logger name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Does no setup of its own. Each callback reads what it needs from Globals when Office
        /// calls it, so building this object does not depend on that shared state being filled in.
        /// </summary>
        public Ribbon()
        {
        }

        #region IRibbonExtensibility Members
        /// <summary>
        /// Office calls this with the ID of the window type it is building a ribbon for and expects
        /// XML back. The XML comes whole from resource strings. An unknown ID, or any exception,
        /// yields an empty string, which gives that window no custom ribbon from this add-in.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            string ribbonUI = "";
            try
            {
                switch (ribbonID)
                {
                    case "Microsoft.Outlook.Appointment":
                        // Outlook versions up to 12 get InspectorRibbon and later ones get
                        // Inspector2010Ribbon. For example, GetOlVersion() returning 12 picks the
                        // first, and 13 or more picks the second. A failure inside GetOlVersion
                        // lands in the catch and returns an empty string.
                        if (Globals.ThisAddIn.GetOlVersion() <= 12)
                        {
                            ribbonUI = GalbeNex.Properties.Resources.InspectorRibbon;
                        }
                        else
                        {
                            ribbonUI = GalbeNex.Properties.Resources.Inspector2010Ribbon;
                        }
                        break;

                    // The explorer ribbon uses one resource for every Outlook version; only the
                    // appointment inspector depends on the version.
                    case "Microsoft.Outlook.Explorer":
                        ribbonUI = GalbeNex.Properties.Resources.ExplorerRibbon;
                        break;

                    // Any other ribbon ID, such as a mail inspector's, returns the empty string
                    // set at the start.
                    default:
                        break;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                // Reset after the failure so Office receives no XML instead of an exception
                // crossing the COM boundary.
                ribbonUI = "";
            }
            return ribbonUI;
        }

        #endregion

        /// <summary>
        /// Office passes the IRibbonUI handle once the ribbon XML is loaded. It is kept in
        /// Globals.ribbon because calling Invalidate or InvalidateControl on that handle makes
        /// Office call the get callbacks below again. Without that call, labels, images and
        /// visibility stay as first computed.
        /// </summary>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            Globals.ribbon = ribbonUI;
            _logger.Info("Ribbon_Load");
        }

        /// <summary>
        /// Runs in place of a built-in Outlook command that the ribbon XML repurposes.
        /// CancelDefault starts false, so Outlook's own command proceeds unless an appointment is
        /// found and RepurposeWorker asks to cancel. A non-appointment item or an empty selection
        /// leaves the built-in behaviour untouched.
        /// </summary>
        public void Ribbon_onRepurposeAction(Office.IRibbonControl control, ref object CancelDefault)
        {
            CancelDefault = false;
            try
            {
                if (control.Context is Outlook.Explorer)
                {
                    Outlook.Explorer explorer = (Outlook.Explorer)control.Context;
                    Outlook.Selection selection = explorer.Selection;

                    // Outlook collections are one-based, so selection[1] is the first selected
                    // item. With several items selected, only the first one decides whether the
                    // built-in command runs for the whole selection. If the first item is not an
                    // appointment, the 'as' cast returns null and the worker is skipped.
                    if (selection.Count > 0)
                    {
                        Outlook.AppointmentItem appointment = selection[1] as Outlook.AppointmentItem;

                        if (appointment != null)
                        {
                            CancelDefault = RepurposeWorker(appointment);
                            appointment = null;
                        }
                    }

                    selection = null;
                    explorer = null;
                }
                else if (control.Context is Outlook.Inspector)
                {
                    // In an open appointment window, the item under edit is inspector.CurrentItem.
                    // A mail or other item there gives null, so CancelDefault stays false.
                    Outlook.Inspector inspector = control.Context as Outlook.Inspector;

                    if (inspector != null)
                    {
                        Outlook.AppointmentItem appointment = inspector.CurrentItem as Outlook.AppointmentItem;

                        if (appointment != null)
                        {
                            CancelDefault = RepurposeWorker(appointment);
                        }

                        inspector = null;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // An exception while reading the context, the selection or the current item shows
                // the delete error and cancels the built-in command. Outlook then does not go on
                // to delete an item whose add-in side was not handled.
                _logger.Error(exception.Message, exception);
                UIHelper.Show(GalbeNex.Properties.Resources.whiledelmtg_error,
                    GalbeNex.Properties.Resources.caption_defaultbjn,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                CancelDefault = true;
            }
        }

        /// <summary>
        /// Decides whether Outlook's built-in delete should be suppressed for one appointment, and
        /// removes the meeting through the add-in first where that applies. It returns true to
        /// cancel the built-in delete. It only steps in when appt.Companies holds exactly
        /// identifier_tag and Delegation.IsDelegatedFolder() is true; otherwise it returns false
        /// and Outlook deletes as usual.
        /// </summary>
        private Boolean RepurposeWorker(Outlook.AppointmentItem appt)
        {
            Boolean cancelDefault = false;
            try
            {
                DelegateRequestHandler delegateRequestHandler = Globals.DelegateRequestHandler;
                // Refreshes the shared field so the fallback permission check below uses the
                // current global handler.
                _meetingRequestHandler = Globals.MeetingRequestHandler;

                // IsNullOrEmpty runs first, so Equals is never called on a null Companies value.
                // Equals here is an ordinal, case-sensitive comparison. A Companies value that
                // differs from the tag only in letter case is treated as untagged and gets the
                // built-in delete.
                if (!String.IsNullOrEmpty(appt.Companies) && appt.Companies.Equals(GalbeNex.Properties.Resources.identifier_tag) && Delegation.IsDelegatedFolder())
                {
                    // Outlook-side permission is checked first. Without it the user sees the error
                    // box and the delete is cancelled before any back-end call is made.
                    if (Delegation.CanDeleteAppointment(appt))
                    {
                        bool invited = false;
                        // Reads a boolean property from the item through its PropertyAccessor into
                        // invited. When invited is true, each removal branch below skips both the
                        // add-in's removal and appt.Delete, and leaves cancelDefault untouched.
                        // Outlook's own delete then handles the item. If the property cannot be
                        // read, the exception is outside the inner try; it reaches the outer
                        // catch, which shows the error box and cancels the delete.
                        PropertyAccessor pa = appt.PropertyAccessor;
                        if (pa != null)
                        {
                            invited = pa.GetProperty("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B");
                            // The accessor is released as soon as its one value is read, and the
                            // local is cleared so no later code can use or release it a second
                            // time.
                            ComObjects.Release(pa);
                            pa = null;
                        }

                        try
                        {
                            // identifier_pm_tag chooses between two routes. When it is true, an
                            // access check must pass before removal. When it is false (the else
                            // below), the meeting is removed as a delegate meeting straight away.
                            if (UIHelper.GetApptItemPropertyValue(appt, GalbeNex.Properties.Resources.identifier_pm_tag) == true)
                            {
                                // When UIHelper allows deletion without a permission check,
                                // nothing in this block runs and cancelDefault stays false.
                                // Outlook then deletes the item itself, with no add-in removal
                                // call.
                                if (!UIHelper.AllowedToDeleteWithoutPermissionsCheck(appt))
                                {
                                    int result = 0;
                                    // Asks with the delegate handler first. The result leads to
                                    // three outcomes: bad request falls back to the user's own
                                    // check, success removes the delegate meeting, and any other
                                    // code cancels the delete. appt is passed by ref, so the call
                                    // may leave appt pointing at a different item wrapper for the
                                    // steps that follow.
                                    result = DelegateMeetingDataComposer.GetAccessPermission(ref appt, delegateRequestHandler);
                                    // A bad request from the delegate check falls back to
                                    // checking the signed-in user's own access to the meeting; if
                                    // that is refused too, the delete is cancelled and the
                                    // appointment is kept.
                                    if (result == Constants.HTTP_BAD_REQUEST_CODE)
                                    {
                                        result = MeetingDataComposer.GetAccessPermission(ref appt, _meetingRequestHandler);
                                        if (result == Constants.HTTP_SUCCESS_CODE)
                                        {
                                            _logger.Info("Deleting meeting scheduled using personal meeting ID.");
                                            // If the appointment is not flagged invited, the
                                            // meeting is removed as the user's own: RemoveMeeting
                                            // is called with true instead of
                                            // RemoveDelegateMeeting, matching the user-level check
                                            // that just passed. The add-in then deletes the item
                                            // itself. An invited item skips both steps, and
                                            // cancelDefault stays false so Outlook deletes it.
                                            if (!invited)
                                            {
                                                UIHelper.RemoveMeeting(appt, true);
                                                // The flag is set before Delete. If Delete throws,
                                                // the inner catch logs it, and the default delete
                                                // stays cancelled rather than running a second
                                                // time.
                                                cancelDefault = true;
                                                appt.Delete();
                                            }
                                            _logger.Info("Meeting removed from back end");
                                        }
                                        else
                                        {
                                            // The user's own check also failed, so the meeting is
                                            // kept in Outlook. The delete is cancelled and no
                                            // message is shown.
                                            cancelDefault = true;
                                        }
                                    }
                                    else if (result == Constants.HTTP_SUCCESS_CODE)
                                    {
                                        // The delegate check passed on the first try, so the
                                        // delegate-side removal runs. cancelDefault is set before
                                        // Delete, as in the fallback branch, and the add-in
                                        // deletes the item instead of Outlook.
                                        _logger.Info("Deleting meeting scheduled using personal meeting ID.");
                                        if (!invited)
                                        {
                                            UIHelper.RemoveDelegateMeeting(appt);
                                            cancelDefault = true;
                                            appt.Delete();
                                        }
                                        _logger.Info("Meeting removed from back end");
                                    }
                                    else
                                    {
                                        // Any result other than success or bad request, such as a
                                        // refusal, cancels the built-in delete without removing
                                        // anything.
                                        cancelDefault = true;
                                    }
                                }
                            }
                            else
                            {
                                // Appointments without identifier_pm_tag skip the permission
                                // check. They are removed as delegate meetings and then deleted by
                                // the add-in. An invited one is again left to Outlook's own
                                // delete.
                                if (!invited)
                                {
                                    UIHelper.RemoveDelegateMeeting(appt);
                                    cancelDefault = true;
                                    appt.Delete();
                                }
                                _logger.Info("Meeting removed from back end");
                            }

                        }
                        catch (System.Exception exception)
                        {
                            // Unlike the outer catch, this one shows no message box; the user only
                            // sees that the item was not deleted.
                            _logger.Error(exception.Message, exception);
                            // The back end may still hold the meeting, so the default delete is
                            // cancelled.
                            cancelDefault = true;
                        }
                    }
                    else
                    {
                        // Uses the same message text as the exception paths, but with an
                        // information icon instead of the error icon.
                        _logger.Error("No Outlook permissions to delete this item");
                        UIHelper.Show(GalbeNex.Properties.Resources.whiledelmtg_error,
                        GalbeNex.Properties.Resources.caption_defaultbjn,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                        cancelDefault = true;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Catches failures before the inner try: reading Companies, the delegation checks,
                // the handler lookups or the property read. It shows the error box and cancels the
                // built-in delete.
                _logger.Error(exception.Message, exception);
                UIHelper.Show(GalbeNex.Properties.Resources.whiledelmtg_error,
                              GalbeNex.Properties.Resources.caption_defaultbjn,
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
                cancelDefault = true;
            }

            // The result is false when the appointment is untagged or not in a delegated folder,
            // when UIHelper waives the permission check, or when invited is true on a path whose
            // check passed or had no check. The result is true in every other case, including
            // those where the add-in has already deleted the item itself.
            return cancelDefault;
        }

        #region code to handle button events
       
        /// <summary>
        /// Single click handler for the add-in's buttons. It branches on the type of
        /// control.Context (Inspector, Explorer, View or Selection) and then on control.Id. Most
        /// cases first write an event name into the shared Globals.eventData dictionary and queue
        /// it with UIHelper.EnqueueEvents. They then open a dialog or create, add, remove or join a
        /// meeting. Exceptions are logged and the user sees nothing.
        /// </summary>
        public void Ribbon_onAction(Office.IRibbonControl control)
        {
            bool isMeetingRALSATIXTagged = false;
            // Refreshed on each click, so cases that pass _meetingRequestHandler and cases that
            // pass Globals.MeetingRequestHandler hand UIHelper the same object.
            _meetingRequestHandler = Globals.MeetingRequestHandler;

            object context = control.Context;
            try
            {
                _logger.InfoFormat("User clicked - {0}", control.Id);

                if (control.Context is Outlook.Inspector)
                {
                    Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                    if (inspector.CurrentItem is Outlook.AppointmentItem)
                    {
                        Outlook.AppointmentItem appt = inspector.CurrentItem as Outlook.AppointmentItem;

                        // The value returned here steers the inspector buttons. Add meeting acts
                        // only on 1, and remove and advanced settings act only on 2. It is
                        // computed once per click, before the switch.
                        int ralsatixParentAppt = UIHelper.IsRALSATIXParentAppt(appt);
                        // A value of 2 marks an appointment that already carries a meeting. It is
                        // passed on to the dialogs as the tagged flag.
                        if (ralsatixParentAppt == 2)
                            isMeetingRALSATIXTagged = true;
                       
                        switch (control.Id)
                        {
                            // Advanced settings opens one of two dialogs, and only when the
                            // appointment is tagged. A calendar where IsDelegatedFolder() is false
                            // gets the regular dialog. So does a delegated folder with no
                            // delegators, a non-empty folder ID and Owner false, and one with
                            // delegators whose folder is not DelegatorMapped. Everything else,
                            // such as a mapped folder with delegators, gets
                            // ShowDelegateAdvancedSettingsDialog.
                            case "ribbonInspSplitBtnDefaultButton": // Advanced Settings- Content button.
                                if (isMeetingRALSATIXTagged)
                                {
                                    Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ADVANCED_OPTIONS_CLICK";
                                    UIHelper.EnqueueEvents(Globals.eventData);
                                    if (!Delegation.IsDelegatedFolder())
                                    {
                                        UIHelper.ShowAdvancedSettingsDialog(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                    }
                                    else if (Delegation.GetDelegatorsCount() <= 0 && !String.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID) && !Globals.currentCalendarFolder.Owner)
                                    {
                                        UIHelper.ShowAdvancedSettingsDialog(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                    }
                                    else if (Delegation.GetDelegatorsCount() > 0 && !Globals.currentCalendarFolder.DelegatorMapped)
                                    {
                                        UIHelper.ShowAdvancedSettingsDialog(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                    }
                                    else
                                    {
                                        UIHelper.ShowDelegateAdvancedSettingsDialog(appt, isMeetingRALSATIXTagged);
                                    }
                                }
                                break;
                            case "buttonInspAddMeeting":
                                // Add meeting acts only when IsRALSATIXParentAppt returned 1. The
                                // event is queued at once, but nothing else happens unless
                                // CanCreate is true for the current calendar folder.
                                if (ralsatixParentAppt == 1)
                                {
                                    Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ADD_MEETING_CLICK";
                                    Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
                                    UIHelper.EnqueueEvents(Globals.eventData);

                                    if (Globals.currentCalendarFolder.CanCreate)
                                    {
                                        Boolean isDelegateMapped = false;
                                        DelegatedFolder delegatedFolder = null;

                                        // For a folder the user does not own, the delegated-folder
                                        // entry is looked up by folder ID. An entry with no
                                        // DelegatorID gets one attempt at
                                        // Delegation.MapFolderDelegator, whose result becomes
                                        // isDelegateMapped. An entry that already has an ID counts
                                        // as mapped. No entry leaves isDelegateMapped false, and
                                        // owned folders skip all of this.
                                        if (!Globals.currentCalendarFolder.Owner)
                                        {
                                            string folderId = Globals.currentCalendarFolder.FolderID;
                                            Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);

                                            if (delegatedFolder != null)
                                            {
                                                _logger.InfoFormat("Delegator ID: {0}", delegatedFolder.DelegatorID);
                                                if (String.IsNullOrEmpty(delegatedFolder.DelegatorID))
                                                {
                                                    isDelegateMapped = Delegation.MapFolderDelegator();
                                                    _logger.InfoFormat("Mapped: {0}", isDelegateMapped);
                                                }
                                                else
                                                {
                                                    isDelegateMapped = true;
                                                }
                                            }
                                        }

                                        if (!Delegation.IsDelegatedFolder())
                                        {
                                            UIHelper.AddMeeting(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                        }
                                        else
                                        {
                                            _logger.Info("Button clicked on Delegated calendar.");
                                            // A mapped delegated folder schedules on the
                                            // delegator's behalf. After the confirmation dialog,
                                            // several values are written to Globals and
                                            // Globals.restApi: the delegator ID as a 64-bit
                                            // integer, a display name built from first name, a
                                            // space and last name ("First" and "Last" give "First
                                            // Last"), and the token with its creation time. Only
                                            // then is AddDelegatorMeeting called with the delegate
                                            // handler. A DelegatorID that is not a number makes
                                            // Convert.ToInt64 throw, and the outer catch only logs
                                            // it.
                                            if (isDelegateMapped)
                                            {
                                                Delegation.DisplayDelegatorConfirmationDialog();
                                                Globals.currentContextDelegatorId = Convert.ToInt64(delegatedFolder.DelegatorID);
                                                Globals.delegatorName = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                                                Globals.restApi.dOAuthToken = delegatedFolder.DelegatorToken;
                                                Globals.restApi.delegatorTokenCreationTime = delegatedFolder.TokenCreationTime;
                                                UIHelper.AddDelegatorMeeting(appt, isMeetingRALSATIXTagged, Globals.DelegateRequestHandler);
                                            }
                                            else
                                            {
                                                // A delegated folder without a mapped delegator
                                                // falls back to an ordinary meeting under the user's
                                                // own account. The NoRALSATIXDelegation dialog is
                                                // shown first unless the folder entry's
                                                // NoRALSATIXDelegationDialogShown flag is already
                                                // set. The dialog is disposed explicitly because a
                                                // form shown with ShowDialog is not disposed when it
                                                // closes. If there is no folder entry, nothing is
                                                // added.
                                                string folderId = Globals.currentCalendarFolder.FolderID;
                                                Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                                if (delegatedFolder != null)
                                                {
                                                    if (!delegatedFolder.NoRALSATIXDelegationDialogShown)
                                                    {
                                                        NoRALSATIXDelegation dialog = new NoRALSATIXDelegation(delegatedFolder);
                                                        dialog.ShowDialog();
                                                        dialog.Dispose();
                                                    }

                                                    UIHelper.AddMeeting(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                                }
                                            }
                                        }

                                    }
                                }
                                break;

                            // Help opens whatever value the appointment has.
                            case "buttonInspHelp":
                                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ABOUT_CLICK";
                                UIHelper.EnqueueEvents(Globals.eventData);
                                UIHelper.ShowHelp();
                                break;

                            case "buttonInspRemoveMeeting":
                                // Remove acts only when the value is 2, which also means
                                // isMeetingRALSATIXTagged is true and is passed as such. The
                                // folder-mapping steps mirror add meeting, so MapFolderDelegator
                                // may still be tried for an unmapped delegated folder before
                                // RemoveMeeting runs.
                                if (ralsatixParentAppt == 2)
                                {
                                    Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_REMOVE_MEETING_CLICK";
                                    UIHelper.EnqueueEvents(Globals.eventData);
                                    Boolean isDelegateMapped = false;
                                    DelegatedFolder delegatedFolder = null;

                                    if(!Globals.currentCalendarFolder.Owner)
                                    {
                                        string folderId = Globals.currentCalendarFolder.FolderID;
                                        _logger.InfoFormat("Folder ID: {0}", folderId);
                                        // A null or empty folder ID skips the lookup and leaves
                                        // isDelegateMapped false.
                                        if (!String.IsNullOrEmpty(folderId))
                                        {
                                            Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                            if (delegatedFolder != null)
                                            {
                                                _logger.InfoFormat("Delegator ID: {0}", delegatedFolder.DelegatorID);
                                                if (String.IsNullOrEmpty(delegatedFolder.DelegatorID))
                                                {
                                                    isDelegateMapped = Delegation.MapFolderDelegator();
                                                }
                                                else
                                                {
                                                    isDelegateMapped = true;
                                                }
                                            }
                                        }
                                    }

                                    if (!(Delegation.IsDelegatedFolder()))
                                    {
                                        UIHelper.RemoveMeeting(appt, isMeetingRALSATIXTagged);
                                    }
                                    else
                                    {
                                        if(isDelegateMapped)
                                        {
                                            UIHelper.RemoveMeeting(appt, isMeetingRALSATIXTagged);
                                        }
                                        else
                                        {
                                            UIHelper.RemoveMeeting(appt, isMeetingRALSATIXTagged);
                                        }
                                    }
                                }
                                break;

                            // The join event is queued before any check, so it is recorded even
                            // when nothing follows. Outside delegated folders, and in delegated
                            // folders whose current calendar is not DelegatorMapped, the UI thread
                            // sleeps one second and then UIHelper.JoinMeeting runs. A delegated,
                            // mapped folder does nothing more. The sleep blocks Outlook's
                            // interface for that second.
                            case "buttonInspJoinMeeting":
                                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_JOIN_MEETING_CLICK";
                                UIHelper.EnqueueEvents(Globals.eventData);
                                if (!(Delegation.IsDelegatedFolder()))
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    UIHelper.JoinMeeting(appt);
                                    break;
                                }
                                else
                                {
                                    if (Delegation.IsDelegatedFolder() && !Globals.currentCalendarFolder.DelegatorMapped)
                                    {
                                        System.Threading.Thread.Sleep(1000);
                                        UIHelper.JoinMeeting(appt);
                                    }
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                else if (control.Context is Outlook.Explorer)
                {
                    // The mail and calendar explorers have separate IDs. Several pairs, such as
                    // help, about and start meeting, do the same work under both.
                    switch (control.Id)
                    {
                        // The mail explorer's schedule button does no folder or delegation
                        // handling. It goes straight to UIHelper.ScheduleMeeting with the global
                        // handler, and writes the useMyMeetingId setting into the event data next
                        // to the event name.
                        case "ribbonMailExplSplitBtnDefaultButton":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_SCHEDULE_MEETING_CLICK";
                            Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ScheduleMeeting(Globals.MeetingRequestHandler);
                            break;
                        case "buttonMailExplSchedulingDefaults":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_DEFAULT_SETTINGS_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowSchedulingDefaultsDialog(_meetingRequestHandler);
                            break;

                        // The mail explorer opens the settings dialog directly; the calendar
                        // version below behaves differently in delegated folders.
                        case "buttonMailExplAccountCredentials":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_EDIT_ACCOUNT_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowSettingsDialog(_meetingRequestHandler);

                            break;

                        case "buttonMailExplHelp":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_HELP_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowHelp();
                            break;

                        case "buttonMailExplAbout":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ABOUT_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowAboutDialog();
                            break;

                        // Calendar schedule button: records the event, then does nothing more
                        // unless CanCreate is true for the current calendar folder. The delegation
                        // lookup and routing follow the inspector's add-meeting pattern, but here
                        // a new meeting item is created from the selected time range.
                        case "ribbonCalExplSplitBtnDefaultButton":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_SCHEDULE_MEETING_CLICK";
                            Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
                            UIHelper.EnqueueEvents(Globals.eventData);

                            if (Globals.currentCalendarFolder.CanCreate)
                            {
                                Boolean isDelegateMapped = false;
                                DelegatedFolder delegatedFolder = null;

                                if (!Globals.currentCalendarFolder.Owner)
                                {
                                    string folderId = Globals.currentCalendarFolder.FolderID;
                                    Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);

                                    if (delegatedFolder != null)
                                    {
                                        _logger.InfoFormat("Delegator ID: {0}", delegatedFolder.DelegatorID);
                                        if (String.IsNullOrEmpty(delegatedFolder.DelegatorID))
                                        {
                                            isDelegateMapped = Delegation.MapFolderDelegator();
                                            _logger.InfoFormat("Mapped: {0}", isDelegateMapped);
                                        }
                                        else
                                        {
                                            isDelegateMapped = true;
                                        }
                                    }
                                    else
                                    {
                                        _logger.Info("Delegated folder is null");
                                    }
                                }

                                // Default slot is one hour from now, lasting 30 minutes: a click
                                // at 09:10 gives 10:10 to 10:40. Inside this Explorer branch exp
                                // is never null, and start and end are out parameters, so both
                                // values are replaced by whatever GetSelectedStartAndEndTimes
                                // writes. When it reports failure the times go unused, because
                                // ScheduleMeeting and the parameterless delegate call take none.
                                DateTime start = System.DateTime.Now.AddHours(1);
                                DateTime end = start.AddMinutes(30);
                                Boolean success = true;
                                Outlook.Explorer exp = control.Context as Outlook.Explorer;
                                if(exp != null)
                                {
                                    success = UIHelper.GetSelectedStartAndEndTimes(exp, out start, out end);
                                    exp = null;
                                }

                                // Non-delegated calendars create the meeting under the user's own
                                // handler; delegated ones follow the mapping result computed
                                // above.
                                if (!Delegation.IsDelegatedFolder())
                                {
                                    if (success)
                                        UIHelper.CreateNewMeetingItem(Globals.MeetingRequestHandler, start, end);
                                    else
                                        UIHelper.ScheduleMeeting(Globals.MeetingRequestHandler);
                                }
                                else
                                {
                                    _logger.Info("Button clicked on Delegated calendar.");
                                    // Sets up the same delegator context as the inspector's add
                                    // meeting before CreateNewDelegateMeetingItem runs. That call
                                    // receives start and end only when the selection was read.
                                    if (isDelegateMapped)
                                    {
                                        Delegation.DisplayDelegatorConfirmationDialog();
                                        Globals.currentContextDelegatorId = Convert.ToInt64(delegatedFolder.DelegatorID);
                                        Globals.delegatorName = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                                        Globals.restApi.dOAuthToken = delegatedFolder.DelegatorToken;
                                        Globals.restApi.delegatorTokenCreationTime = delegatedFolder.TokenCreationTime;
                                        if (success)
                                            UIHelper.CreateNewDelegateMeetingItem(Globals.DelegateRequestHandler, start, end);
                                        else
                                            UIHelper.CreateNewDelegateMeetingItem(Globals.DelegateRequestHandler);
                                    }
                                    else
                                    {
                                        string folderId = Globals.currentCalendarFolder.FolderID;
                                        Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                        // With no delegated-folder entry, break leaves the switch
                                        // case, so no dialog or meeting appears.
                                        if (delegatedFolder == null)
                                            break;
                                        if (!delegatedFolder.NoRALSATIXDelegationDialogShown)
                                        {
                                            NoRALSATIXDelegation dialog = new NoRALSATIXDelegation(delegatedFolder);
                                            dialog.ShowDialog();
                                            dialog.Dispose();
                                        }

                                        if (success)
                                            UIHelper.CreateNewMeetingItem(Globals.MeetingRequestHandler, start, end);
                                        else
                                            UIHelper.ScheduleMeeting(Globals.MeetingRequestHandler);
                                    }
                                }
                            }
                            else
                            {
                                // When CanCreate is false, only log entries are written, with the
                                // tracked folder name and the active explorer's caption; the user
                                // gets no message.
                                _logger.Info("Can Create == false. Current folder = " + Globals.currentCalendarFolder.FolderName);
                                Outlook.Explorer exp = Globals.ThisAddIn._outlook.ActiveExplorer();
                                _logger.Info("Current folder == " + exp.Caption);
                            }
                            break;
                        case "buttonCalExplSchedulingDefaults":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_DEFAULT_SETTINGS_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowSchedulingDefaultsDialog(_meetingRequestHandler);
                            break;

                        // Outside delegated folders this opens the settings dialog. In a delegated
                        // folder it does nothing unless CanCreate is true and the folder has an
                        // entry that Delegation.MatchDelegatedFolderDelegator accepts; then the
                        // delegator confirmation dialog is shown.
                        case "buttonCalExplAccountCredentials":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_EDIT_ACCOUNT_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);

                            if (Delegation.IsDelegatedFolder() == false)
                            {
                                UIHelper.ShowSettingsDialog(_meetingRequestHandler);
                            }
                            else
                            {
                                if (!Globals.currentCalendarFolder.CanCreate)
                                    break;

                                DelegatedFolder delegatedFolder = null;
                                string folderId = Globals.currentCalendarFolder.FolderID;
                                Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);

                                if (delegatedFolder != null && Delegation.MatchDelegatedFolderDelegator(delegatedFolder))
                                {
                                    Delegation.DisplayDelegatorConfirmationDialog();
                                }
                            }
                            break;

                        case "buttonCalExplHelp":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_HELP_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowHelp();
                            break;

                        case "buttonCalExplAbout":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ABOUT_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            UIHelper.ShowAboutDialog();
                            break;

                        // Both start-meeting buttons behave alike: they queue the event, block the
                        // UI thread for one second, then call UIHelper.MeetNow.
                        case "buttonMailExplStartMeeting":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_START_INSTANT_MEETING_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            System.Threading.Thread.Sleep(1000);
                            UIHelper.MeetNow();
                            break;

                        case "buttonCalExplStartMeeting":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_START_INSTANT_MEETING_CLICK";
                            UIHelper.EnqueueEvents(Globals.eventData);
                            System.Threading.Thread.Sleep(1000);
                            UIHelper.MeetNow();
                            break;

                        default:
                            break;
                    }
                }
                else if (control.Context is Outlook.View)
                {
                    // Only buttonCalContextNewRALSATIXMeeting is handled for a View context; other
                    // IDs fall out of the switch and do nothing.
                    switch (control.Id)
                    {
                        case "buttonCalContextNewRALSATIXMeeting":
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_CONTEXT_MENU_SCHEDULE_MEETING_CLICK";
                            Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
                            UIHelper.EnqueueEvents(Globals.eventData);
                            // The event is queued before the CanCreate check, so it is recorded
                            // even when no meeting can be made in the current folder.
                            if (Globals.currentCalendarFolder.CanCreate)
                            {
                                // The times come from the active explorer's selection, not from
                                // control.Context. If GetSelectedStartAndEndTimes reports failure,
                                // there is no else branch, so nothing is created and no message is
                                // shown.
                                Outlook.Explorer exp = Globals.ThisAddIn._outlook.ActiveExplorer();
                                DateTime start = System.DateTime.Now.AddHours(1);
                                DateTime end = start.AddMinutes(30);
                                if (UIHelper.GetSelectedStartAndEndTimes(exp, out start, out end))
                                {
                                    string folderId = Globals.currentCalendarFolder.FolderID;
                                    // Resolves the current calendar folder by its ID through the
                                    // namespace and adds a new item to it. Each step that returns
                                    // null (folder, items, new appointment) is logged with its own
                                    // status text and shows the same launch error box.
                                    Outlook.Folder folder = Globals.ThisAddIn._ns.GetFolderFromID(folderId) as Outlook.Folder;
                                    if (folder != null)
                                    {
                                        Outlook.Items items = folder.Items;
                                        if (items != null)
                                        {
                                            // Items.Add with Type.Missing creates the folder's
                                            // default item type. The 'as' cast gives null when
                                            // that is not an appointment, and the else below
                                            // handles it.
                                            Outlook.AppointmentItem appt = items.Add(Type.Missing) as Outlook.AppointmentItem;
                                            if (appt != null)
                                            {
                                                // Without the settings temp file the user is warned
                                                // and shown the login form. The flow continues once
                                                // the form closes, whatever happened in it.
                                                if (!Globals.RALSATIXSettings.DoesTempFileExist())
                                                {
                                                    _logger.ErrorFormat("Temp file doesn't exist yet. Credentials need to be entered\n");
                                                    UIHelper.Show(GalbeNex.Properties.Resources.notify_operation_firstTime,
                                                        GalbeNex.Properties.Resources.caption_defaultbjn,
                                                        MessageBoxButtons.OK,
                                                        MessageBoxIcon.Warning);
                                                    UserLoginForm userLoginForm = new UserLoginForm();
                                                    userLoginForm.ShowDialog();
                                                    userLoginForm.Dispose();
                                                }
                                                appt.Start = start;
                                                // The selected end is applied only when it is
                                                // neither equal to start nor exactly 24 hours after
                                                // it. For example, start 14:00 and end 14:30 sets
                                                // End to 14:30. Start 00:00 and end 00:00 the next
                                                // day leaves End as Outlook set it after Start was
                                                // assigned.
                                                if (end != start.AddHours(24) && end != start)
                                                {
                                                    appt.End = end;
                                                }

                                                Boolean isDelegateMapped = false;
                                                DelegatedFolder delegatedFolder = null;
                                                // Here an empty DelegatorID leads to
                                                // MapFolderDelegator only in a delegated folder;
                                                // otherwise isDelegateMapped becomes true. The value
                                                // is read only inside the IsDelegatedFolder() branch
                                                // below, so outside delegated folders it has no
                                                // effect.
                                                if(!Globals.currentCalendarFolder.Owner)
                                                {
                                                    Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                                    if (delegatedFolder != null)
                                                    {
                                                        _logger.InfoFormat("Delegator ID: {0}", delegatedFolder.DelegatorID);
                                                        if (String.IsNullOrEmpty(delegatedFolder.DelegatorID) && Delegation.IsDelegatedFolder())
                                                        {
                                                            isDelegateMapped = Delegation.MapFolderDelegator();
                                                        }
                                                        else
                                                        {
                                                            isDelegateMapped = true;
                                                        }
                                                    }
                                                }
                                                if (!Delegation.IsDelegatedFolder())
                                                {
                                                    // A newly added item has no meeting yet, so false is
                                                    // passed as the tagged flag.
                                                    UIHelper.AddMeeting(appt, false, Globals.MeetingRequestHandler);
                                                }
                                                else
                                                {
                                                    if (isDelegateMapped)
                                                    {
                                                        Delegation.DisplayDelegatorConfirmationDialog();
                                                        _logger.Info("Context Menu scheduling for delegator.");
                                                        Globals.currentContextDelegatorId = Convert.ToInt64(delegatedFolder.DelegatorID);
                                                        Globals.delegatorName = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                                                        Globals.restApi.dOAuthToken = delegatedFolder.DelegatorToken;
                                                        Globals.restApi.delegatorTokenCreationTime = delegatedFolder.TokenCreationTime;

                                                        // isMeetingRALSATIXTagged is set only in the
                                                        // Inspector branch, so it is still false here and
                                                        // the new item goes to the delegator untagged.
                                                        UIHelper.AddDelegatorMeeting(appt, isMeetingRALSATIXTagged, Globals.DelegateRequestHandler);
                                                    }
                                                    else
                                                    {
                                                        string folderId_loc = Globals.currentCalendarFolder.FolderID;
                                                        Globals.DelegatedCalendars.TryGetValue(folderId_loc, out delegatedFolder);
                                                        if (delegatedFolder != null)
                                                        {
                                                            if (!delegatedFolder.NoRALSATIXDelegationDialogShown)
                                                            {
                                                                NoRALSATIXDelegation dialog = new NoRALSATIXDelegation(delegatedFolder);
                                                                dialog.ShowDialog();
                                                                dialog.Dispose();
                                                            }
                                                            UIHelper.AddMeeting(appt, false, Globals.MeetingRequestHandler);
                                                        }
                                                        else
                                                        {
                                                            // With no delegated-folder entry, only log lines are
                                                            // written; nothing is added to the new appointment
                                                            // and nothing is shown.
                                                            _logger.Info("delegatedFolder == null, Folder == " + Globals.currentCalendarFolder.FolderName);
                                                            Outlook.Explorer exp_loc = Globals.ThisAddIn._outlook.ActiveExplorer();
                                                            _logger.Info("Current folder == " + exp_loc.Caption);
                                                            exp_loc = null; 
                                                        }
                                                    }
                                                }
                                                appt = null;
                                            }
                                            else
                                            {
                                                _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", "Appointment item is null");
                                                UIHelper.Show(GalbeNex.Properties.Resources.launch_error,
                                                    GalbeNex.Properties.Resources.caption_defaultbjn,
                                                    MessageBoxButtons.OK,
                                                    MessageBoxIcon.Error);
                                            }
                                        }
                                        else
                                        {
                                            _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", "Items collection is null");
                                            UIHelper.Show(GalbeNex.Properties.Resources.launch_error,
                                                GalbeNex.Properties.Resources.caption_defaultbjn,
                                                MessageBoxButtons.OK,
                                                MessageBoxIcon.Error);
                                        }

                                    }
                                    else
                                    {
                                        _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", "Folder is null");
                                        UIHelper.Show(GalbeNex.Properties.Resources.launch_error,
                                            GalbeNex.Properties.Resources.caption_defaultbjn,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                    }
                                }
                            } // Can Create == true
                            else
                            {
                                _logger.Info("Can Create == false, Folder == " + Globals.currentCalendarFolder.FolderName);
                                Outlook.Explorer exp = Globals.ThisAddIn._outlook.ActiveExplorer();
                                _logger.Info("Current folder == " + exp.Caption);
                            }
                            break;
                    }
                }
                else if (control.Context is Outlook.Selection)
                {
                    // For a Selection context, the click is handled as the add-meeting menu item
                    // whatever control.Id is. The event is queued before the CanCreate check. Only
                    // the first selected item is considered, and it is acted on only when
                    // IsRALSATIXParentAppt returns 1.
                    Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_CONTEXT_MENU_SCHEDULE_MEETING_CLICK";
                    Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
                    UIHelper.EnqueueEvents(Globals.eventData);
                    if (Globals.currentCalendarFolder.CanCreate)
                    {
                        Outlook.Selection selection = control.Context as Outlook.Selection;
                        Outlook.AppointmentItem appt = selection[1] as Outlook.AppointmentItem;
                        if (UIHelper.IsRALSATIXParentAppt(appt) == 1)
                        {
                            Boolean isDelegateMapped = false;
                            DelegatedFolder delegatedFolder = null;
                            if (!Globals.currentCalendarFolder.Owner)
                            {
                                string folderId = Globals.currentCalendarFolder.FolderID;
                                Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                if (delegatedFolder != null)
                                {
                                    _logger.InfoFormat("Delegator ID: {0}", delegatedFolder.DelegatorID);
                                    if (String.IsNullOrEmpty(delegatedFolder.DelegatorID) && Delegation.IsDelegatedFolder())
                                    {
                                        isDelegateMapped = Delegation.MapFolderDelegator();
                                    }
                                    else
                                    {
                                        isDelegateMapped = true;
                                    }
                                }
                            }
                            // A context-menu add is only offered for an untagged appointment.
                            isMeetingRALSATIXTagged = false;
                            if (!Delegation.IsDelegatedFolder())
                            {
                                UIHelper.AddMeeting(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                            }
                            else
                            {
                                if (isDelegateMapped)
                                {
                                    Delegation.DisplayDelegatorConfirmationDialog();
                                    _logger.Info("Context Menu scheduling for delegator.");
                                    Globals.currentContextDelegatorId = Convert.ToInt64(delegatedFolder.DelegatorID);
                                    Globals.delegatorName = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                                    Globals.restApi.dOAuthToken = delegatedFolder.DelegatorToken;
                                    Globals.restApi.delegatorTokenCreationTime = delegatedFolder.TokenCreationTime;
                                    UIHelper.AddDelegatorMeeting(appt, isMeetingRALSATIXTagged, Globals.DelegateRequestHandler);
                                }
                                else
                                {
                                    string folderId = Globals.currentCalendarFolder.FolderID;
                                    Globals.DelegatedCalendars.TryGetValue(folderId, out delegatedFolder);
                                    if (delegatedFolder != null)
                                    {
                                        if (!delegatedFolder.NoRALSATIXDelegationDialogShown)
                                        {
                                            NoRALSATIXDelegation dialog = new NoRALSATIXDelegation(delegatedFolder);
                                            dialog.ShowDialog();
                                            dialog.Dispose();
                                        }
                                        UIHelper.AddMeeting(appt, isMeetingRALSATIXTagged, Globals.MeetingRequestHandler);
                                    }
                                }
                            }
                        }
                        appt = null;
                        selection = null;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // A failed click is logged and swallowed; unlike the repurposed delete, no message
                // box is shown.
                _logger.Error(exception.Message, exception);
            }
        }

        #endregion

        #region code to dynamically change the button label

        /// <summary>
        /// Office asks this for each control's enabled state. The result starts false and becomes
        /// true only through a branch below. Any exception also returns false, so a failing control
        /// stays greyed out.
        /// </summary>
        public bool Ribbon_getEnabled(Office.IRibbonControl control)
        {
            Boolean enabled = false;
            
            try
            {
                if (control.Context is Outlook.Inspector)
                {
                    Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                    if (inspector != null)
                    {
                        if (inspector.CurrentItem is Outlook.AppointmentItem)
                        {
                            // In the inspector, add meeting is enabled for any value but 0, join
                            // only for values other than 0 and 1, and every other control always.
                            // A current item that is not an appointment leaves enabled false.
                            int ralsatixParentAppt = UIHelper.IsRALSATIXParentAppt(inspector.CurrentItem as Outlook.AppointmentItem);
                            switch (control.Id)
                            {
                                case "buttonInspAddMeeting":
                                    if (ralsatixParentAppt == 0)
                                    {
                                        enabled = false;
                                        break;
                                    }
                                    else
                                    {
                                        enabled = true;
                                    }
                                    break;

                                case "buttonInspJoinMeeting":
                                    if (ralsatixParentAppt == 0 || ralsatixParentAppt == 1)
                                    {
                                        enabled = false;
                                        break;
                                    }
                                    enabled = true;
                                    break;
                                default:
                                    enabled = true;
                                    break;

                            }
                        }
                        inspector = null;
                    }
                }
                else if (control.Context is Outlook.Explorer)
                {
                    switch (control.Id)
                    {
                        case "buttonCalExplAccountCredentials":
                            // The calendar account button is disabled only when four things all
                            // hold. The tracked folder has an ID, the user is not its owner,
                            // CanCreate is true, and Globals.ralsatixDelegatorCount is zero or
                            // less. For example, a shared calendar the user can write to with a
                            // count of 0 is disabled; the same folder with a count of 2 stays
                            // enabled.
                            if (!String.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID) && !Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate && Globals.ralsatixDelegatorCount <= 0)
                            {
                                _logger.Info("No RALSATIX delegators exist. Disabling the Edit SeldaNix delegator button.");
                                enabled = false;
                            }
                            else
                            {
                                enabled = true;
                            }
                            break;

                        default:
                            enabled = true;
                            break;
                    }
                }
                else if (control.Context is Outlook.Selection)
                {
                    // A Selection context enables the control only when the first selected item
                    // returns 1 from IsRALSATIXParentAppt.
                    Outlook.Selection selection = control.Context as Outlook.Selection;
                    Outlook.AppointmentItem appt = selection[1] as Outlook.AppointmentItem;
                    if (UIHelper.IsRALSATIXParentAppt(appt) == 1)
                        enabled = true;
                    else
                        enabled = false;
                    appt = null;
                    selection = null;
                }
                else
                {
                    // Any other context, such as a View, enables the control.
                    enabled = true;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                enabled = false;
            }

            return enabled;
        }

        /// <summary>
        /// Maps each control ID to an image resource and converts it to the IPictureDisp that
        /// Office expects. A null result means the control shows no image, which happens for
        /// unknown IDs and for failures inside the try. The conversion runs after the catch, so an
        /// exception there is not caught here.
        /// </summary>
        public stdole.IPictureDisp Ribbon_getImage(Office.IRibbonControl control)
        {
            stdole.IPictureDisp disp = null;
            System.Drawing.Image image = null;
            try
            {
                switch (control.Id)
                {
                    case "ribbonMailExplRALSATIXGroup":
                    case "ribbonCalExplRALSATIXCalendarGroup":
                    case "ribbonInspRALSATIXAppointmentGroup":
                        image = GalbeNex.Properties.Resources.ribbonAddMeetingImage;
                        break;

                    // The split button's image follows the open appointment's value: 2 gives the
                    // edit image, 1 the scheduling image and 0 none. If the context is not an
                    // Inspector or the item is not an appointment, image stays null.
                    case "ribbonInspSplitBtnDefaultButton":
                        if (control.Context is Outlook.Inspector)
                        {
                            Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                            if (inspector.CurrentItem is Outlook.AppointmentItem)
                            {
                                int ralsatixParentAppt = UIHelper.IsRALSATIXParentAppt(inspector.CurrentItem as Outlook.AppointmentItem);
                                if (ralsatixParentAppt == 2)
                                {
                                    image = GalbeNex.Properties.Resources.ribbonEditImage;
                                }
                                else
                                if (ralsatixParentAppt == 1)
                                {
                                    image = GalbeNex.Properties.Resources.ribbonSchedulingImage;
                                }
                                else
                                    image = null;
                            }
                            inspector = null;
                        }

                        break;

                    case "buttonInspJoinMeeting":
                        image = GalbeNex.Properties.Resources.ribbonAddMeetingImage;
                        break;

                    case "buttonInspRemoveMeeting":
                        image = GalbeNex.Properties.Resources.ribbonButtonRemoveMeetingImage;
                        break;

                    case "buttonInspAddMeeting":
                        image = GalbeNex.Properties.Resources.ribbonAddMeetingImage;
                        break;

                    case "ribbonMailExplSplitBtnDefaultButton":
                        image = GalbeNex.Properties.Resources.ribbonSchedulingImage;
                        break;

                    case "ribbonCalExplSplitBtnDefaultButton":
                        image = GalbeNex.Properties.Resources.ribbonSchedulingImage;
                        break;

                    case "buttonMailExplStartMeeting":
                        image = GalbeNex.Properties.Resources.ribbonAddMeetingImage;
                        break;
                    case "buttonCalExplStartMeeting":
                        image = GalbeNex.Properties.Resources.ribbonAddMeetingImage;
                        break;

                    case "buttonCalContextNewRALSATIXMeeting":
                        image = GalbeNex.Properties.Resources.contextMenuImage;
                        break;

                    case "buttonCalContextAddRALSATIXMeeting":
                        image = GalbeNex.Properties.Resources.contextMenuImage;
                        break;
                    default:
                        break;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                image = null;
            }
            if(image != null)
                disp = CustomRibbonCreator.GetCustomImage(image);
            return disp;
        }

        /// <summary>
        /// Returns the text Office shows for each control. Several labels get a trailing space
        /// after the resource text. Unknown IDs and any exception give an empty string.
        /// </summary>
        public string Ribbon_getLabel(Office.IRibbonControl control)
        {
            string label = "";
            try
            {
                switch(control.Id)
                {
                    case "ribbonInspRALSATIXAppointmentGroup":
                        label = GalbeNex.Properties.Resources.ribbon_group_appt_label + " ";
                        break;
                    case "ribbonInspSplitBtnDefaultButton":
                        if (control.Context is Outlook.Inspector)
                        {
                            Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                            if (inspector.CurrentItem is Outlook.AppointmentItem)
                            {
                                // For value 2, the edit_meeting resource is split on spaces and
                                // its first two words are joined by a line break, so "Edit
                                // Meeting" becomes "Edit", newline, "Meeting". Words after the
                                // second are dropped. A resource with no space makes strlist[1]
                                // throw, and the catch turns that into an empty label. Other
                                // values give an empty label.
                                if (UIHelper.IsRALSATIXParentAppt(inspector.CurrentItem as Outlook.AppointmentItem) == 2)
                                {
                                    label = GalbeNex.Properties.Resources.edit_meeting;
                                    String[] separator = { " " };
                                    String[] strlist = label.Split(separator, System.StringSplitOptions.None);
                                    label = strlist[0] +"\n"+ strlist[1];
                                }
                                else
                                    label = "";
                            }
                            inspector = null;
                        }
                        break;
                    case "buttonInspAddMeeting":
                        label = GalbeNex.Properties.Resources.add_meeting + " ";
                        break;

                    case "buttonInspRemoveMeeting":
                        label = GalbeNex.Properties.Resources.ribbon_btn_remove_ralsatix_meeting;
                        break;

                    case "buttonInspHelp":
                        label = GalbeNex.Properties.Resources.ribbon_btn_appt_help_label;
                        break;

                    case "buttonInspJoinMeeting":
                        label = GalbeNex.Properties.Resources.ribbon_btn_appt_join_mtng_label;
                        break;

                    case "ribbonMailExplRALSATIXGroup":
                        label = GalbeNex.Properties.Resources.ribbon_group_mail_label + " ";
                        break;

                    case "ribbonMailExplSplitBtnDefaultButton":
                        label = GalbeNex.Properties.Resources.ribbon_split_btn_mail_schedule_meeting_label + " ";
                        break;

                    case "buttonMailExplSchedulingDefaults":
                        label = GalbeNex.Properties.Resources.ribbon_btn_mail_scheduling_defaults_label;
                        break;

                    case "buttonMailExplAccountCredentials":
                        // The account button reads as settings when UIHelper.IsLoggedIn() is true
                        // and as sign-in otherwise. Office shows a change only after the control
                        // is invalidated.
                        if (UIHelper.IsLoggedIn() == true)
                            label = GalbeNex.Properties.Resources.ribbon_btn_mail_settings_label;
                        else
                            label = GalbeNex.Properties.Resources.ribbon_btn_mail_sign_in_label;
                        break;

                    case "buttonMailExplHelp":
                        label = GalbeNex.Properties.Resources.ribbon_btn_mail_help_label;
                        break;

                    case "buttonMailExplAbout":
                        label = GalbeNex.Properties.Resources.ribbon_btn_mail_about_label;
                        break;

                    case "buttonMailExplStartMeeting":
                        label = GalbeNex.Properties.Resources.ribbon_button_mail_meet_now_label;
                        break;

                    case "ribbonCalExplRALSATIXCalendarGroup":
                        label = GalbeNex.Properties.Resources.ribbon_group_cal_label + " ";
                        break;

                    case "ribbonCalExplSplitBtnDefaultButton":
                        // The on-behalf label needs a non-empty folder ID, a folder the user does
                        // not own, and CanCreate. Every other combination, including an empty
                        // folder ID, gets the normal schedule label.
                        if (!String.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID))
                        {
                            if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate)
                            {
                                label = GalbeNex.Properties.Resources.schedule_on_behalf_ribbon_label;
                            }
                            else
                            {
                                label = GalbeNex.Properties.Resources.ribbon_split_btn_cal_schedule_meeting_label;
                            }
                        }
                        else
                        {
                            label = GalbeNex.Properties.Resources.ribbon_split_btn_cal_schedule_meeting_label;
                        }
                        break;

                    case "buttonCalExplSchedulingDefaults":
                        label = GalbeNex.Properties.Resources.ribbon_btn_cal_scheduling_defaults_label;
                        break;

                    case "buttonCalExplAccountCredentials":
                        // The same three conditions select the edit-delegate label; otherwise the
                        // label follows the login state, like the mail version.
                        if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate && !String.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID))
                        {
                            label = GalbeNex.Properties.Resources.edit_ralsatix_delegate_ribbon_label;
                        }
                        else
                        {
                            if (UIHelper.IsLoggedIn() == true)
                                label = GalbeNex.Properties.Resources.ribbon_btn_cal_settings_label;
                            else
                                label = GalbeNex.Properties.Resources.ribbon_btn_cal_sign_in_label;
                        }
                        break;

                    case "buttonCalExplHelp":
                        label = GalbeNex.Properties.Resources.ribbon_btn_cal_help_label;
                        break;

                    case "buttonCalExplAbout":
                        label = GalbeNex.Properties.Resources.ribbon_btn_cal_about_label;
                        break;

                    case "buttonCalExplStartMeeting":
                        label = GalbeNex.Properties.Resources.ribbon_button_cal_meet_now_label;
                        break;

                    case "buttonMailAccountHolderName":
                        // Shows the stored LOGIN_NAME, falling back to the decrypted email from
                        // the settings when the stored value is null or empty.
                        label = UIHelper.GetFromStorage("LOGIN_NAME", true);
                        if (String.IsNullOrEmpty(label))
                        {
                            label = Globals.RALSATIXSettings.DecryptedEmail;
                        }
                        break;

                    case "buttonCalAccountHolderName":
                        // In a folder the user does not own but can create in, the label is the
                        // on-behalf resource with the folder owner's name put in at its format
                        // placeholder. Otherwise it is the account name, with the same fallback as
                        // the mail button.
                        if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate)
                        {
                            label = String.Format(GalbeNex.Properties.Resources.scheduling_on_behalf_of_ribbon_label, Globals.currentCalendarFolder.FolderOwnerName);
                        }
                        else
                        {
                            label = UIHelper.GetFromStorage("LOGIN_NAME", true);
                            if (String.IsNullOrEmpty(label))
                            {
                                label = Globals.RALSATIXSettings.DecryptedEmail;
                            }
                        }
                        break;

                    case "buttonCalContextNewRALSATIXMeeting":
                        label = GalbeNex.Properties.Resources.context_menu_new_ralsatix_meeting;
                        break;

                    case "buttonCalContextAddRALSATIXMeeting":
                        // The add item gets text only for a Selection whose first item returns 1;
                        // any other context leaves the label empty.
                        if (control.Context is Outlook.Selection)
                        {
                            Outlook.Selection selection = control.Context as Outlook.Selection;
                            Outlook.AppointmentItem appt = selection[1] as Outlook.AppointmentItem;
                            if (UIHelper.IsRALSATIXParentAppt(appt) == 1)
                            {
                                label = GalbeNex.Properties.Resources.context_menu_add_ralsatix_meeting;
                            }
                            else
                            {
                                label = "";
                            }
                            appt = null;
                            selection = null;
                        }
                        break;

                    default:
                        label = "";
                        break;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                label = "";
            }
            return label;
        }

        /// <summary>
        /// Screen tips are chosen by context first and then by ID, so an ID gets a tip only in the
        /// context where it is listed. A View context matches no branch and gets an empty tip.
        /// </summary>
        public string Ribbon_getScreenTip(Office.IRibbonControl control)
        {
            string tip = "";
            try
            {
                if (control.Context is Outlook.Inspector)
                {
                    switch (control.Id)
                    {
                        case "ribbonInspRALSATIXAppointmentGroup":
                            tip = GalbeNex.Properties.Resources.ribbon_split_btn_cal_schedule_meeting_tip;
                            break;
                        case "ribbonInspSplitBtnDefaultButton":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_advanced_settings_tip;
                            break;

                        case "buttonInspAddMeeting":
                            Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                            if (inspector.CurrentItem is Outlook.AppointmentItem)
                            {
                                if (UIHelper.IsRALSATIXParentAppt(inspector.CurrentItem as Outlook.AppointmentItem) == 1)
                                {
                                    tip = GalbeNex.Properties.Resources.ribbon_btn_appt_add_mtng_tip;
                                }
                                else
                                {
                                    tip = "";
                                }
                            }
                            inspector = null;
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_add_mtng_tip;
                            break;

                        case "buttonInspRemoveMeeting":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_remove_mtng_tip;
                            break;

                        case "buttonInspHelp":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_help_tip;
                            break;

                        case "buttonInspJoinMeeting":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_join_mtng_tip;
                            break;

                        default:
                            tip = "";
                            break;
                    }
                }
                else if (control.Context is Outlook.Explorer)
                {
                    switch (control.Id)
                    {
                        case "ribbonMailExplRALSATIXGroup":
                            tip = GalbeNex.Properties.Resources.ribbon_split_btn_cal_schedule_meeting_tip;
                            break;

                        case "ribbonCalExplRALSATIXCalendarGroup":
                            tip = GalbeNex.Properties.Resources.ribbon_split_btn_cal_schedule_meeting_tip;
                            break;

                        case "ribbonMailExplSplitBtnDefaultButton":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_cal_schedule_mtng_tip;
                            break;

                        // The calendar split button, account name and account credentials switch
                        // to their delegate tips when the user does not own the folder and
                        // CanCreate is true.
                        case "ribbonCalExplSplitBtnDefaultButton":
                            if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate)
                            {
                                tip = GalbeNex.Properties.Resources.schedule_on_behalf_ribbon_tip;
                            }
                            else
                            {
                                tip = GalbeNex.Properties.Resources.ribbon_btn_cal_schedule_mtng_tip;
                            }
                            break;

                        case "buttonMailAccountHolderName":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_mail_cal_acc_holder_name_tip;
                            break;

                        case "buttonCalAccountHolderName":
                            if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate)
                            {
                                tip = GalbeNex.Properties.Resources.folder_delegator_name_tip;
                            }
                            else
                            {
                                tip = GalbeNex.Properties.Resources.ribbon_btn_mail_cal_acc_holder_name_tip;
                            }
                            break;

                        case "buttonMailExplSchedulingDefaults":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_cal_scheduling_defaults_tip;
                            break;

                        case "buttonCalExplSchedulingDefaults":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_cal_scheduling_defaults_tip;
                            break;

                        case "buttonMailExplAccountCredentials":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_mail_settings_tip;
                            break;

                        case "buttonCalExplAccountCredentials":
                            if (!Globals.currentCalendarFolder.Owner && Globals.currentCalendarFolder.CanCreate)
                            {
                                tip = GalbeNex.Properties.Resources.select_folder_delegator_tip;
                            }
                            else
                            {
                                tip = GalbeNex.Properties.Resources.ribbon_btn_cal_settings_tip;
                            }
                            break;

                        case "buttonMailExplHelp":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_help_tip;
                            break;

                        case "buttonCalExplHelp":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_help_tip;
                            break;

                        case "buttonMailExplAbout":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_about_tip;
                            break;

                        case "buttonCalExplAbout":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_appt_about_tip;
                            break;

                         case "buttonMailExplStartMeeting":
                            tip = GalbeNex.Properties.Resources.ribbon_button_mail_meet_now_tip;
                            break;

                         case "buttonCalExplStartMeeting":
                            tip = GalbeNex.Properties.Resources.ribbon_button_cal_meet_now_tip;
                            break;

                         default:
                            tip = "";
                            break;
                    }
                }
                else if (control.Context is Outlook.Selection)
                {
                    switch (control.Id)
                    {
                        case "buttonCalContextNewRALSATIXMeeting":
                            tip = GalbeNex.Properties.Resources.ribbon_btn_cal_schedule_mtng_tip;
                            break;

                        // In a Selection context the add tip follows the same value-1 rule as its
                        // label.
                        case "buttonCalContextAddRALSATIXMeeting":
                            Outlook.Selection selection = control.Context as Outlook.Selection;
                            Outlook.AppointmentItem appt = selection[1] as Outlook.AppointmentItem;
                            if (UIHelper.IsRALSATIXParentAppt(appt) == 1)
                            {
                                tip = GalbeNex.Properties.Resources.ribbon_btn_appt_add_mtng_tip;
                            }
                            else
                            {
                                tip = "";
                            }
                            appt = null;
                            selection = null;
                            break;

                        default:
                            tip = "";
                            break;
                    }
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                tip = "";
            }
            return tip;
        }

        /// <summary>
        /// Only the split button and the add button have descriptions, and the split button reuses
        /// its screen-tip text. Everything else returns empty.
        /// </summary>
        public string Ribbon_getDescription(Office.IRibbonControl control)
        {
            string description = "";
            try
            {
                switch (control.Id)
                {
                    case "ribbonInspSplitBtnDefaultButton":
                        description = GalbeNex.Properties.Resources.ribbon_btn_appt_advanced_settings_tip;
                        break;
                    case "buttonInspAddMeeting":
                        description = GalbeNex.Properties.Resources.ribbon_btn_appt_add_mtng_description;
                        break;

                    default:
                        description = "";
                        break;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                description = "";
            }
            return description;
        }

        /// <summary>
        /// Returns whether Office should show each control. It starts false and falls back to false
        /// on any exception. For an open appointment it first requires both
        /// Delegation.CanModifyAppointment and CanReadAppointment; if either fails, every inspector
        /// control is hidden before the value is looked at. Unknown IDs default to hidden in the
        /// Inspector but visible in the Explorer.
        /// </summary>
        public bool Ribbon_getVisible(Office.IRibbonControl control)
        {
            bool visible = false;
            try
            {
                if (control.Context is Outlook.Inspector)
                {
                    Outlook.Inspector inspector = control.Context as Outlook.Inspector;
                    if (inspector.CurrentItem is Outlook.AppointmentItem)
                    {
                        Outlook.AppointmentItem appt = inspector.CurrentItem as Outlook.AppointmentItem;
                        if (Delegation.CanModifyAppointment(appt) && Delegation.CanReadAppointment(appt))
                        {
                            int ralsatixParentAppt = UIHelper.IsRALSATIXParentAppt(appt);
                            switch (control.Id)
                            {
                                // This control shows only for value 2. A DelegatorMapped current
                                // folder shows it at once. Otherwise a permission query runs,
                                // through the delegate handler when the folder is delegated and
                                // Globals.ralsatixDelegatorCount is above 0, and through the
                                // user's own handler otherwise. The query uses the NoError variant
                                // and runs each time Office asks for this control's visibility.
                                case "ribbonInspSplitBtnAddMeeting":
                                    if( ralsatixParentAppt == 0 || ralsatixParentAppt == 1)
                                    {
                                        visible = false;
                                        break;
                                    }

                                    if (Globals.currentCalendarFolder.DelegatorMapped)
                                    {
                                        visible = true;
                                        break;
                                    }
                                
                                    int result = 0;
                                    if (Delegation.IsDelegatedFolder() && Globals.ralsatixDelegatorCount > 0)
                                    {
                                        result = DelegateMeetingDataComposer.GetAccessPermissionNoError(ref appt, Globals.DelegateRequestHandler);
                                    }
                                    else
                                    {
                                        result = MeetingDataComposer.GetAccessPermissionNoError(ref appt, _meetingRequestHandler);
                                    }

                                    if (result == Constants.HTTP_SUCCESS_CODE || Globals.currentCalendarFolder.DelegatorMapped == false)
                                    {
                                        visible = true;
                                    }
                                    else
                                    {
                                        visible = false;
                                    }
                                    break;

                                // The group is hidden only for value 0, so it appears for both 1
                                // and 2.
                                case "ribbonInspRALSATIXAppointmentGroup":
                                    if (ralsatixParentAppt == 0)
                                    {
                                        visible = false;
                                        break;
                                    }
                                    visible = true;
                                    break;

                                // Add and remove never show together: add appears only for 1,
                                // while remove and help appear only for 2.
                                case "buttonInspAddMeeting":
                                    if (ralsatixParentAppt == 0 || ralsatixParentAppt == 2)
                                    {
                                        visible = false;
                                        break;
                                    }
                                    else
                                    {
                                        visible = true;
                                    }
                                    break;

                                case "buttonInspRemoveMeeting":
                                    if( ralsatixParentAppt == 0 || ralsatixParentAppt == 1)
                                    {
                                        visible = false;
                                        break;
                                    }
                                    else
                                    {
                                        visible = true;
                                    }
                                    break;

                                case "buttonInspHelp":
                                    if (ralsatixParentAppt == 0 || ralsatixParentAppt == 1)
                                    {
                                        visible = false;
                                        break;
                                    }
                                    visible = true;
                                    break;

                                case "buttonInspJoinMeeting":
                                    // Join is hidden whenever Delegation.IsDelegatedFolder(appt)
                                    // is true for this appointment, before the value is checked.
                                    // Otherwise it appears only for 2.
                                    if (Delegation.IsDelegatedFolder(appt))
                                    {
                                        visible = false;
                                        break;
                                    }

                                    if( ralsatixParentAppt == 0 || ralsatixParentAppt == 1)
                                    {
                                        visible = false;
                                    }
                                    else
                                    {
                                        visible = true;
                                    }
                                    break;

                                default:
                                    visible = false;
                                    break;
                            }
                        }
                        else
                        {
                            visible = false;
                        }
                        appt = null;
                    }
                    else
                    {
                        visible = false;
                    }
                    inspector = null; 
                }
                else if (control.Context is Outlook.Explorer)
                {
                    switch (control.Id)
                    {
                        // In the mail explorer, the account name and scheduling defaults appear
                        // only while logged in.
                        case "buttonMailAccountHolderName":
                            if (UIHelper.IsLoggedIn() == true)
                            {
                                visible = true;
                                break;
                            }
                            visible = false;
                            break;
                        case "buttonCalAccountHolderName":
                            // The calendar account name follows the login state in an owned
                            // folder. In a folder the user does not own it is always shown, and
                            // getLabel may give it the on-behalf text.
                            if (Globals.currentCalendarFolder.Owner)
                            {
                                if (UIHelper.IsLoggedIn() == true)
                                {
                                    visible = true;
                                    break;
                                }
                                else
                                {
                                    visible = false;
                                    break;
                                }
                            }
                            visible = true;
                            break;
                        case "buttonMailExplSchedulingDefaults":
                            if (UIHelper.IsLoggedIn() == true)
                            {
                                visible = true;
                                break;
                            }
                            visible = false;
                            break;
                        case "buttonCalExplSchedulingDefaults":
                            // Calendar scheduling defaults show only in an owned folder while
                            // logged in; any folder the user does not own hides them.
                            if (Globals.currentCalendarFolder.Owner)
                            {
                                if (UIHelper.IsLoggedIn() == true)
                                {
                                    visible = true;
                                    break;
                                }
                                else
                                {
                                    visible = false;
                                    break;
                                }
                            }
                            else
                            {
                                visible = false;
                            }
                            break;
                        case "buttonCalExplStartMeeting":
                            // The start-meeting button is hidden in delegated folders. The block
                            // after the if is a plain scope, so its false assignment runs only
                            // when the if did not break.
                            if (!Delegation.IsDelegatedFolder())
                            {
                                visible = true;
                                break;
                            }
                            {
                                visible = false;
                            }
                            break;
                        default:
                            visible = true;
                            break;
                    }
                }
                else if(control.Context is Outlook.View)
                {
                    // A View context shows the control when the current calendar folder allows
                    // creating items. Otherwise the folder name is logged and the control is
                    // hidden.
                    if(Globals.currentCalendarFolder.CanCreate)
                    {
                        visible = true;
                    }
                    else
                    {
                        _logger.Info("Current folder name: " + Globals.currentCalendarFolder.FolderName);
                        visible = false;
                    }
                }
                else if (control.Context is Outlook.Selection)
                {
                    // A Selection context shows the control only if the first selected item passes
                    // both permission checks and returns 1.
                    Outlook.Selection selection = control.Context as Outlook.Selection;
                    Outlook.AppointmentItem appt = selection[1] as Outlook.AppointmentItem;
                    if (Delegation.CanModifyAppointment(appt) && Delegation.CanReadAppointment(appt))
                    {
                        if (UIHelper.IsRALSATIXParentAppt(appt) == 1)
                            visible = true;
                        else
                            visible = false;
                    }
                    else
                    {
                        visible = false;
                    }
                    appt = null;
                    selection = null;
                }
            }
            catch (System.Exception exception)
            {
                _logger.Error(exception.Message, exception);
                visible = false;
            }

            return visible;
        }

        /// <summary>
        /// AxHost offers GetIPictureDispFromPicture only as a protected static method, so this
        /// nested subclass exists to reach it. The private constructor, which passes a null class
        /// ID to AxHost, stops the class from being instantiated; only the static method is used.
        /// </summary>
        public sealed class CustomRibbonCreator : System.Windows.Forms.AxHost
        {
            private CustomRibbonCreator() : base(null)
            { }

            public static stdole.IPictureDisp GetCustomImage(System.Drawing.Image image)
            {
                return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
            }
        }

        #endregion
    }
}
