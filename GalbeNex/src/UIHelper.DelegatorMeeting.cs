/*
 * Adds a video meeting to an appointment in a delegator's calendar, or opens the meeting options
 * for one already tagged. The untagged path saves the appointment, asks
 * DelegateMeetingDataComposer to create the meeting, then fetches its ICS details. It tags the
 * item, stores the moderator and participant details as user properties, writes them into the body
 * and shows the item. Each outcome posts an analytics event through Globals.eventData, with index
 * 55 marking a shared calendar. Status failures also show a launch error box.
 */
using System.Globalization;
using System.Windows.Forms;
using GalbeNex.MeetingRequestHandler;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace GalbeNex
{
    internal partial class UIHelper
    {
        /// <summary>
        /// isMeetingRALSATIXTagged chooses the branch; CreateNewDelegateMeetingItem passes false,
        /// so new items always take the creation path.
        /// </summary>
        public static void AddDelegatorMeeting(AppointmentItem apptItem, bool isMeetingRALSATIXTagged, DelegateRequestHandler meetingRequestHandler)
        {
            if (!isMeetingRALSATIXTagged)
            {
                _logger.Info("Adding RALSATIX Meeting (Delegator) to this Appointment Item.");
                try
                {
                    // The spinner stays up through both service calls and is hidden in the finally
                    // block on every path, including success after Display.
                    ShowSpinner();

                    // Starts true and is passed by ref to both composer calls, so the ICS request
                    // sees whatever the create call left in it.
                    bool scheduledMeeting = true;

                    //Store current composing meeting invitation.
                    apptItem.Save();

                    //Create New RALSATIX Meeting.
                    int status = DelegateMeetingDataComposer.CreateNewDelegateRALSATIXMeeting(ref apptItem, meetingRequestHandler, ref scheduledMeeting, apptItem.Start);
                    // Only 200 and 201 go on; any other code, such as 409, is logged, posted as an
                    // error event and shown as a launch error.
                    if (status == 200 || status == 201)
                    {
                        // These values are passed by ref, so what is stored and written to the
                        // body is whatever GetMeetingICS leaves in them.
                        int icsStatus = 200;
                        string moderatorDetails = "moderator";
                        string participantDetails = "participant";

                        //Get Meeting ICS.
                        icsStatus = DelegateMeetingDataComposer.GetMeetingICS(ref apptItem, ref participantDetails, ref moderatorDetails, ref scheduledMeeting, meetingRequestHandler);
                        // Unlike creation, the ICS step accepts only 200.
                        if (icsStatus == 200)
                        {
                            // The tag is set and saved before the user properties and body content
                            // are added.
                            apptItem.Companies = Properties.Resources.identifier_tag;
                            apptItem.Save();

                            AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_moderator_content, moderatorDetails);
                            AddUserProperty(ref apptItem, Properties.Resources.identifier_RALSATIX_participant_content, participantDetails);

                            //Add Content to Body
                            CreateRALSATIXContent(ref apptItem, moderatorDetails, participantDetails);
                            apptItem.Display();

                            if (Globals.ribbon != null)
                            {
                                Globals.ribbon.Invalidate();
                            }

                            //Analytics
                            try
                            {
                                // This block has its own catch, so a failure while reading
                                // subject, times, recurrence or attachments only logs and does not
                                // count as a scheduling error.
                                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_DELEGATE_MEETING_SCHEDULING_SUCCESS"; //Event Name
                                Globals.eventData[18] = apptItem.Subject; //Meeting Title - Index 19
                                Globals.eventData[19] = apptItem.StartUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); //Start Time - Index 20
                                Globals.eventData[20] = apptItem.EndUTC.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture); //End Time - Index 21
                                Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56

                                // The event is queued once, after the recurrence and attachment
                                // values below, because each enqueue clears eventData.
                                if (apptItem.IsRecurring)
                                {
                                    // The recurrence pattern is a COM object and is released right
                                    // after its text is read.
                                    Microsoft.Office.Interop.Outlook.RecurrencePattern rcp = null;
                                    rcp = apptItem.GetRecurrencePattern();
                                    if (rcp != null)
                                        Globals.eventData[21] = rcp.ToString(); //Recurrence Pattern - Index 22
                                    ComObjects.Release(rcp);
                                    rcp = null;
                                }
                                // The attachments collection is released on both branches, whether
                                // it is empty or not.
                                var oAtts = apptItem.Attachments;
                                if (oAtts != null && oAtts.Count > 0)
                                {
                                    Globals.eventData[22] = "true"; //Is Attachment - Index 23
                                    ComObjects.Release(oAtts);
                                    oAtts = null;
                                }
                                else
                                {
                                    // Index 22 is set to null when there are no attachments,
                                    // rather than left as it was.
                                    Globals.eventData[22] = null;
                                    if (oAtts != null)
                                    {
                                        ComObjects.Release(oAtts);
                                        oAtts = null;
                                    }
                                }

                                EnqueueEvents(Globals.eventData);
                            }
                            catch (Exception ex)
                            {
                                _logger.Error("Error in getting details to post analytics event.", ex);
                            }
                        }
                        else
                        {
                            _logger.ErrorFormat("Problem in retrieving RALSATIX Meeting ICS. Status:{0}", icsStatus);
                            
                            //Analytics
                            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                            Globals.eventData[16] = icsStatus.ToString(); //Error Status - Index 17
                            Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                            EnqueueEvents(Globals.eventData);

                            // Both status failures post an error event and show the same
                            // launch_error message box.
                            Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        _logger.ErrorFormat("RALSATIX Meeting cannot be created. Status:{0}", status);
                        //Analytics
                        Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                        Globals.eventData[16] = status.ToString(); //Error Status - Index 17
                        Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                        EnqueueEvents(Globals.eventData);
                        Show(Properties.Resources.launch_error, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    // An exception during creation is logged and posted with its message in the
                    // status slot (index 16), but no message box is shown.
                    _logger.Error("Failed to add delegator RALSATIX Meeting.", ex);

                    //Analytics
                    Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_DELEGATE_MEETING_SCHEDULING_ERROR"; //Event Name
                    Globals.eventData[16] = ex.Message; //Error Status - Index 17
                    Globals.eventData[55] = "true"; //Is Shared Calendar - Index 56
                    EnqueueEvents(Globals.eventData);
                }
                finally
                {
                    // Hiding the spinner here covers success, both status failures and exceptions.
                    StopSpinner();
                }
            }
            else
            {
                // A tagged meeting skips the service calls and the spinner and opens
                // ShowDelegateAdvancedSettingsDialog for the existing appointment.
                _logger.Info("Already a RALSATIX meeting. Launching Edit Meeting Window.");
                //Display AdvancedSettings Dialog
                ShowDelegateAdvancedSettingsDialog(apptItem, isMeetingRALSATIXTagged);
            }
        }
    }
}
