/*
 * Tests the REST layer, namely MeetingScheduler, DelegateScheduler and SecurePerimeterRestApi,
 * against an in-process MeetingService host. The file also defines ServiceFixture, which
 * MeetingTests uses too. The fixture starts the host, sets billing for account 1001 and writes a
 * fresh config folder whose VendorSettings.settings holds the encrypted email, password, profile
 * and service URL. Each test class's constructor then loads those settings into Globals and builds
 * a new client on the stored URL. Tests sign in, then drive meeting create, read, update and
 * delete, token refresh after the service expires tokens, and delegator tokens, all through shared
 * Globals state.
 */
using System;
using System.IO;
using System.Linq;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Xunit;

namespace GalbeNex.Tests
{
    /// <summary>
    /// The meeting-service stand-in, started in-process on a free port for the tests of this file.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public readonly MeetingService.ServiceHost Service;

        public ServiceFixture()
        {
            Service = new MeetingService.ServiceHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
            // Port 0 is passed, and the URL the host reports is the one written to the settings,
            // so clients reach whatever port it bound.
            string url = Service.Start(0);
            // The service answers every account unpaid; alice's is paid, with large meetings.
            Service.SetBilling(1001, "ACTIVE", true);
            // A new GUID-named folder per fixture, so settings and stored tokens from another run
            // are never read.
            Globals.CONFIG_FOLDER = Path.Combine(Path.GetTempPath(), "galbenex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Globals.CONFIG_FOLDER);
            // Every value is encrypted with Globals.ENCRYPTION_PASSWORD, so GetRALSATIXSettings
            // can read them back.
            File.WriteAllLines(Globals.CONFIG_FOLDER + @"\VendorSettings.settings", new[]
            {
                "EMAIL=" + Encryption.Encrypt("alice@example.com", Globals.ENCRYPTION_PASSWORD),
                "PASSWORD=" + Encryption.Encrypt("alice-pass", Globals.ENCRYPTION_PASSWORD),
                "PROFILE=" + Encryption.Encrypt("PASSWORD", Globals.ENCRYPTION_PASSWORD),
                "RALSATIXURL=" + Encryption.Encrypt(url, Globals.ENCRYPTION_PASSWORD),
            });
        }

        public void Dispose()
        {
            Service.Stop();
        }
    }

    public class RestClientTests : IClassFixture<ServiceFixture>
    {
        private readonly MeetingService.ServiceHost service;

        public RestClientTests(ServiceFixture fixture)
        {
            service = fixture.Service;
            Globals.RALSATIXSettings = RALSATIXSettings.GetRALSATIXSettings();
            // A new client per test class discards tokens left by earlier tests.
            Globals.restApi = new SecurePerimeterRestApi(Globals.RALSATIXSettings.RALSATIXUrl);
        }

        /// <summary>
        /// Signs in as the stored email with the given password and returns the token request's
        /// HTTP status.
        /// </summary>
        private static int SignIn(string password)
        {
            Globals.MeetingScheduler.SetUsernamePassword(Globals.RALSATIXSettings.DecryptedEmail, password);
            return Globals.MeetingScheduler.GetOAuthToken().StatusCode;
        }

        [Fact]
        public void SignInWithTheStoredPasswordKeepsTheTokenAndAWrongOneIsRefused()
        {
            Assert.Equal(401, SignIn("not-alice-pass"));
            // A refused sign-in leaves no token on the client.
            Assert.Null(Globals.restApi.OAuthToken);

            Assert.Equal(200, SignIn(Globals.RALSATIXSettings.DecryptedPassword));
            // LoadAccessToken gives a key=value line; the part after the first '=' is the stored
            // token JSON.
            var stored = JsonDataHelper.Deserialize<SecurePerimeter.Models.OAuth.OAuthResponse>(Globals.RALSATIXSettings.LoadAccessToken().Split('=')[1]);
            Assert.Equal(Globals.restApi.OAuthToken.AccessToken, stored.AccessToken);
            // The token's scope names account 1001, the one the fixture marked as paid.
            Assert.Equal("1001", stored.Scope.User);
            // The sign-in asked for a refresh token, and it is kept with the token.
            Assert.NotNull(stored.refresh_token);
        }

        [Fact]
        public void MeetingIsCreatedReadUpdatedAndDeleted()
        {
            Assert.Equal(200, SignIn("alice-pass"));
            var meeting = new ScheduledMeeting { Title = "Budget review", StartTime = 1700000000000, EndTime = 1700003600000, Timezone = "UTC", AddAttendeePasscode = true };

            ScheduledMeeting created = Globals.MeetingScheduler.CreateScheduledMeeting(meeting);
            // The service may answer a create with 200 or 201.
            Assert.Contains(created.StatusCode, new[] { 200, 201 });
            long id = long.Parse(created.Id);
            Assert.Equal("Budget review", Globals.MeetingScheduler.GetScheduledMeeting(id).Title);

            created.Title = "Budget review (moved)";
            // The object returned by create is updated, carrying the service's id.
            Assert.Equal(200, Globals.MeetingScheduler.UpdateScheduledMeeting(created));
            ScheduledMeetingEmail email = Globals.MeetingScheduler.GetScheduledMeetingEmail(id, "en");
            Assert.Equal(200, email.StatusCode);
            Assert.Contains("Budget review (moved)", email.Participant.Update.Ics);
            // The passcode generated because AddAttendeePasscode was set appears in the
            // participant update invitation.
            Assert.Contains(created.AttendeePasscode, email.Participant.Update.Ics);

            Assert.Equal(200, Globals.MeetingScheduler.DeleteScheduledMeeting(id));
            // After deletion both a read and a second delete give 404.
            Assert.Equal(404, Globals.MeetingScheduler.GetScheduledMeeting(id).StatusCode);
            Assert.Equal(404, Globals.MeetingScheduler.DeleteScheduledMeeting(id));
        }

        [Fact]
        public void DelegateSchedulerFetchesANewDelegatorTokenWhenItIsMissingExpiredOrRefused()
        {
            Assert.Equal(200, SignIn("alice-pass"));
            // The user has exactly one delegator, account 1002, which the DelegateScheduler below
            // acts for.
            Assert.Equal(1002, Globals.restApi.GetListOfDelegators(false).Single().delegator.id);
            var bob = new DelegateScheduler("1002");

            // No token yet: the first call fails, the token is fetched, the call repeated.
            DelegateScheduledMeeting created = bob.CreateScheduledMeeting(new DelegateScheduledMeeting { Title = "For Bob", StartTime = 1700000000000, EndTime = 1700003600000, Timezone = "UTC" });
            Assert.Contains(created.StatusCode, new[] { 200, 201 });
            long id = long.Parse(created.Id);
            // The token's scope names Bob's partition and Alice as his delegate.
            Assert.Equal("Example Enterprise", Globals.restApi.dOAuthToken.Scope.Partition.Name);
            Assert.Equal("1001", Globals.restApi.dOAuthToken.Scope.Delegate.Id);

            string refused = Globals.restApi.dOAuthToken.AccessToken;
            // After the service refuses the delegator token, the next call still succeeds with a
            // different token.
            service.ExpireToken(refused);
            Assert.Equal(200, bob.GetDelegatorScheduledMeetingEmail(id, "en").StatusCode);
            Assert.NotEqual(refused, Globals.restApi.dOAuthToken.AccessToken);

            string runOut = Globals.restApi.dOAuthToken.AccessToken;
            // Moving the creation time back a day makes the test expect a new delegator token
            // before the delete.
            Globals.restApi.delegatorTokenCreationTime = DateTime.Now.AddDays(-1);
            Assert.Equal(200, bob.DeleteDelegateScheduledMeeting(id));
            Assert.NotEqual(runOut, Globals.restApi.dOAuthToken.AccessToken);

            // Carol never delegated to Alice: no token, and the refusal comes back as 1000.
            Globals.restApi.dOAuthToken = null;
            Assert.Equal(1000, new DelegateScheduler("1003").CreateScheduledMeeting(new DelegateScheduledMeeting { Title = "For Carol" }).StatusCode);
        }

        [Fact]
        public void MeetingSchedulerRefreshesARefusedTokenAndReturns401WhenThatFailsToo()
        {
            Assert.Equal(200, SignIn("alice-pass"));
            service.ExpireToken(Globals.restApi.OAuthToken.AccessToken);
            // With only the access token expired, the refresh token still gets a new one and the
            // call succeeds.
            Assert.Equal(200, Globals.MeetingScheduler.GetPersonalMeeting().StatusCode);

            service.ExpireToken(Globals.restApi.OAuthToken.AccessToken);
            service.ExpireToken(Globals.restApi.OAuthToken.refresh_token);
            // With both tokens expired the scheduler cannot recover and reports 401.
            Assert.Equal(401, Globals.MeetingScheduler.GetPersonalMeeting().StatusCode);

            // What MeetingRequestHandler does on 401: sign in again, then one more try.
            Assert.Equal(200, SignIn("alice-pass"));
            ScheduledMeeting personal = Globals.MeetingScheduler.GetPersonalMeeting();
            Assert.Equal(200, personal.StatusCode);
            Assert.True(personal.IsPersonalMeeting);
        }
    }
}
