/*
 * Turns an existing Outlook appointment into a scheduled meeting through MeetingDataComposer, with
 * a spinner shown throughout. If the handler's room settings exist, the item is scheduled,
 * moderator and participant content are fetched, stored as user properties, and the item is
 * tagged. Any status other than 200, or any exception, is logged and shown in an error dialog.
 */
using System;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using outlook=Microsoft.Office.Interop.Outlook;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;
using System.Net.NetworkInformation;
using System.DirectoryServices;


namespace GalbeNex
{
    internal partial class UIHelper
    {
        #region Single Meeting

        /// <summary>
        /// Once room settings are found, the item is passed to ComObjects.Release whatever the
        /// scheduling outcome, so callers should not keep using it afterwards.
        /// </summary>
        public static void ScheduleExistingMeetingItem(outlook.AppointmentItem apptItem)
        {
            try
            {
                ShowSpinner();
                MeetingRequestHandler.MeetingRequestHandler handler = Globals.MeetingRequestHandler;
                if (MeetingRequestHandler.MeetingDataComposer.GetUserRoomSettings(handler) != null)
                {
                  _logger.Info("Updating personal meeting item to scheduled meeting item");


                  bool scheduledMeeting = true;

                  // 200 is the only status treated as success, and ICS content is requested only
                  // after scheduling succeeds.
                  var scheduleResult = MeetingRequestHandler.MeetingDataComposer.ScheduleRALSATIXMeeting(ref apptItem);
                  if (scheduleResult == 200)
                  {
                      var result = 200;
                      // The two content strings are passed by ref with these initial values, and
                      // GetMeetingICS may replace them with the text stored below.
                      var moderatorContent = "moderator";
                      var participantContent = "participant";
                      result = MeetingRequestHandler.MeetingDataComposer.GetMeetingICS(ref apptItem, ref moderatorContent, ref participantContent, ref scheduledMeeting, handler);

                      if (result == 200)
                      {
                          AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorContent);
                          AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantContent);
                          // Setting Companies to the resource tag marks the item alongside the two
                          // user properties.
                          apptItem.Companies = Properties.Resources.identifier_tag; // Tag
                      }
                      else
                      {
                          _logger.ErrorFormat("Problem retrieving RALSATIX Meeting ICS. Status:{0}", result);
                          UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                      }
                  }

                  else
                  {
                      _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", scheduleResult);
                      UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                  }

                    // This runs after both the success and failure branches, but setting the
                    // parameter to null leaves the caller's own reference untouched.
                    if (apptItem != null)
                    {
                        ComObjects.Release(apptItem);
                        apptItem = null;
                    }
                }
                else
                {
                    // This is reached when GetUserRoomSettings returns null, so nothing is
                    // scheduled and the item is not released.
                    _logger.Error("Failed to create new appointment item");
                    UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to create new appointment item", ex);
                UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // This runs on every path, including exceptions, so the spinner is always stopped.
                StopSpinner();
            }
        }

        #endregion
    }
}
