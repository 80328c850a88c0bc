using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;

namespace GalbeNex
{
    partial class AppointmentItemWrapper
    {
        /// <summary>
        /// Takes the inspector's appointment and listens to its events.
        /// </summary>
        protected override void Initialize()
        {
            // Item stays null when the inspector holds something other than an appointment. No
            // handlers are then attached, and Close has nothing to detach.
            Item = Inspector.CurrentItem as AppointmentItem;
            if (Item != null)
            {
                // Send is attached through ItemEvents_10_Event because AppointmentItem also has a
                // Send method of the same name. The cast picks the event.
                Item.Open += Item_Open;
                ((ItemEvents_10_Event)Item).Send += Item_Send;
                Item.Write += Item_Write;
                Item.BeforeDelete += Item_BeforeDelete;
            }
        }

        protected override void Close()
        {
            if (Item != null)
            {
                // Handlers are removed while the COM object is still referenced, before Release
                // below. Detaching after Release would need a live object.
                Item.Open -= Item_Open;
                ((ItemEvents_10_Event)Item).Send -= Item_Send;
                Item.Write -= Item_Write;
                Item.BeforeDelete -= Item_BeforeDelete;
                ComObjects.Release(Item);
                Item = null;
            }
            // _doc is only dropped here. It is set again by the next Open or Send.
            _doc = null;
        }

        /// <summary>
        /// Runs when the item is saved. The save that follows a send gives the organizer's copy
        /// (the one whose stored global id is its own) its tag back, which Item_Send took off for
        /// the request. A tagged meeting saved as cancelled is removed from the service; other
        /// changes of a tagged meeting are sent to it. Saves made while opening are left alone.
        /// </summary>
        private void Item_Write(ref bool Cancel)
        {
            _logger.Info("Running event handler for Item_Write event.");
            try
            {
                // _sent is static, so a send from any wrapper makes the next write in every
                // wrapper take this branch. Item_Open resets it.
                if (_sent)
                {
                    UserProperty globalId = Item.UserProperties.Find(Properties.Resources.identifier_ralsatix_globalID);
                    // Only the organizer's copy matches its stored global id. For any other item,
                    // _sent stays true and each save returns here until the next Item_Open.
                    if (globalId != null && (string)globalId.Value == Item.GlobalAppointmentID)
                    {
                        _sent = false;
                        Item.Companies = Properties.Resources.identifier_tag;
                    }
                    return;
                }
                // Single occurrences are not sent to the service from this handler. Untagged items
                // and saves made during Item_Open are ignored.
                if (_inOpen || Item.Companies != Properties.Resources.identifier_tag || !IsParentObject(Item))
                {
                    return;
                }
                // This is the path for a tagged meeting cancelled by the user. Item_BeforeDelete
                // deliberately leaves such items alone.
                if (Item.MeetingStatus == OlMeetingStatus.olMeetingCanceled)
                {
                    if (Delegation.IsDelegatedFolder() && Globals.currentCalendarFolder.DelegatorMapped)
                    {
                        UIHelper.RemoveDelegateMeeting(Item);
                    }
                    else
                    {
                        UIHelper.RemoveMeeting(Item, true);
                    }
                }
                else if (Item.MeetingStatus == OlMeetingStatus.olMeeting && !Item.Saved)
                {
                    // Starting at 1000 makes the user's own handler run outside delegated folders.
                    // The delegate handler can also return 1000 to pass the update on.
                    int res = 1000;
                    if (Delegation.IsDelegatedFolder() && Globals.currentCalendarFolder.DelegatorMapped)
                    {
                        res = delegateRequestHandler.MeetingUpdateRequest(Item);
                    }
                    if (res == 1000)
                    {
                        res = _meetingRequestHandler.MeetingUpdateRequest(Item);
                    }
                    // A failed update only shows a message. Cancel is not set, so Outlook still
                    // saves the item.
                    if (res != 200)
                    {
                        _logger.ErrorFormat("Error while updating meeting. Status: {0}", res);
                        UIHelper.Show(Properties.Resources.could_not_update_meeting, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
            catch (System.Exception e)
            {
                _logger.Error("Failed to handle the saving of the appointment item", e);
            }
        }

        /// <summary>
        /// Word twin of ClearRALSATIXContentPT.
        /// </summary>
        private void ClearRALSATIXContent(Document doc)
        {
            try
            {
                SearchReplaceTag(doc);
            }
            catch (System.Exception e)
            {
                _logger.ErrorFormat("Failed to clear RALSATIX content from word document - {0}. Exception : {1}",
                    DumpVersionInfo(), e);
            }
        }

        /// <summary>
        /// Cuts the document at the first moderator header. Word twin of
        /// RemoveRALSATIXModeratorContentPT.
        /// </summary>
        private void RemoveRALSATIXModeratorContent(Document doc)
        {
            Range docContent = null;
            try
            {
                docContent = doc.Content;
                // IndexOf with a string argument compares under the current culture. The index is
                // then used as a Word character position, as in SearchReplaceTag.
                int moderatorIndex = docContent.Text.IndexOf(Properties.Resources.email_body_moderator_header);
                if (moderatorIndex != -1)
                {
                    _logger.Info("Found email_body_moderator_content_divider in word document");
                    object start = moderatorIndex;
                    object end = docContent.End;
                    doc.Range(ref start, ref end).Text = "";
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
            finally
            {
                if (docContent != null)
                {
                    ComObjects.Release(docContent);
                }
            }
        }
    }
}
