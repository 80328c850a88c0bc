/*
 * Runs the meeting request handler against a local meeting service, which is started once from
 * data.json and shared by every test in the class. Before each test, the constructor gives it its
 * own temporary config folder and signs in as alice through the settings dialog, with the dialogs
 * answered by a DialogAnswerer. The token test then expires both of alice's tokens, so that
 * fetching mail content has to pass through the refused and the accepted sign-in dialogs.
 */
using System;
using System.IO;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using MeetingService;
using Xunit;
using Handler = GalbeNex.MeetingRequestHandler.MeetingRequestHandler;

namespace GalbeNex.Tests
{
    public class AccountDialogTests
    {
        private static readonly ServiceHost Service = new ServiceHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
        private static readonly string Url = Service.Start(0);

        private readonly Handler handler = new Handler();

        public AccountDialogTests()
        {
            // The service and Url are static, so a new folder per test keeps what one test stores
            // in the config folder out of the next.
            Globals.CONFIG_FOLDER = Path.Combine(Path.GetTempPath(), "galbenex-" + Guid.NewGuid().ToString("N"));
            Globals.RALSATIXSettings = new RALSATIXSettings { RALSATIXUrl = Url };
            Globals.restApi = new SecurePerimeterRestApi(Url);
            // The account settings dialog, answered as alice.
            using (var person = new DialogAnswerer().Press("Sign In", "Sign In", "alice@example.com", "alice-pass"))
            {
                UIHelper.ShowSettingsDialog(handler);
                Assert.Equal(new[] { "Sign In -> Sign In" }, person.Answered);
            }
            Assert.Equal("alice@example.com", RALSATIXSettings.GetRALSATIXSettings().DecryptedEmail);
            Assert.Equal("Alice Archer", UIHelper.GetFromStorage("LOGIN_NAME", true));
        }

        [Fact]
        public void RefusedTokenAsksToSignInAgainAndRetriesOnce()
        {
            ScheduledMeeting meeting = Globals.MeetingScheduler.CreateScheduledMeeting(new ScheduledMeeting { Title = "Weekly sync" });
            // With both the access and the refresh token expired, the call below is expected to
            // show the invalid-credentials notice and then the sign-in dialog.
            Service.ExpireToken(Globals.restApi.OAuthToken.AccessToken);
            Service.ExpireToken(Globals.restApi.OAuthToken.refresh_token);

            // Content goes in as "participant" and comes back through ref as the mail text that is
            // checked for the title below.
            string content = "participant";
            using (var person = new DialogAnswerer()
                .Press(Properties.Resources.onread_invalid_cred, "OK")
                .Press("Sign In", "Sign In", "alice@example.com", "wrong")
                .Press(Properties.Resources.notify_invalid_creds, "OK")
                .Press("Sign In", "Sign In", "alice@example.com", "alice-pass"))
            {
                Assert.Equal(200, handler.GetMailContent(long.Parse(meeting.Id), ref content, true));
                // Four answers: the notice, the wrong password, the invalid-credentials message
                // and the correct sign-in; any further dialog would change this count.
                Assert.Equal(4, person.Answered.Count);
            }
            Assert.Contains("Weekly sync", content);

            // Closing the sign-in dialog reads as 405, which the open handler waits for.
            using (var person = new DialogAnswerer().Press("Sign In", "Cancel"))
            {
                Assert.Equal(405, handler.ValidateCredentials());
            }
        }
    }
}
