/*
 * Runs the add-in's user-facing jobs through an OutlookSession, usually already signed in, and
 * checks the results on the ribbon, on the appointment items and in the meetings held by the
 * service. Schedule and Sent are the shared starting points: a meeting from the selected calendar
 * slot, optionally given a subject and an attendee and then sent. Dialogs are answered by
 * DialogAnswerer, and where a job must fail the test checks both the message shown and that the
 * service was left unchanged. Several tests change service-side data for the signed-in account
 * (billing, deletions, registry keys), and the checks are arranged so that a test depends only on
 * what it does itself.
 */
using System;
using System.Linq;
using OfficeStandIn;
using Xunit;

namespace GalbeNex.Tests
{
    /// <summary>
    /// The add-in's jobs as its user runs them: started by Outlook (the host stand-in), through
    /// the ribbon callbacks, menus and item events, against the service stand-in.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Ten o'clock, one week from today, in local time. Schedule books 10:00 to 11:00 of that
        /// day.
        /// </summary>
        private static readonly DateTime Slot = DateTime.Today.AddDays(7).AddHours(10);

        /// <summary>
        /// The service meeting ID is stored in a user property on the item. Every lookup of the
        /// service meeting goes through it.
        /// </summary>
        private static string MeetingId(AppointmentItem item) => (string)item.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value;

        /// <summary>A new meeting for the selected slot, from the calendar's split button.</summary>
        private static AppointmentItem Schedule(OutlookSession outlook)
        {
            // A slot is selected and the calendar's default split button pressed. The meeting
            // comes back as the item in the inspector that this opens.
            outlook.Host.SelectSlot(Slot, Slot.AddHours(1));
            outlook.Click("CalExplSplitBtnDefaultButton");
            return outlook.Host.Inspector.Item;
        }

        [Fact]
        public void Job01_StartUpServesTheRibbonsWrapsTheWindowsAndRunsTheUsageSession()
        {
            // Events from earlier tests stay on the shared service, so only those after this count
            // are examined.
            int before = OutlookSession.Service.Events.Count;
            using (var outlook = new OutlookSession(signIn: false))
            {
                var host = outlook.Host;
                // Before sign-in the account button reads "Sign In", and the current calendar is
                // already the default one.
                Assert.Equal("Sign In", host.Label(host.Control("buttonCalExplAccountCredentials")));
                Assert.Equal(host.Session.DefaultCalendar.EntryID, Globals.currentCalendarFolder.FolderID);
                outlook.SignIn();
                host.NewAppointment();
                // The inspector's add-meeting button is checked only after sign-in and a new
                // appointment.
                Assert.True(host.Visible(host.Control("buttonInspAddMeeting")));
            }
            // Disposing the session ends the usage session, so the last event is the end event.
            // All events must carry one session ID.
            var events = OutlookSession.Service.Events.Skip(before).ToList();
            Assert.Equal("EVT_SESSION_START", (string)events.First()["event"]);
            Assert.Equal("EVT_SESSION_END", (string)events.Last()["event"]);
            Assert.Equal("501", (string)events.Last()["data"]["enterpriseId"]);
            Assert.Single(events.Select(e => (string)e["sid"]).Distinct());
        }

        [Fact]
        public void Job02_SignInShowsTheAccountOnTheRibbon()
        {
            using (var outlook = new OutlookSession())
            {
                var host = outlook.Host;
                // Once signed in, the account button reads "Settings", the name button shows the
                // user's display name, and the decrypted stored email and Globals.userId reflect
                // the signed-in account.
                Assert.Equal("Settings", host.Label(host.Control("buttonCalExplAccountCredentials")));
                Assert.Equal("Alice Archer", host.Label(host.Control("buttonCalAccountHolderName")));
                Assert.Equal("alice@example.com", RALSATIXSettings.GetRALSATIXSettings().DecryptedEmail);
                Assert.Equal("1001", Globals.userId);
            }
        }

        [Fact]
        public void Job04_ScheduleFromTheCalendarGivesAMeetingForTheSlot()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Schedule(outlook);
                // The new item starts at the selected slot. Its body names the service meeting ID,
                // and the service meeting is owned by the signed-in user (1001, as Job02 shows).
                Assert.Equal(Slot, item.Start);
                Assert.Contains("Meeting ID: " + MeetingId(item), item.Body);
                Assert.Equal(1001L, (long)OutlookSession.Meeting(MeetingId(item))["owner"]);
            }
        }

        [Fact]
        public void Job04_AnUnpaidAccountIsToldItHasExpiredAndNoMeetingIsMade()
        {
            using (var outlook = new OutlookSession())
            {
                // The service's answer for any account a test has not paid.
                OutlookSession.Service.SetBilling(1001, "INACTIVE", false);
                // The meeting count is taken before scheduling, so an unchanged count afterwards
                // shows that no meeting was created after the expiry notice.
                int meetings = OutlookSession.Service.Meetings.Count;
                using (var person = new DialogAnswerer().Press(Properties.Resources.notify_expired, "OK").Press(Properties.Resources.launch_error, "OK"))
                {
                    outlook.Host.SelectSlot(Slot, Slot.AddHours(1));
                    outlook.Click("CalExplSplitBtnDefaultButton");
                    // The expiry notice must be the first dialog answered, before the launch
                    // error.
                    Assert.Equal(Properties.Resources.notify_expired + " -> OK", person.Answered.First());
                }
                Assert.Equal(meetings, OutlookSession.Service.Meetings.Count);
            }
        }

        [Fact]
        public void Job12_JoinOpensTheMeetingInTheDesktopApp()
        {
            using (var outlook = new OutlookSession())
            {
                Schedule(outlook);
                // Joining the meeting just scheduled goes through the meeting app.
                outlook.Click("JoinMeeting");
                Assert.StartsWith("meeting app opened: ralsatix://meeting/", outlook.Opened);

                // Without the app the launcher falls back to the browser, which Mono's shell
                // execute cannot open (README): the attempt shows as its error.
                using (var key = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(@"ralsatix\shell\open\command"))
                {
                    // The desktop app's open command is pointed at a path that doesn't exist.
                    // LaunchMeeting is then expected to throw Win32Exception.
                    key.SetValue(null, "\"/nonexistent/meeting-app\" \"%1\"");
                }
                Assert.Throws<System.ComponentModel.Win32Exception>(() => Carmel.CarmelLauncher.LaunchMeeting("1", "2", null));
            }
        }

        [Fact]
        public void Job15_AboutShowsTheVersion()
        {
            using (var outlook = new OutlookSession(signIn: false))
            using (var person = new DialogAnswerer().Press(Globals.RALSATIXSettings.AssemblyVersion, "OK"))
            {
                outlook.Click("ExplAbout");
                // The About box is found by the version text it shows, and it must be the only
                // dialog answered.
                Assert.Equal(new[] { Globals.RALSATIXSettings.AssemblyVersion + " -> OK" }, person.Answered);
            }
        }
        /// <summary>A meeting scheduled, given a subject and an attendee, and sent.</summary>
        private static AppointmentItem Sent(OutlookSession outlook, string subject)
        {
            AppointmentItem item = Schedule(outlook);
            item.Subject = subject;
            item.Recipients.Add("bob@example.com");
            // Only after the status is set to meeting does Send treat the appointment as a meeting
            // request to the attendee.
            item.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
            outlook.Host.Send();
            return item;
        }

        [Fact]
        public void Job03_SchedulingDefaultsAreSavedToTheService()
        {
            using (var outlook = new OutlookSession())
            {
                // The current mute setting is read first, so the check below expects its opposite
                // whatever earlier tests left.
                bool muted = Globals.MeetingScheduler.GetUserRoomSettings().MuteParticipantsOnEntry;
                string title = Properties.Resources.ribbon_btn_mail_scheduling_defaults_label;
                // The dialog is found by its title. The steps toggle the meet-now option, mute and
                // desktop-app join, then press OK and acknowledge the saved-settings message.
                using (new DialogAnswerer()
                    .Press(title, Resources.InfoMsg.advmopt_ralsatix_meet_now)
                    .Press(title, "Mute attendees on entry")
                    .Press(title, "Join with the desktop app")
                    .Press(title, "OK")
                    .Press(Properties.Resources.saved_user_adv_settings, "OK"))
                {
                    outlook.Click("ExplSchedulingDefaults");
                }
                // The three toggles are expected to land as the flipped mute setting,
                // UseMyMeetingId in the settings and the stored default endpoint.
                Assert.Equal(!muted, Globals.MeetingScheduler.GetUserRoomSettings().MuteParticipantsOnEntry);
                Assert.True(RALSATIXSettings.GetRALSATIXSettings().UseMyMeetingId);
                Assert.Equal("SELDANIXAPP", UIHelper.GetFromStorage("DEFAULT_ENDPOINT", false));
            }
        }

        [Fact]
        public void Job05_AMeetingIsAddedToAnAppointmentFromItsWindowOrTheCalendarMenu()
        {
            using (var outlook = new OutlookSession())
            {
                var host = outlook.Host;
                AppointmentItem item = host.NewAppointment();
                item.Subject = "Planning";
                // The inspector button adds a meeting to the open appointment, and the subject
                // appears in the body. The window then closes without saving.
                outlook.Click("InspAddMeeting");
                Assert.Contains("Meeting: Planning", item.Body);
                host.Close(false);

                // The second path saves an appointment, selects it and uses the calendar item
                // context menu ("item").
                AppointmentItem other = (AppointmentItem)host.Session.DefaultCalendar.Items.Add();
                other.Subject = "Review";
                other.Save();
                host.Explorer.AddToSelection(other);
                outlook.Click("CalContextAddRALSATIXMeeting", "item");
                Assert.Contains("Meeting: Review", other.Body);
                Assert.NotNull(OutlookSession.Meeting(MeetingId(other)));
            }
        }

        [Fact]
        public void Job06_TheTimeSlotMenuGivesANewMeetingForTheSlot()
        {
            using (var outlook = new OutlookSession())
            {
                outlook.Host.SelectSlot(Slot, Slot.AddMinutes(30));
                // The time-slot context menu ("view") schedules for the selected slot. A 30-minute
                // slot starting at 10:00 gives an item ending at 10:30.
                outlook.Click("CalContextNewRALSATIXMeeting", "view");
                AppointmentItem item = outlook.Host.Inspector.Item;
                Assert.Equal(Slot.AddMinutes(30), item.End);
                Assert.NotNull(OutlookSession.Meeting(MeetingId(item)));
            }
        }

        [Fact]
        public void Job07_MeetingOptionsGoToTheServiceWithTheMeeting()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Schedule(outlook);
                // The mute value the service currently holds is read first, so the check after
                // sending expects its opposite.
                bool muted = (bool)OutlookSession.Meeting(MeetingId(item))["advancedMeetingOptions"]["muteParticipantsOnEntry"];
                // An appointment without the personal-meeting mark is saved as a scheduled meeting.
                item.UserProperties.Find(Properties.Resources.identifier_pm_tag).Delete();
                var person = new DialogAnswerer().Press(Properties.Resources.edit_meeting, "Mute attendees on entry").Press(Properties.Resources.edit_meeting, "OK")
                    .Press(Properties.Resources.saved_user_adv_settings, "OK");
                using (person)
                {
                    outlook.Click("InspSplitBtnDefaultButton");
                }
                // The option change takes three answered steps: toggle, OK, and the saved-settings
                // acknowledgement.
                Assert.Equal(3, person.Answered.Count);
                item.Recipients.Add("bob@example.com");
                item.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                // Sending is what makes the service's mute value flip, as the check that follows
                // expects.
                outlook.Host.Send();
                Assert.Equal(!muted, (bool)OutlookSession.Meeting(MeetingId(item))["advancedMeetingOptions"]["muteParticipantsOnEntry"]);

                // A meeting the service no longer has: its new options are said not to be saved.
                item = Schedule(outlook);
                // The meeting is deleted on the service directly, so the options saved afterwards
                // target a meeting that no longer exists.
                Assert.Equal(200, Globals.MeetingScheduler.DeleteScheduledMeeting(long.Parse(MeetingId(item))));
                // The expected failure title is the resource format string with status 404 filled
                // in.
                string failed = string.Format(Properties.Resources.failed_save_user_adv_settings, 404);
                person = new DialogAnswerer().Press(Properties.Resources.edit_meeting, Resources.InfoMsg.advmopt_ralsatix_add_pcode).Press(Properties.Resources.edit_meeting, "OK")
                    .Press(Properties.Resources.saved_user_adv_settings, "OK").Press(failed, "OK");
                using (person)
                {
                    outlook.Click("InspSplitBtnDefaultButton");
                }
                Assert.Equal(failed + " -> OK", person.Answered.Last());
            }
        }

        [Fact]
        public void Job08_SendingUpdatesTheServiceOffersLargeMeetingsAndSendsTheParticipantTextOnly()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Schedule(outlook);
                item.Subject = "All hands";
                // Exactly LARGE_MEETING_THRESHOLD attendees are added. That is enough to bring up
                // the large-meeting warning, answered Yes below.
                for (int i = 0; i < Globals.LARGE_MEETING_THRESHOLD; i++)
                {
                    item.Recipients.Add("person" + i + "@example.com");
                }
                item.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                string sent = null;
                ((Microsoft.Office.Interop.Outlook.ItemEvents_10_Event)item).Send += (ref bool cancel) => sent = item.Body;
                using (var person = new DialogAnswerer().Press(Properties.Resources.enabled_large_meeting_warning, "Yes"))
                {
                    outlook.Host.Send();
                    Assert.Single(person.Answered);
                }
                var meeting = OutlookSession.Meeting(MeetingId(item));
                Assert.Equal("All hands", (string)meeting["title"]);
                Assert.True((bool)meeting["isLargeMeeting"]);
                // The sent text keeps the meeting-ID link but leaves out the moderator passcode.
                Assert.Contains("/" + MeetingId(item) + "/", sent);
                Assert.DoesNotContain("Moderator passcode", sent);
            }
        }

        [Fact]
        public void Job09_OpeningAMeetingRefreshesItsTextFromTheService()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Sent(outlook, "Standup");
                // The title is changed on the service behind the item. Displaying the item should
                // pull the new title into its body.
                var meeting = Globals.MeetingScheduler.GetScheduledMeeting(long.Parse(MeetingId(item)));
                meeting.Title = "Standup moved";
                Assert.Equal(200, Globals.MeetingScheduler.UpdateScheduledMeeting(meeting));
                item.Display();
                Assert.Contains("Meeting: Standup moved", item.Body);
                // After the refresh, none of the item's user properties is marked printable.
                Assert.DoesNotContain(item.UserProperties.Cast<UserProperty>(), p => p.Printable);
            }
        }

        [Fact]
        public void Job10_RemovingTheMeetingDeletesItOnTheService()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Schedule(outlook);
                string id = MeetingId(item);
                using (new DialogAnswerer().Press(Properties.Resources.notify_mtgcancel, "OK"))
                {
                    // Removing the meeting cancels it on the service and takes the "Meeting ID"
                    // text out of the body. The cancel notice is answered OK.
                    outlook.Click("InspRemoveMeeting");
                }
                Assert.Null(OutlookSession.Meeting(id));
                Assert.DoesNotContain("Meeting ID", item.Body);
            }
        }

        [Fact]
        public void Job11_DeletingAMeetingAppointmentDeletesTheMeeting()
        {
            using (var outlook = new OutlookSession())
            {
                AppointmentItem item = Sent(outlook, "Retro");
                string id = MeetingId(item);
                outlook.Host.Explorer.AddToSelection(item);
                // Deleting a sent meeting item leaves a cancellation to send. Sending it deletes
                // the service meeting and empties the calendar.
                outlook.Host.Delete();
                using (new DialogAnswerer().Press(Properties.Resources.notify_mtgcancel, "OK"))
                {
                    outlook.Host.Send();
                }
                Assert.Null(OutlookSession.Meeting(id));
                Assert.Empty(outlook.Host.Session.DefaultCalendar.Items.Cast<object>());
            }
        }

        [Fact]
        public void Job13_MeetNowOpensThePersonalRoomInTheDesktopApp()
        {
            using (var outlook = new OutlookSession())
            {
                // The user chose the desktop app (a browser cannot be opened under Mono).
                UIHelper.UpdateEndPointPreference("DEFAULT_ENDPOINT", "SELDANIXAPP");
                // Meet Now with the desktop app chosen opens the meeting app. It leaves the user
                // with exactly one personal meeting on the service.
                outlook.Click("CalExplStartMeeting");
                Assert.StartsWith("meeting app opened: ralsatix://meeting/", outlook.Opened);
                Assert.Single(OutlookSession.Service.Meetings, m => (long)m["owner"] == 1001 && (bool?)m["isPersonalMeeting"] == true);
            }
        }

        [Fact]
        public void Job16_ADelegatorsCalendarSchedulesAndDeletesOnHisBehalfAndAnUndelegatedOneSaysSo()
        {
            using (var outlook = new OutlookSession())
            {
                var host = outlook.Host;
                // Making the delegator's shared calendar current changes the name button to
                // "Scheduling on behalf of" the delegator.
                host.Explorer.CurrentFolder = host.Folders.First(f => f.Store.DisplayName == "Bob Baker");
                Assert.Equal("Scheduling on behalf of Bob Baker", host.Label(host.Control("buttonCalAccountHolderName")));
                AppointmentItem item;
                // A meeting sent from the delegator's calendar first asks for confirmation. The
                // service meeting then belongs to the delegator (1002).
                using (new DialogAnswerer().Press("Scheduling on behalf of Bob Baker", "OK"))
                {
                    item = Sent(outlook, "Board");
                }
                string id = MeetingId(item);
                Assert.Equal(1002L, (long)OutlookSession.Meeting(id)["owner"]);
                host.Explorer.AddToSelection(item);
                // Deleting it and sending the cancellation removes the meeting from the service
                // and empties the delegator's folder.
                host.Delete();
                using (new DialogAnswerer().Press(Properties.Resources.notify_mtgcancel, "OK"))
                {
                    host.Send();
                }
                Assert.Null(OutlookSession.Meeting(id));
                Assert.Empty(((Folder)host.Explorer.CurrentFolder).Items.Cast<object>());

                // A personal meeting item whose meeting id is gone: neither Bob's account nor
                // Alice's allows its removal, so the delete is refused and the item kept.
                AppointmentItem orphan = (AppointmentItem)((Folder)host.Explorer.CurrentFolder).Items.Add();
                // The orphan carries the identifier tag and the personal-meeting mark but no
                // meeting ID. After the refused delete, the folder still holds exactly that one
                // item.
                orphan.Companies = Properties.Resources.identifier_tag;
                orphan.UserProperties.Add(Properties.Resources.identifier_pm_tag, Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo).Value = true;
                orphan.Save();
                host.Explorer.ClearSelection();
                host.Explorer.AddToSelection(orphan);
                host.Delete();
                Assert.Single(((Folder)host.Explorer.CurrentFolder).Items.Cast<object>());

                // In a calendar whose owner hasn't delegated, the user cancels the on-behalf
                // picker and acknowledges the default message. The meeting is then made under the
                // user's own account (1001).
                host.Explorer.CurrentFolder = host.Folders.First(f => f.Store.DisplayName == "Carol Clark");
                using (new DialogAnswerer().Press("Schedule on Behalf", "Cancel").Press(Properties.Resources.caption_defaultbjn, "OK"))
                {
                    item = Schedule(outlook);
                }
                Assert.Equal(1001L, (long)OutlookSession.Meeting(MeetingId(item))["owner"]);
            }
        }

        [Fact]
        public void Job17_Outlook2007MenuHasTheCommandsAndKeepsItsPlace()
        {
            // With host version "12", the add-in serves a menu instead of ribbons. Six of its
            // buttons have captions.
            using (var outlook = new OutlookSession(signIn: false, version: "12"))
            {
                var host = outlook.Host;
                Assert.Equal(6, host.MenuButtons.Count(b => b.Caption.Length > 0));
                using (new DialogAnswerer().Press("Sign In", "Sign In", "alice@example.com", "alice-pass"))
                {
                    // The settings menu entry opens the sign-in dialog, and the credentials are
                    // typed into its text boxes.
                    host.PressMenu(Resources.InfoMsg.dropdown_settings_caption);
                }
                host.PressMenu(Resources.InfoMsg.dropdown_schedule_meeting_caption);
                Assert.NotNull(OutlookSession.Meeting(MeetingId(host.Inspector.Item)));
                // The command bar is moved to the left and the explorer closed. The saved setting
                // must then hold that position.
                host.Explorer.CommandBars.Cast<CommandBar>().Single().Position = Microsoft.Office.Core.MsoBarPosition.msoBarLeft;
                host.Explorer.Close();
                Assert.Equal((int)Microsoft.Office.Core.MsoBarPosition.msoBarLeft, Properties.Settings.Default.CommandBarPosition);
            }
        }
    }
}
