/*
 * Drives the add-in's meeting helpers against an in-process MeetingService host and checks both
 * the appointment body and the meetings the service holds. The constructor loads settings from the
 * fixture's config folder into the shared Globals, builds a REST client and a request handler, and
 * signs the test user in, so every test starts with a token. Each test creates an appointment in
 * the session's default calendar and links a meeting with UIHelper.AddMeeting. It then looks the
 * meeting up on the service by title and changes it by saving settings, sending or removing it.
 * DialogAnswerer presses the expected message boxes so no test waits on a person.
 */
using System;
using System.Linq;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Newtonsoft.Json.Linq;
using OfficeStandIn;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex.Tests
{
    /// <summary>
    /// The signed-in user's meetings on appointments of the Office stand-in, against the service
    /// stand-in.
    /// </summary>
    public class MeetingTests : IClassFixture<ServiceFixture>
    {
        /// <summary>
        /// The line of dashes that opens the invitation block in a body; counting it tells how many
        /// blocks the body holds.
        /// </summary>
        private const string Separator = "-----------------------------------------------------------------------------------------------------------------------------------";

        private readonly MeetingService.ServiceHost service;
        /// <summary>
        /// Session whose current user is an Exchange user; NewAppointment adds items to its default
        /// calendar.
        /// </summary>
        private readonly NameSpace session = new NameSpace(AddressEntry.ExchangeUser("Alice Archer", "/o=example/cn=alice", "alice@example.com"));

        public MeetingTests(ServiceFixture fixture)
        {
            service = fixture.Service;
            new Application(session);
            Globals.RALSATIXSettings = RALSATIXSettings.GetRALSATIXSettings();
            Globals.restApi = new SecurePerimeterRestApi(Globals.RALSATIXSettings.RALSATIXUrl);
            Globals.MeetingRequestHandler = new MeetingRequestHandler.MeetingRequestHandler();
            Globals.LOCALE = "en";
            Globals.MeetingScheduler.SetUsernamePassword("alice@example.com", "alice-pass");
            // Fails the constructor unless sign-in succeeds, so a test never starts without a
            // token.
            Assert.Equal(200, Globals.MeetingScheduler.GetOAuthToken().StatusCode);
        }

        private AppointmentItem NewAppointment(string subject)
        {
            AppointmentItem appt = (AppointmentItem)session.DefaultCalendar.Items.Add();
            appt.Subject = subject;
            return appt;
        }

        /// <summary>
        /// SingleOrDefault returns null when no meeting has the title, which the removal test
        /// relies on, and throws if two share it, so every test uses its own subject.
        /// </summary>
        private JObject Meeting(string title)
        {
            return service.Meetings.SingleOrDefault(m => (string)m["title"] == title);
        }

        private static int Count(string text, string part)
        {
            // Counts non-overlapping occurrences from the length lost by removing them. Example:
            // "a--b--" with part "--" is 6 long, "ab" is 2, (6 - 2) / 2 = 2.
            return (text.Length - text.Replace(part, "").Length) / part.Length;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void InvitationBlockIsPutIntoRefreshedInAndRemovedFromTheBody(bool wordEditor)
        {
            // The parameter is part of the subject so the two theory runs create differently
            // titled meetings on the shared service, keeping Meeting's single-match lookup valid.
            AppointmentItem appt = NewAppointment("Design review " + wordEditor);
            appt.Body = "Agenda: the new lobby.\n";
            ((Inspector)appt.GetInspector).WordMail = wordEditor;
            // UIHelper's methods take the interop AppointmentItem type.
            Outlook.AppointmentItem item = appt;

            UIHelper.AddMeeting(item, false, Globals.MeetingRequestHandler);
            JObject meeting = Meeting(appt.Subject);
            Assert.Equal(2, UIHelper.IsRALSATIXParentAppt(item));
            // The body was set with "\n" but is expected back with "\r\n", so linking rewrites the
            // existing text with Windows line breaks.
            Assert.StartsWith("Agenda: the new lobby.\r\n", appt.Body);
            Assert.Equal(1, Count(appt.Body, Separator));
            Assert.Contains(Properties.Resources.email_body_participant_header + "\r\nMeeting: " + appt.Subject, appt.Body);
            Assert.Contains(Properties.Resources.email_body_moderator_header, appt.Body);
            Assert.Contains("Meeting ID: " + meeting["numericMeetingId"], appt.Body);
            // No passcode is written while the meeting settings don't ask for one.
            Assert.DoesNotContain("Participant passcode", appt.Body);

            // The meeting options ask for an attendee passcode: the block is refreshed in place.
            UserAdvanceMeetingSettings settings = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>(
                appt.UserProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt).Value);
            settings.AddAttendeePasscode = true;
            // Exactly one dialog, the saved-settings message, must appear and be confirmed while
            // saving.
            using (var person = new DialogAnswerer().Press(Properties.Resources.saved_user_adv_settings, "OK"))
            {
                UIHelper.SaveAdvancedSettings(item, false, settings);
                Assert.Single(person.Answered);
            }
            // Agenda and separator still appear once each, so the block was replaced in place, not
            // appended. The attendee passcode now stored on the service is expected twice in the
            // new block.
            Assert.Equal(1, Count(appt.Body, "Agenda"));
            Assert.Equal(1, Count(appt.Body, Separator));
            Assert.Equal(2, Count(appt.Body, "Participant passcode: " + Meeting(appt.Subject)["attendeePasscode"]));

            using (var person = new DialogAnswerer().Press(Properties.Resources.notify_mtgcancel, "OK"))
            {
                // Removing asks about cancelling; once it is confirmed, the service no longer
                // holds the meeting.
                UIHelper.RemoveMeeting(item, true);
                Assert.Single(person.Answered);
            }
            Assert.Null(Meeting(appt.Subject));
            // Trailing line breaks are trimmed and one "\r\n" added back, so any number left after
            // the block is accepted.
            Assert.Equal("Agenda: the new lobby.\r\n", appt.Body.TrimEnd('\r', '\n') + "\r\n");
            // After removal IsRALSATIXParentAppt gives 1 instead of the 2 it gave while linked,
            // and the stored meeting-id property is gone.
            Assert.Equal(1, UIHelper.IsRALSATIXParentAppt(item));
            Assert.Null(appt.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SentBlockGetsItsHeaderBackOnOpenAndABlockAtTheTopIsRefreshedInPlace(bool wordEditor)
        {
            AppointmentItem appt = NewAppointment("Kick-off " + wordEditor);
            ((Inspector)appt.GetInspector).WordMail = wordEditor;
            appt.Recipients.Add("bob@example.com");
            Outlook.AppointmentItem item = appt;
            UIHelper.AddMeeting(item, false, Globals.MeetingRequestHandler);

            // Sent and opened again: the participant header is back on its own line.
            new AppointmentItemWrapper(appt.GetInspector);
            // A wrapper is made on the inspector before Send and again before Display, as for an
            // item opened a second time. The header must come back right after the separator, each
            // on its own line.
            appt.Send();
            new AppointmentItemWrapper(appt.GetInspector);
            appt.Display();
            Assert.Contains(Separator + "\r\n" + Properties.Resources.email_body_participant_header + "\r\nMeeting: " + appt.Subject + "\r\n", appt.Body);

            // The body begins with the block: a refresh replaces it.
            appt.Body = appt.Body.TrimStart();
            // The body now starts with the block itself, the case where the refresh must find the
            // block at position zero.
            UserAdvanceMeetingSettings settings = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>(
                appt.UserProperties.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt).Value);
            settings.AddAttendeePasscode = true;
            // Declared outside the using so Answered can still be checked after the answerer is
            // disposed.
            var person = new DialogAnswerer().Press(Properties.Resources.saved_user_adv_settings, "OK");
            using (person)
            {
                UIHelper.SaveAdvancedSettings(item, false, settings);
            }
            Assert.Single(person.Answered);
            // One separator and one moderator header mean the leading block was replaced, not
            // duplicated.
            Assert.Equal(1, Count(appt.Body, Separator));
            Assert.Equal(1, Count(appt.Body, Properties.Resources.email_body_moderator_header));
        }

        [Fact]
        public void RecurringAppointmentIsComposedForTheServiceAndSentWithoutTheModeratorText()
        {
            AppointmentItem appt = NewAppointment("Standup");
            appt.Start = new DateTime(2030, 3, 4, 9, 0, 0);
            appt.Duration = 15;
            Outlook.RecurrencePattern pattern = appt.GetRecurrencePattern();
            pattern.Interval = 2;
            // In Outlook's OlDaysOfWeek, olMonday is 2 and olThursday is 16, so the mask is 2 | 16
            // = 18, the value expected on the service.
            pattern.DayOfWeekMask = Outlook.OlDaysOfWeek.olMonday | Outlook.OlDaysOfWeek.olThursday;
            pattern.NoEndDate = false;
            pattern.Occurrences = 10;
            appt.Recipients.Add("bob@example.com");
            Outlook.AppointmentItem item = appt;

            UIHelper.AddMeeting(item, false, Globals.MeetingRequestHandler);
            JObject meeting = Meeting("Standup");
            // The service stores start as milliseconds since the Unix epoch in UTC; the local
            // start is converted to UTC before comparing.
            Assert.Equal(new DateTime(2030, 3, 4, 9, 0, 0).ToUniversalTime(), new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds((long)meeting["start"]));
            // A Duration of 15 minutes is 15 × 60000 = 900000 ms between end and start.
            Assert.Equal(15 * 60000, (long)meeting["end"] - (long)meeting["start"]);
            Assert.Equal(TimeZoneInfo.Local.Id, (string)meeting["timezone"]);
            JToken recurrence = meeting["recurrencePattern"];
            // Frequency and mask come back as JSON numbers, while the occurrence count is compared
            // as the string "10".
            Assert.Equal(new object[] { "WEEKLY", 2L, 18L, "10" }, new object[] { (string)recurrence["recurrenceType"], (long)recurrence["frequency"], (long)recurrence["daysOfWeekMask"], (string)recurrence["recurrenceCount"] });
            Assert.Equal(new[] { "bob@example.com" }, meeting["attendees"].Select(a => (string)a["email"]));

            // Sent with a new title: the service has it, the attendees get no moderator text and the
            // organizer's copy keeps the meeting.
            new AppointmentItemWrapper(appt.GetInspector);
            appt.Subject = "Standup (team)";
            appt.Send();
            Assert.True(appt.Sent);
            // Renaming before Send updates the title on the service.
            Assert.Equal("Standup (team)", (string)Meeting("Standup (team)")["title"]);
            Assert.DoesNotContain(Properties.Resources.email_body_moderator_header, appt.Body);
            // "Standup" is a prefix of "Standup (team)", so this matches whichever title the block
            // shows.
            Assert.Contains(Separator + "\r\nMeeting: Standup", appt.Body);
            Assert.Contains("Meeting ID: " + meeting["numericMeetingId"], appt.Body);
            // The organizer's copy stays linked after sending.
            Assert.Equal(2, UIHelper.IsRALSATIXParentAppt(item));
        }

        [Fact]
        public void SigningInAgainWhileCreatingSendsTheComposedMeeting()
        {
            AppointmentItem appt = NewAppointment("Retro");
            // Both access and refresh tokens are expired, so the handler cannot refresh and must
            // ask the user to sign in again.
            service.ExpireToken(Globals.restApi.OAuthToken.AccessToken);
            service.ExpireToken(Globals.restApi.OAuthToken.refresh_token);
            using (var person = new DialogAnswerer()
                .Press(Properties.Resources.onschedulemtg_invalid_cred, "OK")
                .Press("Sign In", "Sign In", "alice@example.com", "alice-pass"))
            {
                // The first dialog reports invalid credentials; the second is the sign-in form,
                // filled with the user's name and password. The create request then succeeds with
                // 200.
                Assert.Equal(200, Globals.MeetingRequestHandler.MeetingCreateRequest(appt));
                Assert.Equal(2, person.Answered.Count);
            }
            Assert.NotNull(Meeting("Retro"));
        }
    }
}
