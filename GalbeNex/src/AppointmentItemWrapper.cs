/*
 * Attaches meeting behaviour to an Outlook appointment inspector and acts only on items whose
 * Companies field equals the identifier_tag resource. Item_Open fetches moderator and participant
 * content through MeetingDataComposer or DelegateMeetingDataComposer, stores it as user properties
 * and writes it into the body. Item_Send pushes updates to the server, strips the moderator
 * content and clears Companies. Item_BeforeDelete asks the server to delete the meeting by its
 * stored id. Each body edit has a Word-document form and a form ending in PT that edits Item.Body
 * as a string, chosen by _isWordEditor and _doc, which open and send set and delete reuses.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using GalbeNex.MeetingRequestHandler;
using GalbeNex.Models;
using GalbeNex.Wrappers;
using DataSerializer = GalbeNex.Utils.JsonDataHelper;
using log4net;

using System;

namespace GalbeNex
{
    partial class AppointmentItemWrapper : InspectorWrapper
    {
        /// <summary>
        /// One logger shared by every instance; the static IsParentObject also logs through it.
        /// </summary>
        private static ILog _logger = log4net.LogManager.GetLogger(typeof(AppointmentItemWrapper));

        /// <summary>
        /// The appointment under this inspector. The event methods read and write it directly, and
        /// Item_Send and Item_Open dereference it without a null check.
        /// </summary>
        public AppointmentItem Item { get; private set; }

        /// <summary>
        /// Both request handlers are copied from Globals once. Delete and send switch to the
        /// delegate handler only for delegated folders whose delegator is mapped.
        /// </summary>
        private MeetingRequestHandler.MeetingRequestHandler _meetingRequestHandler;
        private MeetingRequestHandler.DelegateRequestHandler delegateRequestHandler;
        /// <summary>
        /// _doc and _isWordEditor hold the Word editor found by the latest Item_Open or Item_Send.
        /// The delete and cancel paths reuse them to choose between Word edits and Item.Body edits.
        /// While _isWordEditor is still false, every path takes the Item.Body form.
        /// </summary>
        private Document _doc;
        private bool _isWordEditor;
        private OutlookWindow32 _win;
        private bool _noWord;
        /// <summary>
        /// Set true by Item_Open when the opened item carries the identifier tag and is a meeting,
        /// and false for any other opened item.
        /// </summary>
        private bool _ralsatixItem;
        /// <summary>
        /// Separator line that starts the injected participant block. SearchReplaceTag and
        /// SearchReplaceTagPT cut the body from its first occurrence to the end. The formatters
        /// also handle a '+'-prefixed form of it.
        /// </summary>
        private static string PATTERN_TO_COMPARE = "-----------------------------------------------------------------------------------------------------------------------------------";
        private static object BOOKMARK_START_TAG = Properties.Resources.email_body_bkmrk_start;
        private static object BOOKMARK_END_TAG = Properties.Resources.email_body_bkmrk_end;
        private static object BOOKMARK_USER_TAG = Properties.Resources.email_body_bkmrk_user;
        /// <summary>
        /// Passed for every optional argument of Word's Find.Execute, which takes all of them by
        /// ref.
        /// </summary>
        private static object _missing = System.Type.Missing;
        /// <summary>
        /// Static, so the flag is shared by all wrappers: every Item_Open resets it, and every send
        /// that is not cancelled sets it.
        /// </summary>
        private static Boolean _sent = false;
        /// <summary>
        /// Advanced meeting settings deserialized on open from the AdvncMtngOpt user property, only
        /// for invited, non-delegated scheduled meetings; otherwise it stays null.
        /// </summary>
        public SecurePerimeter.Models.UserAdvanceMeetingSettings oldSettings;
        /// <summary>
        /// Records that the item was already in a saved state when it was opened as a tagged
        /// meeting.
        /// </summary>
        private bool unsentSaved;
        /// <summary>
        /// True while Item_Open runs; its early returns and its normal end set it back to false.
        /// </summary>
        private bool _inOpen;

        /// <summary>
        /// Gates the spinner around the server update in Item_Send. The finally block there stops
        /// it again, so an exception thrown during the update still leaves the spinner stopped.
        /// </summary>
        private bool showUIFlag = true;

        /// <summary>
        /// Handler references are read from Globals only here, so a later reassignment of those
        /// Globals does not reach an existing wrapper.
        /// </summary>
        public AppointmentItemWrapper(Inspector inspector)
            : base(inspector)
        {
            _meetingRequestHandler = Globals.MeetingRequestHandler;
            delegateRequestHandler = Globals.DelegateRequestHandler;
        }

        /// <summary>
        /// Runs before an item is deleted and can veto the delete through Cancel. For a tagged
        /// meeting it asks the server to delete the meeting by the id in the Mid user property. The
        /// delete is cancelled when the permission check fails, when the server answers 401 or 403,
        /// or when an exception occurs in the inner delete block. Other server errors are logged
        /// and the Outlook delete goes ahead.
        /// </summary>
        private void Item_BeforeDelete(object Item, ref bool Cancel)
        {
            _logger.Info("Running event handler for Item_BeforeDelete event.");
            try
            {
                // A non-appointment item casts to null and the handler does nothing further.
                AppointmentItem apptItem = Item as AppointmentItem;

                if (apptItem != null)
                {
                    // Items without the tag, and tagged items in any status other than cancelled
                    // or meeting, skip straight to the release at the end and are deleted
                    // normally.
                    if (!string.IsNullOrEmpty(apptItem.Companies))
                    {
                        // A tagged meeting that is already cancelled is not touched here; only the
                        // log line records it.
                        if ((apptItem.Companies == Properties.Resources.identifier_tag) &&
                            (apptItem.MeetingStatus == OlMeetingStatus.olMeetingCanceled))
                        {
                            _logger.Info("RALSATIX appointment item was cancelled. Allowing Item_Write() event handler to handle this case.");
                        }
                        else if (apptItem.Companies == Properties.Resources.identifier_tag && apptItem.MeetingStatus == OlMeetingStatus.olMeeting)
                        {
                            #region "PMI based meeting"
                            try
                            {
                                // The pm tag property splits the flow. With it, a server
                                // permission check comes first; without it, the delete request is
                                // sent directly.
                                if (UIHelper.GetApptItemPropertyValue(apptItem, Properties.Resources.identifier_pm_tag))
                                {
                                    // When UIHelper allows deleting without a permission check, no
                                    // server call is made and only the injected content is cleared
                                    // from the body.
                                    if (!UIHelper.AllowedToDeleteWithoutPermissionsCheck(apptItem))
                                    {
                                        int statusCode = 0;
                                        // This three-part test is used for every server call in
                                        // this method. The delegate composer or handler is used
                                        // only when the folder is delegated, at least one
                                        // delegator is counted and the current calendar folder's
                                        // delegator is mapped.
                                        if (Delegation.IsDelegatedFolder() && Globals.ralsatixDelegatorCount > 0 && Globals.currentCalendarFolder.DelegatorMapped)
                                        {
                                            statusCode = DelegateMeetingDataComposer.GetAccessPermissionNoError(ref apptItem, delegateRequestHandler);
                                        }
                                        else
                                        {
                                            statusCode = MeetingDataComposer.GetAccessPermissionNoError(ref apptItem, _meetingRequestHandler);
                                        }
                                        
                                        // Any status other than 200 cancels the delete, so a user
                                        // who fails the server permission check cannot remove the
                                        // meeting from the calendar.
                                        if (statusCode == 200)
                                        {
                                            _logger.Info("Deleting meeting scheduled with personal meeting ID.");
                                            // Only a series master or a non-recurring item
                                            // triggers the server delete. Deleting a single
                                            // occurrence leaves the server meeting alone and lets
                                            // Outlook proceed.
                                            if (IsParentObject(apptItem))
                                            {
                                                // Declared outside the try so the finally can
                                                // release the COM objects and the catch can log the
                                                // id, even when the lookup failed.
                                                UserProperties userProps = null;
                                                UserProperty ralsatix_mid_prop = null;
                                                string meetingId = string.Empty;

                                                try
                                                {
                                                    userProps = apptItem.UserProperties;
                                                    ralsatix_mid_prop = userProps.Find(Properties.Resources.identifier_RALSATIX_Mid);
                                                    // Without a stored meeting id nothing can be sent to
                                                    // the server, so the tag is cleared and the Outlook
                                                    // delete is allowed.
                                                    if (ralsatix_mid_prop == null)
                                                    {
                                                        _logger.Error("Meeting id not found. Cannot delete this meeting from the backend");

                                                        //We should not prevent agent from re-scheduling by not clearing the property
                                                        try
                                                        {
                                                            apptItem.Companies = "";
                                                        }
                                                        catch (System.Exception ex)
                                                        {
                                                            _logger.Error("Error in setting Item.Companies to null.", ex);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The id is parsed as Int64. A non-numeric value
                                                        // throws, which lands in the catch below and cancels
                                                        // the delete with an error box.
                                                        meetingId = ralsatix_mid_prop.Value;
                                                        int reply = 0;
                                                        if (Delegation.IsDelegatedFolder() && Globals.ralsatixDelegatorCount > 0 && Globals.currentCalendarFolder.DelegatorMapped)
                                                        {
                                                            reply = delegateRequestHandler.MeetingDeleteRequest(System.Int64.Parse(meetingId));
                                                        }
                                                        else
                                                        {
                                                            reply = _meetingRequestHandler.MeetingDeleteRequest(System.Int64.Parse(meetingId));
                                                        }

                                                        // On success the body content is cleared with
                                                        // whichever editor was last detected, the tag is
                                                        // cleared, and Outlook then deletes the item.
                                                        if (reply == 200)
                                                        {
                                                            UIHelper.Show(Properties.Resources.notify_mtgcancel, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                            if (_isWordEditor && _doc != null)
                                                            {
                                                                ClearRALSATIXContent(_doc);
                                                            }
                                                            else
                                                            {
                                                                ClearRALSATIXContentPT();
                                                            }

                                                            //We should not prevent agent from re-scheduling by not clearing the property
                                                            try
                                                            {
                                                                apptItem.Companies = "";
                                                            }
                                                            catch (System.Exception ex)
                                                            {
                                                                _logger.Error("Error in setting Item.Companies to null.", ex);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            _logger.ErrorFormat("Failed to delete meeting id <{0}>. Error Status: {1}", meetingId, reply);
                                                            // Only 401 and 403 veto the delete. For example, a
                                                            // 404 or a 500 is logged and the item is still
                                                            // deleted locally.
                                                            if (reply == 401 || reply == 403)
                                                                Cancel = true;
                                                        }
                                                    }
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    Cancel = true;
                                                    UIHelper.Show(Properties.Resources.whiledelmtg_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                                    _logger.ErrorFormat("Failed to delete meeting id <{0}>. Exception : {1}", meetingId, ex);
                                                }
                                                finally
                                                {
                                                    // Both property objects are released whether the
                                                    // request succeeded, failed or threw.
                                                    if (ralsatix_mid_prop != null)
                                                    {
                                                        ComObjects.Release(ralsatix_mid_prop);
                                                        ralsatix_mid_prop = null;
                                                    }

                                                    if (userProps != null)
                                                    {
                                                        ComObjects.Release(userProps);
                                                        userProps = null;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            Cancel = true;
                                        }
                                    }
                                    else
                                    {
                                        //clear ralsatix content
                                        if (_isWordEditor && _doc != null)
                                        {
                                            ClearRALSATIXContent(_doc);
                                        }
                                        else
                                        {
                                            ClearRALSATIXContentPT();
                                        }
                                    }
                                }//pmi
                                else
                                {
                                    //deleting sentup meeting
                                    //invoke the delete sentup meeting
                                    if (IsParentObject(apptItem))
                                    {
                                        // Same server delete flow as the pm-tagged branch after
                                        // its permission check, but here nothing is checked before
                                        // the request is sent.
                                        UserProperties userProps = null;
                                        UserProperty ralsatix_mid_prop = null;
                                        string meetingId = string.Empty;

                                        try
                                        {
                                            userProps = apptItem.UserProperties;
                                            ralsatix_mid_prop = userProps.Find(Properties.Resources.identifier_RALSATIX_Mid);
                                            if (ralsatix_mid_prop == null)
                                            {
                                                _logger.Error("RALSATIX Meeting id not found. Cannot delete scheduled meeting in backend");
                                                //We should not prevent agent from re-scheduling by not clearing the property
                                                try
                                                {
                                                    apptItem.Companies = "";
                                                }
                                                catch (System.Exception ex)
                                                {
                                                    _logger.Error("Error in setting Item.Companies to null.", ex);
                                                }
                                            }
                                            else
                                            {
                                                meetingId = ralsatix_mid_prop.Value;

                                                int reply = 0;
                                                // The delegate handler is chosen by the same
                                                // three-part test as in the pm-tagged branch.
                                                if (Delegation.IsDelegatedFolder() && Globals.ralsatixDelegatorCount > 0 && Globals.currentCalendarFolder.DelegatorMapped)
                                                {
                                                    reply = delegateRequestHandler.MeetingDeleteRequest(System.Int64.Parse(meetingId));
                                                }
                                                else
                                                {
                                                    reply = _meetingRequestHandler.MeetingDeleteRequest(System.Int64.Parse(meetingId));
                                                }

                                                if (reply == 200)
                                                {
                                                    UIHelper.Show(Properties.Resources.notify_mtgcancel, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                                    if (_isWordEditor && _doc != null)
                                                    {
                                                        ClearRALSATIXContent(_doc);
                                                    }
                                                    else
                                                    {
                                                        ClearRALSATIXContentPT();
                                                    }
                                                    //We should not prevent agent from re-scheduling by not clearing the property
                                                    try
                                                    {
                                                        apptItem.Companies = "";
                                                    }
                                                    catch (System.Exception ex)
                                                    {
                                                        _logger.Error("Error in setting Item.Companies to null.", ex);
                                                    }

                                                }
                                                else
                                                {
                                                    _logger.ErrorFormat("Failed to delete meeting id <{0}>. Error Status: {1}", meetingId, reply);
                                                    // As above, only 401 and 403 stop the local delete;
                                                    // any other failure status still lets Outlook remove
                                                    // the item.
                                                    if (reply == 401 || reply == 403)
                                                        Cancel = true;
                                                }
                                            }
                                        }
                                        catch (System.Exception ex)
                                        {
                                            Cancel = true;
                                            UIHelper.Show(Properties.Resources.whiledelmtg_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            _logger.ErrorFormat("Failed to delete meeting id <{0}>. Exception : {1}", meetingId, ex);
                                        }
                                        finally
                                        {
                                            if (ralsatix_mid_prop != null)
                                            {
                                                ComObjects.Release(ralsatix_mid_prop);
                                                ralsatix_mid_prop = null;
                                            }

                                            if (userProps != null)
                                            {
                                                ComObjects.Release(userProps);
                                                userProps = null;
                                            }
                                        }
                                    }
                                } // adhoc
                            }//try
                            catch (System.Exception ex)
                            {
                                // Failures outside the inner delete blocks, such as reading the pm
                                // tag, are only logged and do not cancel the delete.
                                _logger.Error(ex.Message, ex);
                            }
                            #endregion
                        }
                    }

                    // The reference cast from the event argument is released here for every
                    // appointment, tagged or not.
                    if (apptItem != null)
                    {
                        ComObjects.Release(apptItem);
                        apptItem = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions reaching this outer catch are only logged, and Cancel is left as it
                // stood.
                _logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Runs when a tagged item is sent. For a meeting it rewrites the body and, for a series or
        /// non-recurring item, sends the update to the server. On success the item leaves with its
        /// Companies tag cleared, the global appointment id stored and the moderator content
        /// property emptied. For a cancelled single occurrence, the injected content is cleared.
        /// serverDeleted is set only when the server update fails.
        /// </summary>
        private void Item_Send(ref bool Cancel)
        {
            //process only RALSATIX appointment items for editing
            //check if this event is required to be handled for the current item
            bool serverDeleted = false;
            
            if (!string.IsNullOrEmpty(Item.Companies))
            {
                if (Item.Companies == Properties.Resources.identifier_tag)
                {
                    _logger.Info("Sending RALSATIX appointment item");
                    try
                    {
                        if (Item.MeetingStatus == OlMeetingStatus.olMeeting)
                        {
                            #region "OL meeting handling"
                            try
                            {
                                Recipients rcpts = Item.Recipients;
                                // With no recipients the item is saved first. The count is then
                                // read and the collection released before any further work.
                                if (rcpts.Count == 0)
                                {
                                    Item.Save();
                                }
                                int recipientsCount = rcpts.Count;
                                ComObjects.Release(rcpts);
                                // The large-meeting prompt appears only outside delegated folders,
                                // when the recipient count reaches Globals.LARGE_MEETING_THRESHOLD
                                // and UIHelper reports large meetings enabled. Answering No sends
                                // with unchanged settings. This runs even when Cancel arrived
                                // true.
                                if (!Delegation.IsDelegatedFolder() && recipientsCount >= Globals.LARGE_MEETING_THRESHOLD && UIHelper.AreLargeMeetingsEnabled(Item))
                                {
                                    _logger.Info("Extended capacity enabled for this user.");
                                    if (UIHelper.Show(Properties.Resources.enabled_large_meeting_warning, Properties.Resources.caption_defaultbjn, MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                                    {
                                        UIHelper.UpdateSettingsForLargeMeeting(Item);
                                    }
                                }
                                // Nothing above sets Cancel, so this tests the value it had on
                                // entry. When that value is already true, the whole rewrite is
                                // skipped and the close further down discards the item.
                                if (!Cancel)
                                {
                                    // The editor is detected again on every send. When Word is not
                                    // the editor, _doc keeps its old value, but a false
                                    // _isWordEditor routes every edit to Item.Body.
                                    _isWordEditor = Inspector.IsWordMail();
                                    if (_isWordEditor)
                                    {
                                        _doc = Inspector.WordEditor as Document;
                                    }

                                    //check if its a parent object or an individual instance
                                    if (!IsParentObject(Item))
                                    {
                                        //not a parent object
                                        _logger.Info("Not a parent object.");
                                        // A single occurrence is not sent to the server; only its
                                        // moderator content is removed. A failure there cancels
                                        // the send and returns before the close below, so the
                                        // inspector stays open.
                                        if (_isWordEditor && _doc != null)
                                        {
                                            if (!UpdateUserContent(_doc))
                                            {
                                                Cancel = true;
                                                return;
                                            }//word editor
                                        }
                                        else //non word editor
                                        {
                                            if (!UpdateUserContentPT())
                                            {
                                                Cancel = true;
                                                return;
                                            }
                                        }//text editor
                                    }//not parent object
                                    else // parent object
                                    {
                                        _logger.Info("Its a parent object.");
                                        //parent object
                                        int res = 0;

                                        if (showUIFlag)
                                        {
                                            UIHelper.ShowSpinner();
                                        }

                                        // Unlike the delete handler, this test does not check
                                        // ralsatixDelegatorCount. A delegate result of 1000
                                        // retries the update through the regular handler, and that
                                        // second result replaces the first.
                                        if (Delegation.IsDelegatedFolder() && Globals.currentCalendarFolder.DelegatorMapped)
                                        {
                                            _logger.Info("Calling meeting update request handler for a delegator meeting item after user clicked on send button.");
                                            res = delegateRequestHandler.MeetingUpdateRequest(Item);
                                            
                                            if (res == 1000)
                                            {
                                                res = _meetingRequestHandler.MeetingUpdateRequest(Item);
                                            }
                                        }
                                        else
                                        {
                                            _logger.Info("Updating the meeting after user clicked on send button.");
                                            res = _meetingRequestHandler.MeetingUpdateRequest(Item);
                                        }
                                            
                                        if(showUIFlag)
                                        {
                                            UIHelper.StopSpinner();
                                        }

                                        // The pm tag decides which sent event is queued. Both are
                                        // marked immediate and are written into the shared
                                        // Globals.eventData array before being enqueued.
                                        if (res == 200)
                                        {
                                            if(GetApptItemPropertyValue(Properties.Resources.identifier_pm_tag))
                                            {
                                                Globals.eventData[(int)EventData.EventName] = "EVT_MEETING_SCHEDULING_PM_SENT";
                                                Globals.eventData[(int)EventData.IsImmediate] = "true";
                                                UIHelper.EnqueueEvents(Globals.eventData);
                                            }
                                            else
                                            {
                                                Globals.eventData[(int)EventData.EventName] = "EVT_MEETING_SCHEDULING_SM_SENT";
                                                Globals.eventData[(int)EventData.IsImmediate] = "true";
                                                UIHelper.EnqueueEvents(Globals.eventData);
                                            }
                                        }
                                        else
                                        {
                                            // A failed update cancels the send and sets
                                            // serverDeleted, which keeps the inspector open
                                            // instead of discarding the item. The updated flag and
                                            // the body cleanup below still run.
                                            string msg = "Error while updating meeting. Status: " + res.ToString();
                                            _logger.Error(msg);
                                            UIHelper.Show(Properties.Resources.could_not_update_meeting, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                            Cancel = true;
                                            serverDeleted = true;
                                        }
                                        
                                        //Flag used to stop the updation of server data when change is not made to ICS.
                                        UserProperties userProps = Item.UserProperties;
                                        // The first send finds no property, adds it and sets it to
                                        // false. Every later send of the same item finds it and
                                        // sets it to true: first send false, second send true.
                                        UserProperty ralsatixUpdated = userProps.Find(Properties.Resources.identifier_RALSATIX_updated);
                                        if (ralsatixUpdated == null)
                                        {
                                            // Added as a yes/no property with false for the
                                            // folder-fields argument, then given the value false
                                            // explicitly.
                                            ralsatixUpdated = userProps.Add(Properties.Resources.identifier_RALSATIX_updated, OlUserPropertyType.olYesNo, false);
                                            ralsatixUpdated.Value = false;
                                        }
                                        else
                                        {
                                            ralsatixUpdated.Value = true;
                                        }
                                        ComObjects.Release(ralsatixUpdated);
                                        ComObjects.Release(userProps);

                                        // A series or non-recurring item has its participant ICS
                                        // header and moderator content stripped before the message
                                        // goes out. In Word, a stored DEFAULT_ENDPOINT equal to
                                        // SELDANIXAPP, in any case, also triggers
                                        // ReplaceHyperLinksToBrowser.
                                        if (_isWordEditor && _doc != null)
                                        {
                                            UIHelper.RemoveParticipantICSHeader(Item, _doc);
                                            RemoveRALSATIXModeratorContent(_doc);

                                            string endpoint = UIHelper.GetFromStorage("DEFAULT_ENDPOINT", false);
                                            if (!string.IsNullOrEmpty(endpoint) && String.Equals(endpoint, "SELDANIXAPP", System.StringComparison.CurrentCultureIgnoreCase))
                                            {
                                                UIHelper.ReplaceHyperLinksToBrowser(Item);
                                            }
                                        }
                                        else // plain text
                                        {
                                            //Remove participant ICS attachment
                                            UIHelper.RemoveParticipantICSHeaderPT(Item);
                                            //remove moderator content
                                            RemoveRALSATIXModeratorContentPT();
                                        }
                                    }//parent object

                                    // Only a send that is not cancelled reaches this block.
                                    // Clearing the tag makes a later Item_Open treat the item as
                                    // untagged. The block then stores GlobalAppointmentID in a
                                    // text user property added with the folder-fields flag true,
                                    // and empties the moderator content property.
                                    if (!Cancel)
                                    {
                                        _sent = true;
                                        try {
                                            Item.Companies = "";
                                        }catch(System.Exception ex) {
                                            _logger.Error("Error in setting Item.Companies to null.", ex);
                                        }
                                        UserProperties uprops = null;
                                        UserProperty globalIdProperty = null;
                                        UserProperty ralsatix_mod_content = null;
                                        try {
                                            uprops = Item.UserProperties;
                                            if (uprops != null)
                                            {
                                                globalIdProperty = uprops.Add(Properties.Resources.identifier_ralsatix_globalID, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText, true);
                                                if (globalIdProperty != null)
                                                {
                                                    globalIdProperty.Value = Item.GlobalAppointmentID;
                                                }
                                                ralsatix_mod_content = uprops.Find(Properties.Resources.identifier_RALSATIX_moderator_content);
                                                ralsatix_mod_content.Value = null;
                                            }
                                        }catch(System.Exception ex) {
                                            _logger.Error("Exception in saving the global appointment ID in UserProperty.", ex);
                                        }
                                        // Each property object is released on its own after the
                                        // try, whether or not the try finished.
                                        if (globalIdProperty != null)
                                        {
                                            ComObjects.Release(globalIdProperty);
                                            globalIdProperty = null;
                                        }
                                        if (uprops != null)
                                        {
                                            ComObjects.Release(uprops);
                                            uprops = null;
                                        }
                                        if (ralsatix_mod_content != null)
                                        {
                                            ComObjects.Release(ralsatix_mod_content);
                                            ralsatix_mod_content = null;
                                        }
                                    }
                                }//cancel flag
                            }
                            catch (System.Exception ex)
                            {
                                // Any exception in the meeting path cancels the send and returns.
                                // The finally block still stops the spinner, but the item is not
                                // closed.
                                _logger.Error("Exception while scheduling meet.", ex);
                                Cancel = true;
                                return;
                            }
                            #endregion
                        }
                        else if (Item.MeetingStatus == OlMeetingStatus.olMeetingCanceled && !Cancel)
                        {
                            // For a cancelled meeting, only a single occurrence has its content
                            // cleared; a cancelled series or non-recurring item is sent as it is.
                            if (!IsParentObject(Item))
                            {
                                if (_isWordEditor && _doc != null)
                                {
                                    ClearRALSATIXContent(_doc);
                                }
                                else
                                {
                                    ClearRALSATIXContentPT();
                                }
                            }
                        }

                        //cancel
                        if (Cancel && !serverDeleted)
                        {
                            // Reached with Cancel true only when it was already true on entry,
                            // because every path above that sets it either returns or also sets
                            // serverDeleted. The inspector then closes and discards unsaved
                            // changes.
                            Item.Close(OlInspectorClose.olDiscard);
                        }
                    }//try
                    catch (System.Exception e)
                    {
                        _logger.Error("Failed to send appointment item", e);
                    }
                    finally
                    {
                        // Stops the spinner on every exit from the try, including early returns
                        // and paths where it was never started.
                        if(showUIFlag)
                        {
                            UIHelper.StopSpinner();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares a tagged meeting when its inspector opens: it loads moderator and participant
        /// content from the server, saves it as user properties, writes it into the body and saves
        /// the item. Server or permission failures cancel the open unless the user owns the store
        /// or can read the appointment. In those cases the item opens with whatever content its
        /// user properties already hold. Any other item only has _ralsatixItem set to false.
        /// </summary>
        private void Item_Open(ref bool Cancel)
        {
            _logger.Info("Handling Open Event");
            // Because _sent is static, resetting it here also resets it for every other open
            // wrapper.
            _inOpen = true;
            _sent = false;

            /* This is necessary because we need to update the ribbon icons
             * to reflect user preferences if this is the first
             * inspector instance of an account that the user just added
             * or the first inspector instance of a restart
             */
            if (Globals.ribbon != null)
            {
                _logger.Info("Invalidating ribbon for Inspector");
                Globals.ribbon.Invalidate();
            }

            PropertyAccessor pa = Item.PropertyAccessor;
            // The MAPI property read through the PropertyAccessor is used as a boolean named
            // invited. It decides below whether the item is saved and whether old advanced
            // settings are loaded.
            bool invited = pa.GetProperty("http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B");
            #region "Editing RALSATIX Appointment"
            // invoked when an item is opened
            //open the item
            if (!string.IsNullOrEmpty(Item.Companies))
            {
                // modFound starts true. It is cleared only when the user can read the appointment
                // but no fresh content could be fetched.
                bool modFound = true;
                if (Item.Companies == Properties.Resources.identifier_tag &&
                    Item.MeetingStatus == OlMeetingStatus.olMeeting)
                {
                    _logger.Info("RALSATIX appointment was opened");
                    _ralsatixItem = true;
                    UIHelper.SuppressUserPropertyPrinting(Item);
                    // Saved is read before any content is written, so unsentSaved reflects the
                    // state the item was opened in.
                    if (Item.Saved)
                    {
                        unsentSaved = true;
                    }
                    //edit - Allow only RALSATIX appointment item
                    //check if the word document is available
                    try
                    {
                        // _isWordEditor becomes true only when IsWordMail is true and WordEditor
                        // yields a Document. Any exception here forces the Item.Body path.
                        if (Inspector.IsWordMail())
                        {
                            _doc = Inspector.WordEditor as Document;
                            if (_doc != null)
                            {
                                _isWordEditor = true;
                            }
                            else
                            {
                                _isWordEditor = false;
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        _logger.Error(ex.Message, ex);
                        _isWordEditor = false;
                    }
                    try
                    {
                        // A missing Word editor is only logged, and the rest of the method uses
                        // the Item.Body forms.
                        if (!_isWordEditor || _doc == null)
                        {
                            _logger.ErrorFormat("Cannot find word editor. IsWordMail - {0} EditorType - {1}",
                                Inspector.IsWordMail(),
                                Inspector.EditorType);
                        }

                        // The wait cursor covers the server calls and is reset in the finally
                        // below.
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                        UserProperties userProps = Item.UserProperties;

                        UserProperty ralsatix_mid_prop = userProps.Find(Properties.Resources.identifier_RALSATIX_Mid);
                        UserProperty ralsatix_mod_content = null;
                        UserProperty ralsatix_part_content = null;
                        try
                        {
                            string mtgid = ralsatix_mid_prop != null ? ralsatix_mid_prop.Value : "000";

                            string content = "";
                            ralsatix_mod_content = userProps.Find(Properties.Resources.identifier_RALSATIX_moderator_content);
                            ralsatix_part_content = userProps.Find(Properties.Resources.identifier_RALSATIX_participant_content);
                            // Keeps the participant content stored before this open, so a change
                            // made elsewhere can be detected once fresh content arrives. It stays
                            // null when the property does not exist yet.
                            string previousParticipantContent = null;
                            if (ralsatix_part_content != null)
                            {
                                previousParticipantContent = ralsatix_part_content.Value;
                            }

                            // res starts at 200, so the delegated path, which skips the options
                            // fetch, counts as success.
                            int res = 200;

                            MeetingRequestHandler.MeetingRequestHandler mreq = _meetingRequestHandler;
                            // These start as key names and are passed by ref to the composer
                            // calls. Whatever they hold afterwards is stored as the moderator and
                            // participant content properties.
                            string moderatorICSKey = "moderator";
                            string participantICSKey = "participant";
                            bool scheduledMeeting;
                            // scheduledMeeting is the inverse of the pm tag property, and the
                            // composers may change it through their ref parameter.
                            if(GetApptItemPropertyValue(Properties.Resources.identifier_pm_tag))
                            {
                                scheduledMeeting = false;
                            }
                            else
                            {
                                scheduledMeeting = true;
                            }
                            // A property cannot be passed by ref in C#, so Item is copied into a
                            // local for the ref calls below.
                            AppointmentItem ai = Item;
                            // Without a stored EmailId the user is told the operation is
                            // incomplete and credentials are validated. A 405 result ends the
                            // open, cancelling it only in a delegated folder. Any other result
                            // continues.
                            if (String.IsNullOrEmpty(Globals.RALSATIXSettings.EmailId))
                            {
                                UIHelper.Show(Properties.Resources.notify_operation_incomplete, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                if (Globals.MeetingRequestHandler.ValidateCredentials() == 405)
                                {
                                    _logger.Info("User closed the login window.");
                                    if (Delegation.IsDelegatedFolder())
                                    {
                                        Cancel = true;
                                    }
                                    _inOpen = false;
                                    return;
                                }
                            }
                            // In a delegated folder the advanced options fetch is skipped and res
                            // stays 200, so a delegated item always goes on to the ICS fetch.
                            bool apptAccess = false;
                            if (!Delegation.IsDelegatedFolder())
                            {
                                res = MeetingDataComposer.GetMeetingAdvancedOptionsFromServer(ref ai);
                            }
                            if (res == 200)
                            {
                                // Each route tries its own composer first and falls back to the
                                // other only on a 400 result. The delegate GetMeetingICS takes the
                                // participant key before the moderator key, the reverse of
                                // MeetingDataComposer.
                                if(Delegation.IsDelegatedFolder() && Globals.currentCalendarFolder.DelegatorMapped)
                                {
                                    res = DelegateMeetingDataComposer.GetMeetingICS(ref ai, ref participantICSKey, ref moderatorICSKey, ref scheduledMeeting, Globals.DelegateRequestHandler);
                                    if (res == 400)
                                    {
                                        res = MeetingDataComposer.GetMeetingICSNoError(ref ai, ref moderatorICSKey, ref participantICSKey, ref scheduledMeeting, mreq);
                                    }
                                }
                                else
                                {
                                    res = MeetingDataComposer.GetMeetingICSNoError(ref ai, ref moderatorICSKey, ref participantICSKey, ref scheduledMeeting, mreq);
                                    if(res == 400)
                                    {
                                        res = DelegateMeetingDataComposer.GetMeetingICS(ref ai, ref participantICSKey, ref moderatorICSKey, ref scheduledMeeting, Globals.DelegateRequestHandler);
                                    }
                                }
                            }
                            else
                            {
                                // If doesn't have permission but is a shared calendar see it as a shared calendar
                                AddressEntry storeOwner = Delegation.GetStoreOwnerAsAddressEntry(ai);
                                // When the options fetch failed, a user who owns the folder's
                                // store keeps access and continues. Anyone else is shown the error
                                // for res and the open is cancelled.
                                if (storeOwner != null)
                                {
                                    if (Delegation.DoesCurrentUserOwnFolder(storeOwner) == true)
                                    {
                                        apptAccess = true;
                                    }
                                    ComObjects.Release(storeOwner);
                                    storeOwner = null;
                                }
                                if (!apptAccess) //If has access do not go into the else branch
                                {
                                    UIHelper.ShowErrorMessage(res);
                                    Cancel = true;
                                    _inOpen = false;
                                    return;
                                }
                            }
                            // Only a successful fetch is written back as user properties. The
                            // property objects found earlier are released and looked up again
                            // after AddUserProperty, so the values read below come from the
                            // properties as they now stand.
                            if(res == 200)
                            {
                                UIHelper.AddUserProperty(ref ai, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorICSKey);
                                //participant attachment content
                                UIHelper.AddUserProperty(ref ai, Properties.Resources.identifier_RALSATIX_participant_content, participantICSKey);

                                if (!Delegation.IsDelegatedFolder())
                                {
                                    // Only invited items outside delegated folders are saved here.
                                    // A scheduled meeting also has its stored advanced options
                                    // loaded into oldSettings.
                                    if (invited)
                                    {
                                        Item.Save();
                                        
                                        // Save the user advanced meeting options (it will be used to compare when sending information to server)
                                        if (scheduledMeeting)
                                        {
                                            _logger.Info("Saving advanced meeting options of this Appointment Item.");
                                            UserProperty prop = userProps.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt);
                                            if (prop != null)
                                            {
                                                oldSettings = DataSerializer.Deserialize<SecurePerimeter.Models.UserAdvanceMeetingSettings>(prop.Value);
                                                ComObjects.Release(prop);
                                                prop = null;
                                            }

                                        }
                                    }
                                }
                                
                                if (ralsatix_mod_content != null)
                                {
                                    ComObjects.Release(ralsatix_mod_content);
                                    ralsatix_mod_content = null;
                                }
                                if (ralsatix_part_content != null)
                                {
                                    ComObjects.Release(ralsatix_part_content);
                                    ralsatix_part_content = null;
                                }
                                ralsatix_mod_content = userProps.Find(Properties.Resources.identifier_RALSATIX_moderator_content);
                                ralsatix_part_content = userProps.Find(Properties.Resources.identifier_RALSATIX_participant_content);
                            }
                            else
                            {
                                // Reached when the content fetch failed. A user who can read the
                                // appointment continues with modFound false, which later skips
                                // re-adding moderator content in Word and skips the delegated
                                // save. Without read access the open is cancelled.
                                if (!apptAccess) //If has access just continue as normal, if not continue as shared calendar
                                {
                                    if (Delegation.CanReadAppointment(ai))
                                    {
                                        modFound = false;
                                        apptAccess = true;
                                    }
                                    else
                                    {
                                        Cancel = true;
                                        _inOpen = false;
                                        return;
                                    }
                                }
                            }
                            // ai was only an alias for the ref calls; clearing it leaves Item
                            // untouched.
                            ai = null;

                            string moderatorContent = ralsatix_mod_content != null ? ralsatix_mod_content.Value : "";
                            string participantContent = ralsatix_part_content != null ? ralsatix_part_content.Value : "";
                            // The participant block always starts with PATTERN_TO_COMPARE, which
                            // is what the clear routines search for. For participant content "P"
                            // it reads: separator, newline, participant header, newline, "P", two
                            // newlines.
                            content = PATTERN_TO_COMPARE + "\n" + Properties.Resources.email_body_participant_header + "\n" + participantContent + "\n\n";
                            //check for empty body - write
                            if (string.IsNullOrWhiteSpace(Item.Body))
                            {
                                // A blank body gets the full content inserted. Only the Word path
                                // then applies the endpoint preference through CheckForCarmel; the
                                // Item.Body path first prefixes two newlines.
                                if (_isWordEditor && _doc != null)
                                {
                                    InsertRALSATIXContent(_doc, content, moderatorContent);
                                    CheckForCarmel();
                                }
                                else //plain text
                                {
                                    content = "\n\n" + content;
                                    InsertRALSATIXContentPT(content, moderatorContent);
                                }
                            }
                            else //update
                            {
                                //not an empty body
                                if (_isWordEditor && _doc != null)
                                {
                                    // A pm-tagged meeting whose participant content differs from
                                    // what was stored before this open gets its whole injected
                                    // block rebuilt. On a first open, previousParticipantContent
                                    // is null, so Equals is false and the block is rebuilt.
                                    // Otherwise only the participant header and the moderator part
                                    // are refreshed, and only when modFound is true.
                                    if (scheduledMeeting == false && participantICSKey.Equals(previousParticipantContent) == false)
                                    {
                                        _logger.Info("Meeting changes from the Web App detected - Updating the RALSATIX Content.");
                                        UIHelper.ClearRALSATIXContent(_doc);
                                        UIHelper.AddRALSATIXContent(_doc, content, moderatorContent);
                                        CheckForCarmel();
                                    }
                                    else
                                    {
                                        if (modFound == true)
                                        {
                                            _logger.Info("Updating moderator ICS alone.");
                                            // The header is re-added and the old moderator block
                                            // removed before the moderator content read above is
                                            // put back.
                                            UIHelper.AddParticipantICSHeader(Item, ref _doc);
                                            RemoveRALSATIXModeratorContent(_doc);
                                            UIHelper.AddBackRALSATIXModeratorContent(Item, ref _doc, moderatorContent, content);
                                        }
                                        CheckForCarmel();
                                    }
                                }
                                else //plain text
                                {
                                    // Same test as the Word branch. When it fails, the moderator
                                    // block is added only if Item.Body lacks the moderator header,
                                    // and modFound is not consulted.
                                    if (scheduledMeeting == false && participantICSKey.Equals(previousParticipantContent) == false)
                                    {
                                        _logger.Info("Meeting changes from the Web App detected - Updating the RALSATIX Content.");
                                        ClearRALSATIXContentPT();
                                        InsertRALSATIXContentPT(content, moderatorContent);
                                    }
                                    else if (!RALSATIXModeratorContentFoundPT())
                                    {
                                        UIHelper.AddParticipantICSHeaderPT(Item);
                                        InsertRALSATIXModeratorContentPT(moderatorContent);
                                    }
                                }//plain text
                                // Outside delegated folders the updated body is always saved, with
                                // errors only logged. In a delegated folder it is saved only with
                                // modify permission and when modFound is still true.
                                if (!Delegation.IsDelegatedFolder())
                                {
                                    try
                                    {
                                        Item.Save();
                                    }
                                    catch (System.Exception ex)
                                    {
                                        _logger.Error(ex.Message, ex);
                                    }
                                }
                                else
                                {
                                    if (Delegation.CanModifyAppointment(Item))
                                    {
                                        if (modFound == true)
                                        {
                                            Item.Save();
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Runs on every exit from the inner try, including the early returns
                            // for login and access failures. The property objects and the
                            // PropertyAccessor are therefore released, and the wait cursor reset,
                            // on each of those paths.
                            if (ralsatix_mod_content != null)
                            {
                                ComObjects.Release(ralsatix_mod_content);
                                ralsatix_mod_content = null;
                            }
                            if (ralsatix_part_content != null)
                            {
                                ComObjects.Release(ralsatix_part_content);
                                ralsatix_part_content = null;
                            }
                            if (ralsatix_mid_prop != null)
                            {
                                ComObjects.Release(ralsatix_mid_prop);
                                ralsatix_mid_prop = null;
                            }
                            if (userProps != null)
                            {
                                ComObjects.Release(userProps);
                                userProps = null;
                            }
                            if (pa != null)
                            {
                                ComObjects.Release(pa);
                                pa = null;
                            }
                            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                            // GoToDocStart runs after the body edits whenever Word is the editor;
                            // a failure there is only logged.
                            if (_isWordEditor && _doc != null)
                            {
                                try
                                {
                                    UIHelper.GoToDocStart(ref _doc);
                                }
                                catch (System.Exception ex)
                                {
                                    _logger.Error(ex.Message, ex);
                                }
                            }
                        }
                    }catch (System.Exception ex) {
                        // Any exception outside the inner finally-protected work cancels the open.
                        _logger.Error("Failed to open item", ex);
                        Cancel = true;
                    }
                }//RALSATIX item
                else
                {
                    _ralsatixItem = false;
                }
            }
            else
            {
                _ralsatixItem = false;
            }
            #endregion

            // On paths that went through the inner finally, pa is already null and this is
            // skipped. It mainly releases the accessor for untagged items and for tagged items
            // that are not meetings.
            if (pa != null)
            {
                ComObjects.Release(pa);
                pa = null;
            }

            _inOpen = false;
        }

        /// <summary>
        /// Applies the endpoint preference after content is written. A stored DEFAULT_ENDPOINT
        /// equal to SELDANIXAPP, in any case, calls ReplaceHyperLinksToCarmel and queues
        /// EVT_CARMEL_LAUNCH_USER. Any other stored value does nothing. Every error is only logged.
        /// </summary>
        private void CheckForCarmel()
        {
            //Update RALSATIX meeting based on default end point flag.
            try
            {
                string endpoint = UIHelper.GetFromStorage("DEFAULT_ENDPOINT", false);
                if (!string.IsNullOrEmpty(endpoint))
                {

                    if (String.Equals(endpoint, "SELDANIXAPP", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        UIHelper.ReplaceHyperLinksToCarmel(Item);
                        // Only EventName is written into the shared Globals.eventData array, so
                        // its IsImmediate slot keeps whatever the last writer left.
                        Globals.eventData[(int)EventData.EventName] = "EVT_CARMEL_LAUNCH_USER";
                        UIHelper.EnqueueEvents(Globals.eventData);
                    }
                }
                else
                {
                    // With nothing stored, the outlook_carmel_default_launch feature decides. When
                    // available, it stores SELDANIXAPP and calls ReplaceHyperLinksToCarmel; when
                    // not editable, it stores SHOW_ENDPOINT_OPTION as "False", the text
                    // Convert.ToString gives for false. A null feature result changes nothing.
                    var carmel_default_launch = Globals.restApi.GetFeatureInfo("outlook_carmel_default_launch");
                    if (carmel_default_launch != null)
                    {
                        if (carmel_default_launch.Available)
                        {
                            UIHelper.UpdateEndPointPreference("DEFAULT_ENDPOINT", "SELDANIXAPP");
                            UIHelper.ReplaceHyperLinksToCarmel(Item);
                        }
                        if (!carmel_default_launch.Editable)
                        {
                            UIHelper.UpdateEndPointPreference("SHOW_ENDPOINT_OPTION", Convert.ToString(false));
                        }
                    }
                }
            }catch(System.Exception ex) {
                _logger.Error("Failed to check for carmel.", ex);
            }
        }

        /// <summary>
        /// Returns false only when an exception reaches its catch, which makes Item_Send cancel.
        /// Items that are not tagged meetings pass through untouched and return true.
        /// </summary>
        private bool UpdateUserContent(Document doc)
        {
            bool ret = true;
            try
            {
                if (Item != null)
                {
                    if (Item.Companies == Properties.Resources.identifier_tag &&
                        Item.MeetingStatus == OlMeetingStatus.olMeeting)
                    {
                        RemoveRALSATIXModeratorContent(doc);
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to update user content. {0}{1}{2}",
                    DumpVersionInfo(), Environment.NewLine, e);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Searches the document's whole text for the moderator header. Any COM failure is logged
        /// and reported as not found.
        /// </summary>
        private Boolean RALSATIXModeratorContentFound(Document doc)
        {
            bool ret = false;
            Range docContent = null;
            try
            {
                docContent = doc.Content;
                if (docContent.Text.IndexOf(Properties.Resources.email_body_moderator_header) != -1)
                {
                    //found
                    ret = true;
                }
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to add RALSATIX moderator content to word document - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
            finally
            {
                if (docContent != null)
                {
                    ComObjects.Release(docContent);
                    docContent = null;
                }
            }
            return ret;
        }

        /// <summary>
        /// Empties the whole Word document before UIHelper.CreateRALSATIXContent builds the content.
        /// Any existing body text is discarded, so callers use this only when the body is blank. On
        /// failure it appends the content as plain text instead.
        /// </summary>
        private void InsertRALSATIXContent(Document doc, string content, string moderatorContent)
        {
            Range rng = null;
            try
            {
                rng = doc.Content;
                rng.Text = "";
                // A property cannot be passed by ref in C#, so Item is copied into a local for
                // CreateRALSATIXContent.
                AppointmentItem ai = Item;
                UIHelper.CreateRALSATIXContent(ref ai, moderatorContent, content);
                ai = null;
            }
            catch (System.Exception e)
            {
                _logger.Error("Failed to insert in word document", e);
                // The fallback appends the content to Item.Body. The document text may already
                // have been emptied by this point.
                ReplaceAndInsertPT(content, moderatorContent);
            }
            finally
            {
                if (rng != null)
                {
                    ComObjects.Release(rng);
                    rng = null;
                }
            }

        }

        /// <summary>
        /// Word-editor counterpart of ContentFormatterPT. It runs the same five replace-all passes
        /// on every story range of the document that owns the range. Because of that, the scope is
        /// the whole document, not just ralsatixRange.
        /// </summary>
        private void ContentFormatter(ref Range ralsatixRange)
        {
            // SEPRTR_MAX and PATTERN_MAX are the '+'-prefixed separators that
            // MailContentStringReplacer produces; the passes below turn them back into bare
            // separators.
            string SEPRTR_MIN = "************************************************";
            string SEPRTR_MAX = "+" + SEPRTR_MIN;
            string PATTERN = PATTERN_TO_COMPARE;
            string PATTERN_MAX = "+" + PATTERN_TO_COMPARE;
            string NO_NET = Properties.Resources.no_internet_connection;
            string NO_NET_SPACED = System.Environment.NewLine + Properties.Resources.no_internet_connection + System.Environment.NewLine;
            try
            {
                foreach (Range storyRange in ralsatixRange.FormattedText.Document.StoryRanges)
                {
                    // wdFindContinue lets each replace-all cover the whole story wherever its
                    // range starts.
                    storyRange.Find.Wrap = WdFindWrap.wdFindContinue;
                    Object oReplace = WdReplace.wdReplaceAll;
                    //fix large separator 
                    //with separator min
                    string findMaxSeprtr = "+" + SEPRTR_MAX;
                    // The double-prefixed forms are replaced first, because a single-prefix pass
                    // on "++X" would leave "+X" behind. For example, "++***" becomes "***" in the
                    // first pass, and "+***" becomes "***" in the third.
                    string findMaxPattern = "+" + PATTERN_MAX;
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = findMaxSeprtr;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = SEPRTR_MIN;
                    storyRange.Find.Execute(ref _missing, ref _missing, ref _missing, ref _missing, ref _missing, ref _missing,
                        ref _missing, ref _missing, ref _missing, ref _missing,
                        ref oReplace, ref _missing, ref _missing, ref _missing, ref _missing);
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = findMaxPattern;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = PATTERN;
                    storyRange.Find.Execute(ref _missing, ref _missing, ref _missing, ref _missing, ref _missing, ref _missing,
                        ref _missing, ref _missing, ref _missing, ref _missing,
                        ref oReplace, ref _missing, ref _missing, ref _missing, ref _missing);
                    //fix large spacing with small
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = SEPRTR_MAX;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = SEPRTR_MIN;
                    storyRange.Find.Execute(ref _missing, ref _missing, ref _missing, ref _missing, ref _missing, ref _missing,
                        ref _missing, ref _missing, ref _missing, ref _missing,
                        ref oReplace, ref _missing, ref _missing, ref _missing, ref _missing);
                    //for pattern
                    storyRange.Find.ClearFormatting();
                    storyRange.Find.Text = PATTERN_MAX;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = PATTERN;
                    storyRange.Find.Execute(ref _missing, ref _missing, ref _missing, ref _missing, ref _missing, ref _missing,
                        ref _missing, ref _missing, ref _missing, ref _missing,
                        ref oReplace, ref _missing, ref _missing, ref _missing, ref _missing);
                    //fix for no internet
                    //fix large spacing with small
                    storyRange.Find.ClearFormatting();
                    // Surrounds every no_internet_connection text with line breaks. The pass is
                    // not idempotent, since each run adds another pair around text that already
                    // has them.
                    storyRange.Find.Text = NO_NET;
                    storyRange.Find.Replacement.ClearFormatting();
                    storyRange.Find.Replacement.Text = NO_NET_SPACED;
                    storyRange.Find.Execute(ref _missing, ref _missing, ref _missing, ref _missing, ref _missing, ref _missing,
                        ref _missing, ref _missing, ref _missing, ref _missing,
                        ref oReplace, ref _missing, ref _missing, ref _missing, ref _missing);
                }
            }
            catch (System.Exception ex)
            {
                // A failure in one story stops the remaining passes and stories and is only
                // logged.
                _logger.Error("Error in content formatter", ex);
            }
        }

        /// <summary>
        /// Removes injected content from the Word document: from the first PATTERN_TO_COMPARE to
        /// the end when the separator is present, otherwise the whole document. Unlike
        /// SearchReplaceTagPT, a body without the separator is emptied rather than left alone.
        /// </summary>
        private void SearchReplaceTag(Document doc)
        {
            Range docRange = null;
            Range fmtRange = null;
            try
            {
                docRange = doc.Content;
                fmtRange = docRange.FormattedText;
                // The separator is found as a string index in the formatted text, and that index
                // is then used as the start position of a new document range.
                int index = fmtRange.Text.IndexOf(PATTERN_TO_COMPARE);
                if (index != -1)
                {
                    _logger.Info("Tags found in range");
                    docRange = doc.Range(index);
                    try
                    {
                        // If setting the range text throws, Item.Body is cut at the separator's
                        // index in the body text instead.
                        docRange.Text = "";
                    }
                    catch (System.Exception)
                    {
                        index = Item.Body.IndexOf(PATTERN_TO_COMPARE);
                        Item.Body = Item.Body.Remove(index);
                    }
                }
                else // tags not found
                {
                    //...clear doc
                    _logger.Info("Removing entire content");
                    doc.Select();
                    docRange = doc.Content;
                    //setting the .Text isn't bad since user can still type and have a good time
                    docRange.Text = string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Error on search content", ex);
            }
            finally
            {
                if (fmtRange != null)
                {
                    ComObjects.Release(fmtRange);
                    fmtRange = null;
                }

                if (docRange != null)
                {
                    ComObjects.Release(docRange);
                    docRange = null;
                }
            }
        }

        /// <summary>
        /// Forces a fixed look on the given font: 11 point Calibri in black, with italic, bold, all
        /// caps and underline switched off. Word takes 0 as false for these integer flags.
        /// </summary>
        private void SetFont(ref Font f)
        {
            f.Size = 11;
            f.Italic = 0;
            f.Bold = 0;
            f.Name = "Calibri";
            f.AllCaps = 0;
            f.ColorIndex = WdColorIndex.wdBlack;
            f.Underline = WdUnderline.wdUnderlineNone;
        }

        /// <summary>
        /// Reports whether Item.Body contains the moderator header; a failure, such as a null body,
        /// is logged and reported as not found.
        /// </summary>
        private Boolean RALSATIXModeratorContentFoundPT()
        {
            bool ret = false;
            try
            {
                if (Item.Body.IndexOf(Properties.Resources.email_body_moderator_header) != -1)
                {
                    //found
                    ret = true;
                }
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to find RALSATIX moderator content in Item.Body - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
            return ret;
        }

        /// <summary>
        /// Item.Body counterpart of UpdateUserContent with the same rule: it returns false only
        /// when an exception is caught.
        /// </summary>
        private bool UpdateUserContentPT()
        {
            bool ret = true;
            try
            {
                if (Item != null)
                {
                    if (Item.Companies == Properties.Resources.identifier_tag &&
                        Item.MeetingStatus == OlMeetingStatus.olMeeting)
                    {
                        RemoveRALSATIXModeratorContentPT();
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to update user content. {0}{1}{2}",
                    DumpVersionInfo(), Environment.NewLine, e);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds the injected block from scratch by removing everything from the first separator
        /// to the end, then appending fresh content.
        /// </summary>
        private void UpdateRALSATIXContentPT(string content, string moderatorContent)
        {
            try
            {
                ClearRALSATIXContentPT();
                InsertRALSATIXContentPT(content, moderatorContent);
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to update RALSATIX content. {0}{1}{2}",
                    DumpVersionInfo(), Environment.NewLine, e);
            }
        }

        /// <summary>
        /// Wraps SearchReplaceTagPT and logs any exception that escapes it, together with the
        /// meeting version.
        /// </summary>
        private void ClearRALSATIXContentPT()
        {
            try
            {
                SearchReplaceTagPT();
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to clear RALSATIX content from plain text body - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
        }

        /// <summary>
        /// Appends participant content, then moderator content, to the existing body; both are run
        /// through MailContentStringReplacer, and ContentFormatterPT then removes the '+' markers.
        /// For body "Hi", content "C" and moderator text "M", the body becomes "Hi", "C", a
        /// newline, "\n", the header, "\n", "M", before formatting.
        /// </summary>
        private void InsertRALSATIXContentPT(string content, string moderatorContent)
        {
            try
            {
                string outlook_part_content = MailContentStringReplacer(content) + Environment.NewLine;
                string outlook_mod_content = MailContentStringReplacer(Properties.Resources.email_body_moderator_header + System.Environment.NewLine + moderatorContent);
                string body = Item.Body;
                body = body + outlook_part_content + "\n" + outlook_mod_content;
                Item.Body = body;
                ContentFormatterPT();
            }
            catch (System.Exception e)
            {
                _logger.Error("Failed to insert in plain text body", e);
                // On failure the same content goes through ReplaceAndInsertPT, which appends it
                // again with a trailing newline after the moderator block.
                ReplaceAndInsertPT(content, moderatorContent);
            }
        }

        /// <summary>
        /// Appends the content directly after the existing body with no separating newline, then a
        /// newline, the moderator block and a trailing newline, and formats the result. Failures
        /// are only logged.
        /// </summary>
        private void ReplaceAndInsertPT(string content, string moderatorContent)
        {
            try
            {
                content = MailContentStringReplacer(content);
                string modContent = MailContentStringReplacer(Properties.Resources.email_body_moderator_header + System.Environment.NewLine + moderatorContent);
                string body = Item.Body + content + Environment.NewLine + modContent + Environment.NewLine;
                Item.Body = body;
                ContentFormatterPT();
            }
            catch (System.Exception e)
            {
                _logger.Error("Failed to replace and insert in plain text body", e);
            }
        }

        /// <summary>
        /// Item.Body form of ContentFormatter. It reads the body once, applies the same five
        /// replacements in the same order, and writes the body back once.
        /// </summary>
        private void ContentFormatterPT()
        {
            string SEPRTR_MIN = "************************************************";
            string SEPRTR_MAX = "+" + SEPRTR_MIN;
            string PATTERN = PATTERN_TO_COMPARE;
            string PATTERN_MAX = "+" + PATTERN_TO_COMPARE;
            string NO_NET = Properties.Resources.no_internet_connection;
            string NO_NET_SPACED = System.Environment.NewLine + Properties.Resources.no_internet_connection + System.Environment.NewLine;
            try
            {
                string body = Item.Body;
                //fix for text
                string findMaxSeprtr = "+" + SEPRTR_MAX;
                string findMaxPattern = "+" + PATTERN_MAX;
                //fix large separator 
                //with separator min
                body = body.Replace(findMaxSeprtr, SEPRTR_MIN);
                // The double-prefix pass must come before the single-prefix pass on the same
                // separator. "++X" becomes X here, whereas the single pass alone would leave "+X".
                body = body.Replace(findMaxPattern, PATTERN);
                //fix large spacing with small
                body = body.Replace(SEPRTR_MAX, SEPRTR_MIN);
                //for pattern
                body = body.Replace(PATTERN_MAX, PATTERN);
                //fix for no internet
                //fix large spacing with small
                body = body.Replace(NO_NET, NO_NET_SPACED);
                // The body is written only after every replacement succeeds, so a failure partway
                // through leaves Item.Body unchanged.
                Item.Body = body;
            }
            catch (System.Exception ex)
            {
                _logger.Error("Error in content formatter", ex);
            }
        }

        /// <summary>
        /// Truncates Item.Body at the first PATTERN_TO_COMPARE, dropping the separator and
        /// everything after it. For example, "Notes" followed by the separator and "X" becomes
        /// "Notes". A body without the separator is left unchanged.
        /// </summary>
        private void SearchReplaceTagPT()
        {
            try
            {
                int index = Item.Body.IndexOf(PATTERN_TO_COMPARE);
                if (index != -1)
                {
                    //found pattern
                    _logger.Info("Pattern to compare found in plain text body");
                    Item.Body = Item.Body.Remove(index);
                }
                else
                {
                    _logger.Info("Could not find pattern to compare. Leaving entire plain text content alone");
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error("Error on plain text search content", ex);
            }
        }

        /// <summary>
        /// Replaces the moderator block at the end of Item.Body and saves the item. Everything from
        /// the first moderator header onward is dropped, including text added after it, and then a
        /// newline, the header, a newline, modContent and a newline are appended. So "A" + header +
        /// "old" becomes "A", newline, header, newline, modContent, newline. Without a header, the
        /// block is appended to the whole body.
        /// </summary>
        private void InsertRALSATIXModeratorContentPT(string modContent)
        {
            try
            {
                string body = Item.Body;
                int moderatorIndex = body.IndexOf(Properties.Resources.email_body_moderator_header);
                if (moderatorIndex != -1)
                {
                    _logger.Info("Found email_body_moderator_content_divider in plain text body");
                    body = body.Remove(moderatorIndex);
                }
                else
                {
                    _logger.Info("Couldn't find moderator content");
                }
                Item.Body = body + Environment.NewLine + Properties.Resources.email_body_moderator_header + System.Environment.NewLine + modContent + Environment.NewLine;
                Item.Save();
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to add RALSATIX moderator content to word document - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
        }

        /// <summary>
        /// Drops the first moderator header and everything after it from Item.Body, and leaves a
        /// body without the header untouched. Unlike InsertRALSATIXModeratorContentPT, it does not
        /// save the item.
        /// </summary>
        private void RemoveRALSATIXModeratorContentPT()
        {
            try
            {
                string body = Item.Body;
                int moderatorIndex = body.IndexOf(Properties.Resources.email_body_moderator_header);
                if (moderatorIndex != -1)
                {
                    _logger.Info("Found email_body_moderator_content_divider in plain text body");
                    Item.Body = body.Remove(moderatorIndex);
                }
                else
                {
                    _logger.Info("Couldn't find moderator content");
                }
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to remove RALSATIX moderator content - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
        }

        /// <summary>
        /// Prepares injected text for Item.Body: "\r\n" becomes "\n", and one pass collapses double
        /// newlines, so "\n\n\n" ends as "\n\n". Each separator also gets exactly one '+' prefix,
        /// which ContentFormatterPT removes after the body is written.
        /// </summary>
        private string MailContentStringReplacer(string content)
        {
            string SEPRTR_MIN = "************************************************";
            string SEPRTR_MAX = "+" + SEPRTR_MIN;
            string PATTERN = PATTERN_TO_COMPARE;
            string PATTERN_MAX = "+" + PATTERN_TO_COMPARE;

            //find and replace
            //\r\n with \n
            content = content.Replace("\r\n", "\n");
            //\n\n with \n
            content = content.Replace("\n\n", "\n");
            // A separator that already carries a '+' becomes "++" here, and the two replacements
            // below reduce it back to one. For example, "+***" goes to "++***" and then back to
            // "+***", while a bare "***" ends as "+***".
            content = content.Replace(SEPRTR_MIN, SEPRTR_MAX);
            content = content.Replace(PATTERN, PATTERN_MAX);
            string findMaxSeprtr = "+" + SEPRTR_MAX;
            string findMaxPattern = "+" + PATTERN_MAX;
            //fix large separator 
            //with separator min
            content = content.Replace(findMaxSeprtr, SEPRTR_MAX);
            content = content.Replace(findMaxPattern, PATTERN_MAX);
            return content;
        }

        /// <summary>
        /// Returns false only for a recurring item whose RecurrenceState is not olApptMaster, that
        /// is an occurrence or an exception. Non-recurring items, series masters, and any failure
        /// to read IsRecurring count as parent objects, so callers treat them as the whole meeting.
        /// </summary>
        public static Boolean IsParentObject(AppointmentItem apptItem)
        {
            _logger.Info("Checking if this is a parent object.");
            bool ret = true;
            try
            {
                if (apptItem.IsRecurring)
                {
                    try
                    {
                        if (apptItem.RecurrenceState == OlRecurrenceState.olApptMaster)
                        {
                            _logger.Info("User Handled entire series");
                            ret = true;
                        }
                        else
                        {
                            ret = false;
                            _logger.Info("User Handled single ocuurence");
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A failure while reading RecurrenceState is logged at info level and
                        // treated as the whole series.
                        _logger.Info("User Handled entire series", e);
                        ret = true;
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.Error(e.Message, e);
            }
            _logger.InfoFormat("IsParentObject: {0}", ret);
            return ret;
        }

        /// <summary>
        /// Reads a property flag of Item through UIHelper; a null Item or any exception yields
        /// false.
        /// </summary>
        private bool GetApptItemPropertyValue(string name)
        {
            bool ret = false;
            try
            {
                AppointmentItem apptItem = Item;
                if (apptItem != null)
                {
                    ret = UIHelper.GetApptItemPropertyValue(apptItem, name);
                    apptItem = null;
                }
            }catch(System.Exception ex) {
                _logger.Error(ex.Message, ex);
            }
            return ret;
        }

        /// <summary>
        /// Builds the version text appended to error logs. It formats the version_info_dump
        /// resource with the item's meeting version property, or "not tagged" when Find returns
        /// null, and Globals.APPOINTMENT_VERSION. If any of that throws, "Empty" is returned.
        /// </summary>
        private string DumpVersionInfo()
        {
            string meetingVersion = "not tagged";
            string dumpinfo = "Empty";
            try
            {
                UserProperty versionProperty = Item.UserProperties.Find(Properties.Resources.identifier_meeting_version);
                if (versionProperty != null)
                {
                    meetingVersion = versionProperty.Value;
                }
                dumpinfo = string.Format(Properties.Resources.version_info_dump, meetingVersion, Globals.APPOINTMENT_VERSION);
                versionProperty = null;
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
            return dumpinfo;
        }
    }
}
