/*
 * Schedules and removes delegate meetings on Outlook appointment items, lists a user's active
 * delegators, and saves key=value preferences to a text file in the config folder. Scheduling asks
 * DelegateMeetingDataComposer to create the meeting, then fetches moderator and participant
 * content, stores both as user properties and sets the item's Companies field to a resource tag.
 * Both removal methods act only when Companies still holds that tag, and they read the stored
 * meeting id and meet-now flag back from the user properties to send the backend delete. COM
 * objects taken from Outlook are released in finally blocks or once they are no longer used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using GalbeNex.MeetingRequestHandler;

using Microsoft.Win32;
using System.Reflection;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Cryptography;
using log4net;

#pragma warning disable 219, 649
namespace GalbeNex
{
    partial class UIHelper
    {
      private static ILog _logger = LogManager.GetLogger(typeof(UIHelper));

      private static object _missing = System.Type.Missing;
      private static string PATTERN_TO_COMPARE = "-----------------------------------------------------------------------------------------------------------------------------------";
      private static object BOOKMARK_START_TAG = Properties.Resources.email_body_bkmrk_start;
      private static object BOOKMARK_END_TAG = Properties.Resources.email_body_bkmrk_end;
      private static object BOOKMARK_USER_TAG = Properties.Resources.email_body_bkmrk_user;
      private static UpdateProgressBar updateProgressBar = new UpdateProgressBar();

      /// <summary>
      /// Shows the spinner, has the composer create the meeting, and only on status 200 fetches the
      /// ICS content and stores it on the item. Any non-200 status or exception ends in an error
      /// box, and the finally block stops the spinner on every path.
      /// </summary>
      public static void ScheduleExistingDelegateMeetingItem(Outlook.AppointmentItem apptItem)
      {
        _logger.Info("Running method ScheduleExistingDelegateMeetingItem()");
        try
        {
          ShowSpinner();
          DelegateRequestHandler delegateRequestHandler = Globals.DelegateRequestHandler;
          bool scheduledMeeting = true;
          _logger.Info("Scheduling a meeting.");
          // Status 200 is the only value treated as success; the item goes by ref, so the composer
          // can change the reference this method then works with.
          int status = DelegateMeetingDataComposer.ScheduleRALSATIXMeeting(ref apptItem);
          if (status == 200)
          {
            status = 200;
            string moderatorContent = "moderator";
            string participantContent = "participant";
            // Both content variables hold placeholder text that is overwritten only when this call
            // succeeds; on failure they are never written to the item.
            status = DelegateMeetingDataComposer.GetMeetingICS(ref apptItem, ref participantContent, ref moderatorContent, ref scheduledMeeting, delegateRequestHandler);
            // On success the two strings hold the content returned for moderator and participant,
            // and only then are they written to the item.
            if (status == 200)
            {
              // AddUserProperty takes the item by ref; the two resource identifiers are the names
              // the content is stored under.
              AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorContent);
              AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantContent);
              // Add a category as a tag that the meeting was indeed scheduled by BJ
              apptItem.Companies = Properties.Resources.identifier_tag;
            }
            else
            {
              // The item keeps no content and no Companies tag, so the removal methods will later
              // report it as not one of their meetings.
              _logger.ErrorFormat("Problem retrieving RALSATIX Meeting ICS. Status:{0}", status);
              // Popup a box with appropriate error message
              UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn,
                              MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The item is released only on the path where scheduling returned 200. Setting the
            // parameter to null changes only this method's local copy, not the caller's variable.
            if (apptItem != null)
            {
              ComObjects.Release(apptItem);
              apptItem = null;
            }
          }
          else
          {
            _logger.Error("Failed to create new Appointment Item for delegator.");
            // Popup a box with appropriate error message
            UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn,
                                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
          }
        }
        catch (Exception ex)
        {
          _logger.Error("Failed to create new Appointment Item for delegator.", ex);
          // Popup a box with appropriate error message
          UIHelper.Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn,
                                        MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          StopSpinner();
        }
      }

      /// <summary>
      /// Deletes the backend meeting for a tagged appointment and, on success, clears the tag, the
      /// stored content, the sent marker and the user properties. Single occurrences of a recurring
      /// series are only logged, because they do not pass the check below.
      /// </summary>
      public static void RemoveDelegateMeeting(Outlook.AppointmentItem apptItem)
    {
      if (apptItem.Companies == Properties.Resources.identifier_tag)
      {
        _logger.Info("Removing SeldaNix meeting from this Appointment Item (RemoveDelegateMeeting).");
        // Only non-recurring items and series masters go on; an occurrence falls through to the
        // log message further down.
        if (((apptItem.IsRecurring == false) || (apptItem.IsRecurring && apptItem.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster)))
        {
          /// Retrieve the meeting id if previously fetched from the backend
          Outlook.UserProperties userProperties = null;
          Outlook.UserProperty idProp = null;
          Outlook.UserProperty pmMeetNow = null;

          // This is taken before the try, so a failure here skips the finally block and reaches
          // the caller.
          userProperties = apptItem.UserProperties;
          string mid = string.Empty;
          try
          {
            // Find returns null when the property is absent, which the next check turns into a
            // logged error and no backend call.
            idProp = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid);
            pmMeetNow = userProperties.Find(Properties.Resources.identifier_pm_tag);  // propRALSATIXMeetNow
            if ((pmMeetNow == null) || (idProp == null))
            {
              _logger.Error("RALSATIX Meeting id not found. Cannot delete delegate scheduled meeting in backend");
            }
            else
            {
              _logger.InfoFormat("propRALSATIXMeetNow = {0}", pmMeetNow.Value);
              // For an immediate meeting no delete request is sent and status stays 200, so local
              // cleanup runs anyway.
              bool immediateMeeting = Convert.ToBoolean(pmMeetNow.Value);
              mid = (string)idProp.Value;
              int status = 200;
              if (immediateMeeting == false)
              {
                // Int64.Parse throws on an id that is not numeric; the catch below then shows the
                // delete error box.
                status = Globals.DelegateRequestHandler.MeetingDeleteRequest(Int64.Parse(mid));
              }
              // A 1000 from the delegate handler triggers a second attempt with the general
              // meeting handler, using the same id.
              if (status == 1000) // ID not found worst case
              {
                status = Globals.MeetingRequestHandler.MeetingDeleteRequest(Int64.Parse(mid));
              }
              if (status == 200)
              {
                UIHelper.Show(Properties.Resources.notify_mtgcancel, Properties.Resources.caption_defaultbjn,
                              MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Clearing Companies means a later call on this item logs "not a SeldaNix meeting"
                // and does nothing else.
                apptItem.Companies = "";
                ClearRALSATIXContentPT(apptItem);
                ClearItemSent(apptItem);

                /// Remove meeting object and user properties
                ClearUserProperties(apptItem);
              }
              else
              {
                _logger.ErrorFormat("Failed to delete delegate meeting id <{0}>. Error Status: {1}", mid, status);
                // Only 401 and 403 show a message box; any other failing status is only logged.
                if (status == 401 /* Unauthorized */ || status == 403 /* Forbidden */)
                {
                  UIHelper.Show(Properties.Resources.not_authorised, Properties.Resources.caption_defaultbjn,
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
              }
            }
          }
          catch (Exception ex)
          {
            // Popup a box with appropriate error message
            UIHelper.Show(Properties.Resources.whiledelmtg_error, Properties.Resources.caption_defaultbjn,
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
            _logger.ErrorFormat("Failed to delete delegte meeting id <{0}>. Exception : {1}", mid, ex.Message);
          }
          finally
          {
            // Properties found in the collection are released first, and the collection itself
            // last.
            if (pmMeetNow != null)
            {
              ComObjects.Release(pmMeetNow);
              pmMeetNow = null;
            }
            if (idProp != null)
            {
              ComObjects.Release(idProp);
              idProp = null;
            }
            if (userProperties != null)
            {
              ComObjects.Release(userProperties);
              userProperties = null;
            }
          }
        }
        if (((apptItem.IsRecurring == true) && (apptItem.RecurrenceState != Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster)))
        {
          _logger.Info("Removing SeldaNix delegate meeting from a single occurrence is not supported. Please delete the SeldaNix content manually.");
        }
      }
      else
      {
        _logger.Info("This is not a SeldaNix meeting.");
      }
    }

    /// <summary>
    /// Follows the same steps as RemoveDelegateMeeting but calls the NoError delete requests and
    /// shows no warning for 401 or 403. On success it only clears the user properties, leaving
    /// Companies and the stored content in place.
    /// </summary>
    public static void RemoveDelegateMeetingNoError(Outlook.AppointmentItem apptItem)
    {
      if (apptItem.Companies == Properties.Resources.identifier_tag)
      {
        _logger.Info("Removing SeldaNix delegate meeting from this Appointment Item (RemoveDelegateMeetingNoError).");
        if (((apptItem.IsRecurring == false) || (apptItem.IsRecurring && apptItem.RecurrenceState == Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster)))
        {
          /// Retrieve the meeting id if previously fetched from the backend
          Outlook.UserProperties userProperties = null;
          Outlook.UserProperty idProp = null;
          Outlook.UserProperty pmMeetNow = null;

          userProperties = apptItem.UserProperties;
          string mid = string.Empty;
          try
          {
            idProp = userProperties.Find(Properties.Resources.identifier_RALSATIX_Mid);
            pmMeetNow = userProperties.Find(Properties.Resources.identifier_pm_tag);  // propRALSATIXMeetNow
            if ((pmMeetNow == null) || (idProp == null))
            {
              _logger.Error("RALSATIX Meeting id not found. Cannot delete delegate scheduled meeting in backend");
            }
            else
            {
              _logger.InfoFormat("propRALSATIXMeetNow = {0}", pmMeetNow.Value);
              bool immediateMeeting = Convert.ToBoolean(pmMeetNow.Value);
              mid = (string)idProp.Value;
              int status = 200;
              if (immediateMeeting == false)
              {
                // The handler's NoError variant is used, so the reporting of any failure is left
                // to that handler.
                status = Globals.DelegateRequestHandler.MeetingDeleteRequestNoError(Int64.Parse(mid));
              }
              if (status == 1000) // ID not found worst case
              {
                status = Globals.MeetingRequestHandler.MeetingDeleteRequestNoError(Int64.Parse(mid));
              }
              if (status == 200)
              {
                // The cancel notice is still shown here on success.
                UIHelper.Show(Properties.Resources.notify_mtgcancel, Properties.Resources.caption_defaultbjn,
                              MessageBoxButtons.OK, MessageBoxIcon.Information);

                /// Remove meeting object and user properties
                ClearUserProperties(apptItem);
              }
              else
              {
                _logger.ErrorFormat("Failed to delete delegate meeting id <{0}>. Error Status: {1}", mid, status);
              }
            }
          }
          catch (Exception ex)
          {
            // Popup a box with appropriate error message
            UIHelper.Show(Properties.Resources.whiledelmtg_error, Properties.Resources.caption_defaultbjn,
                          MessageBoxButtons.OK, MessageBoxIcon.Error);
            _logger.ErrorFormat("Failed to delete delegte meeting id <{0}>. Exception : {1}", mid, ex.Message);
          }
          finally
          {
            if (pmMeetNow != null)
            {
              ComObjects.Release(pmMeetNow);
              pmMeetNow = null;
            }
            if (idProp != null)
            {
              ComObjects.Release(idProp);
              idProp = null;
            }
            if (userProperties != null)
            {
              ComObjects.Release(userProperties);
              userProperties = null;
            }
          }
        }
        if (((apptItem.IsRecurring == true) && (apptItem.RecurrenceState != Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptMaster)))
        {
          _logger.Info("Removing SeldaNix delegate meeting from a single occurrence is not supported. Please delete the SeldaNix content manually.");
        }
      }
       else
      {
        _logger.Info("This is not a SeldaNix meeting.");
      }
    }

        /// <summary>
        /// Calls the REST service and keeps only delegators whose active flag is true. Both
        /// branches are the same except for the promptForLogin value passed to GetListOfDelegators.
        /// Returns null both when no delegator is active and when an exception occurs, so callers
        /// must check for null and never get an empty list.
        /// </summary>
        public static List<SecurePerimeter.Models.DelegatorInfo> GetListOfActiveDelegators(bool promptForLogin)
    {
      var uiHelper = new UIHelper();
      try
      {
        List<SecurePerimeter.Models.DelegatorInfo> delegators = null;
        List<SecurePerimeter.Models.DelegatorInfo> delegatorsActiveList = new List<SecurePerimeter.Models.DelegatorInfo>();
        if (promptForLogin == true)
        {
          delegators = uiHelper.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetListOfDelegators(true);
          if ((delegators != null) && (delegators.Count > 0))
          {
            // A null or empty reply leaves the active list empty, which leads to the null return
            // below.
            foreach (SecurePerimeter.Models.DelegatorInfo d in delegators)
            {
              if (d.active == true)
              {
                delegatorsActiveList.Add(d);
              }
            }
          }
        }
        else
        {
          delegators = uiHelper.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetListOfDelegators(false);
          if ((delegators != null) && (delegators.Count > 0))
          {
            foreach (SecurePerimeter.Models.DelegatorInfo d in delegators)
            {
              if (d.active == true)
              {
                delegatorsActiveList.Add(d);
              }
            }
          }
        }
        if (delegatorsActiveList.Count > 0)
        {
          // The event name and the active count, as a string, are written into the shared
          // Globals.eventData before it is queued. For example, three active delegators store "3".
          Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_USER_DELEGATORS_COUNT";
          Globals.eventData[57] = System.Convert.ToString(delegatorsActiveList.Count);
          EnqueueEvents(Globals.eventData);
          return delegatorsActiveList;
        }
        return null;
      }
      catch (Exception ex)
      {
        _logger.Error("Error in fetching active delegators' list.", ex);
        return null;
      }
    }

    /// <summary>
    /// Sets one key in UserLoginInfo.txt, adding the key if it is missing, and rewrites the whole
    /// file. Every exception is logged and never thrown, so callers cannot tell whether the write
    /// succeeded.
    /// </summary>
    public static void UpdateEndPointPreference(string identifier, string value)
    {
      try
      {
        if (File.Exists(Globals.CONFIG_FOLDER + "\\UserLoginInfo.txt"))
        {
          // Split with a count of 2 cuts only at the first '=', so "url=a=b" becomes key "url"
          // with value "a=b". Lines without '=' are dropped and gone after the rewrite. A key that
          // occurs twice makes ToDictionary throw, so the file stays unchanged and the error is
          // logged.
          var dict = File.ReadLines(Globals.CONFIG_FOLDER + "\\UserLoginInfo.txt").Select(line => line.Split(new[] { '=' }, 2)).Where(split => split.Length == 2).ToDictionary(split => split[0], split => split[1]);
          if (dict.ContainsKey(identifier))
          {
            dict[identifier] = value;
          }
          else
          {
            dict.Add(identifier, value);
          }
          // The file is rewritten in the dictionary's enumeration order, one key=value per line.
          File.WriteAllLines(Globals.CONFIG_FOLDER + "\\UserLoginInfo.txt", dict.Select(x => x.Key + "=" + x.Value).ToArray());
        }
        else
        {
            // AppendAllText creates the file with a single line and no trailing newline. The next
            // call finds the file and rewrites it through the dictionary path above.
            File.AppendAllText(Globals.CONFIG_FOLDER + "\\UserLoginInfo.txt", identifier + "=" + value);
        }
      }
      catch (Exception ex)
      {
        _logger.Error("Error in updating default endpoint preference.", ex);
      }
    }
    }
}
#pragma warning restore 219, 649
