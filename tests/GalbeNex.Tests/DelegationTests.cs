/*
 * Checks how shared calendars are mapped to service delegators, and how meetings are scheduled,
 * edited and removed on a delegator's behalf. xUnit creates a new instance for each test. The
 * constructor signs the user in against the service held by the class fixture and resets the
 * shared Globals, and Dispose clears the calendar state again, because every test reads and writes
 * the same static fields. The helpers build a shared calendar, map it by address and make it
 * current. Dialogs raised along the way are answered by DialogAnswerer.
 */
using System;
using System.IO;
using System.Linq;
using GalbeNex.SecurePerimeter;
using OfficeStandIn;
using Xunit;

namespace GalbeNex.Tests
{
    /// <summary>
    /// Alice's Outlook, where Bob (who delegated scheduling to her on the service) and Carol (who
    /// did not) share their calendars with her.
    /// </summary>
    public class DelegationTests : IClassFixture<ServiceFixture>, IDisposable
    {
        /// <summary>
        /// One service instance serves every test in the class through the fixture, so meetings and
        /// expired tokens left by one test are still on it for the next.
        /// </summary>
        private readonly MeetingService.ServiceHost service;
        /// <summary>
        /// The signed-in user's namespace. The constructor builds a new one for each test, so
        /// calendars and address-book entries added by a test don't carry over.
        /// </summary>
        private readonly NameSpace session;

        public DelegationTests(ServiceFixture fixture)
        {
            service = fixture.Service;
            // A sign-in through the dialog writes no profile.
            string settings = Globals.CONFIG_FOLDER + @"\VendorSettings.settings";
            // Every line that doesn't start with the profile key is kept in its original order.
            // This has to run before the reload below so that the reload reads the trimmed file.
            File.WriteAllLines(settings, File.ReadAllLines(settings).Where(line => !line.StartsWith("PROFILE=")).ToArray());
            Globals.RALSATIXSettings = RALSATIXSettings.GetRALSATIXSettings();
            // The REST client is built on the URL from the freshly reloaded settings. It must
            // exist before sign-in, because the token is read back from Globals.restApi right
            // after.
            Globals.RALSATIX_REST_SERVICE_URL = Globals.RALSATIXSettings.RALSATIXUrl;
            Globals.LOCALE = "en";
            Globals.restApi = new SecurePerimeterRestApi(Globals.RALSATIX_REST_SERVICE_URL);
            Globals.MeetingScheduler.SetUsernamePassword("alice@example.com", "alice-pass");
            // Sign-in must return 200, otherwise the token scope read on the next line has nothing
            // to give.
            Assert.Equal(200, Globals.MeetingScheduler.GetOAuthToken().StatusCode);
            Globals.userId = Globals.restApi.OAuthToken.Scope.User;
            // Mappings and the confirmation flag are static, and another test may have filled or
            // turned them off, so they are reset before each test.
            Globals.DelegatedCalendars.Clear();
            Globals.ShowDelegatorConfirmationDialog = true;

            // The user is an Exchange entry whose second argument has the same "/o=Example/cn="
            // form that SharedCalendar gives the sharers.
            session = new NameSpace(AddressEntry.ExchangeUser("Alice Archer", "/o=Example/cn=alice", "alice@example.com"));
            new Application(session);
            // The add-in reads the session through its _ns field.
            new ThisAddIn()._ns = session;
        }

        public void Dispose()
        {
            // A new CalendarFolderInfo discards the FolderID and Owner values that
            // BobsCalendarInUse sets, so the next test starts from no current folder.
            Globals.currentCalendarFolder = new CalendarFolderInfo();
            Globals.DelegatedCalendars.Clear();
        }

        /// <summary>
        /// Adds the owner to the session's address book and returns a "Calendar" folder in a
        /// delegate-type store named after the owner. The folder's store and the address entry are
        /// what the mapping calls look at.
        /// </summary>
        private Folder SharedCalendar(string name, string email)
        {
            AddressEntry owner = AddressEntry.ExchangeUser(name, "/o=Example/cn=" + email, email);
            session.AddressBook.Add(owner);
            return new Folder(new Store(session, name, Store.ExchangeDelegate, owner), "Calendar");
        }

        /// <summary>
        /// Passing true asks for a match by address alone. Callers use it where no dialog is
        /// expected, and it asserts success, so it is only usable for a sharer whose address the
        /// service knows.
        /// </summary>
        private DelegatedFolder MappedByAlias(Folder calendar)
        {
            DelegatedFolder folder = Delegation.GetDelegatedFolderInfo(calendar);
            Assert.True(Delegation.MatchDelegatedFolderDelegator(folder, true));
            return folder;
        }

        /// <summary>Bob's calendar, mapped by alias and made current as the ribbon does before the delegate jobs.</summary>
        private Folder BobsCalendarInUse()
        {
            Folder bobCalendar = SharedCalendar("Bob Baker", "bob@example.com");
            DelegatedFolder bob = MappedByAlias(bobCalendar);
            // Mirrors the current-folder state: the folder ID, not the owner's calendar, and the
            // delegator ID parsed from text ("1002" becomes 1002L). The delegator's token and its
            // creation time are copied onto the REST client so that delegate calls run as the
            // delegator.
            Globals.currentCalendarFolder.FolderID = bobCalendar.EntryID;
            Globals.currentCalendarFolder.Owner = false;
            Globals.currentContextDelegatorId = long.Parse(bob.DelegatorID);
            Globals.restApi.dOAuthToken = bob.DelegatorToken;
            Globals.restApi.delegatorTokenCreationTime = bob.TokenCreationTime;
            return bobCalendar;
        }

        [Fact]
        public void SharedCalendarIsMappedToTheDelegatorWhoseAddressItHas()
        {
            Folder bobCalendar = SharedCalendar("Bob Baker", "bob@example.com");
            Assert.True(Delegation.IsDelegatedFolder(bobCalendar));
            Assert.False(Delegation.IsDelegatedFolder(session.DefaultCalendar));

            DelegatedFolder bob = MappedByAlias(bobCalendar);
            Assert.Equal("Exchange", bob.ProviderInfo.ProviderID);
            Assert.Equal("bob@example.com", bob.PrimarySMTPAddress);
            // The expected values are, in order, the delegator's ID, the delegate's (the signed-in
            // user's) ID and the delegator's first name.
            Assert.Equal(new[] { "1002", "1001", "Bob" }, new[] { bob.DelegatorID, bob.DelegateID, bob.DelegatorFirstName });
            Assert.Equal(200, bob.DelegatorToken.StatusCode);
            // The mapping is cached under the folder's EntryID, and the cache holds the same
            // object that was returned.
            Assert.Same(bob, Globals.DelegatedCalendars[bobCalendar.EntryID]);

            // Carol shares her calendar but has not delegated to Alice on the service.
            DelegatedFolder carol = Delegation.GetDelegatedFolderInfo(SharedCalendar("Carol Clark", "carol@example.com"));
            // With no delegation on the service, the address match fails and DelegatorID stays
            // null instead of being filled with someone else's.
            Assert.False(Delegation.MatchDelegatedFolderDelegator(carol, true));
            Assert.Null(carol.DelegatorID);
        }

        [Fact]
        public void WithoutAMatchingAddressTheUserPicksTheDelegator()
        {
            // Bob's mailbox address is not the one he signs in to the service with.
            DelegatedFolder folder = Delegation.GetDelegatedFolderInfo(SharedCalendar("Robert Baker", "robert.baker@example.org"));
            // The silent match fails here because the mailbox address differs from the sign-in
            // address.
            Assert.False(Delegation.MatchDelegatedFolderDelegator(folder, true));

            // Passing false lets the call ask the user. Cancelling the picker gives exactly one
            // answered dialog and a false result.
            using (var person = new DialogAnswerer().Press(Properties.Resources.schedule_on_behalf_ribbon_label, "Cancel"))
            {
                Assert.False(Delegation.MatchDelegatedFolderDelegator(folder, false));
                Assert.Single(person.Answered);
            }
            // Alice's session has run out meanwhile: she signs in again before she picks.
            service.ExpireToken(Globals.restApi.OAuthToken.AccessToken);
            Globals.MeetingRequestHandler = new MeetingRequestHandler.MeetingRequestHandler();
            // Three steps in order: credentials typed into the sign-in dialog's text boxes by tab
            // order, the delegator chosen in the picker, and then OK. The count check below
            // confirms that all three ran.
            using (var person = new DialogAnswerer()
                .Press("Sign In", "Sign In", "alice@example.com", "alice-pass")
                .Press(Properties.Resources.schedule_on_behalf_ribbon_label, "Bob Baker")
                .Press(Properties.Resources.schedule_on_behalf_ribbon_label, "OK"))
            {
                Assert.True(Delegation.MatchDelegatedFolderDelegator(folder, false));
                Assert.Equal(3, person.Answered.Count);
            }
            // The pick fills in the delegator's ID, his service address (not the mailbox one) and
            // a token the service accepted.
            Assert.Equal("1002", folder.DelegatorID);
            Assert.Equal("bob@example.com", folder.DelegatorEmail);
            Assert.Equal(200, folder.DelegatorToken.StatusCode);
        }

        [Fact]
        public void SavedFolderListIsReadBackWithTheConfirmationChoice()
        {
            Folder bobCalendar = SharedCalendar("Bob Baker", "bob@example.com");
            DelegatedFolder bob = MappedByAlias(bobCalendar);
            Globals.currentCalendarFolder.FolderID = bobCalendar.EntryID;
            // The first step toggles the check box and the second closes the confirmation with OK,
            // so two answers are expected.
            using (var person = new DialogAnswerer()
                .Press("Bob Baker", "Do not show this again")
                .Press("Bob Baker", "OK"))
            {
                Delegation.DisplayDelegatorConfirmationDialog();
                Assert.Equal(2, person.Answered.Count);
            }

            // The in-memory cache and the flag are reset so that the next call can only get its
            // values from what was saved.
            Globals.DelegatedCalendars.Clear();
            Globals.ShowDelegatorConfirmationDialog = true;
            // LoadDelegatedFolders rebuilds the cache from the saved folder list.
            Delegation.LoadDelegatedFolders();

            DelegatedFolder read = Globals.DelegatedCalendars[bobCalendar.EntryID];
            // The folder is a new object read back from storage, not the cached one, yet it
            // carries the same fields and the same access token.
            Assert.NotSame(bob, read);
            Assert.Equal(new[] { "1002", "bob@example.com", "Exchange" }, new[] { read.DelegatorID, read.PrimarySMTPAddress, read.ProviderInfo.ProviderID });
            Assert.Contains("bob@example.com", read.Aliases);
            Assert.Equal(bob.DelegatorToken.AccessToken, read.DelegatorToken.AccessToken);
            // The "do not show again" choice is read back both on the folder and as the global
            // flag turned off.
            Assert.True(read.ConfirmationDialogShown);
            Assert.False(Globals.ShowDelegatorConfirmationDialog);
        }

        [Fact]
        public void DelegatorMeetingIsScheduledEditedAndDeletedAfterItsRefusedTokenIsRenewed()
        {
            Folder bobCalendar = BobsCalendarInUse();

            // Tomorrow at 09:00 local time. The meeting below runs 09:00 to 10:00.
            DateTime start = DateTime.Now.Date.AddDays(1).AddHours(9);
            using (var person = new DialogAnswerer())
            {
                // No message: an error would be shown and closed unanswered.
                UIHelper.CreateNewDelegateMeetingItem(Globals.DelegateRequestHandler, start, start.AddHours(1));
                Assert.Empty(person.Answered);
            }
            // Exactly one appointment should now be in the delegator's folder. It is marked with
            // the identifier tag in Companies and keeps the requested start.
            AppointmentItem item = bobCalendar.Items.Cast<AppointmentItem>().Single();
            Assert.Equal(Properties.Resources.identifier_tag, item.Companies);
            Assert.Equal(start, item.Start);
            string id = item.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value;
            // The service-side meeting is found by the ID stored in the item's user property, and
            // its owner must be the delegator (1002), not the signed-in user.
            Assert.Equal(1002L, (long)service.Meetings.Single(m => (string)m["id"] == id)["owner"]);
            using (var person = new DialogAnswerer())
            {
                // Bob's meeting is read with his token: no "not allowed" message.
                UIHelper.ReplaceHyperLinksToCarmel(item);
                Assert.Empty(person.Answered);
            }
            // The body now carries the meeting link.
            Assert.Contains("ralsatix://meeting/", item.Body);

            // Bob's room publishes meetings; Alice turns that off for this one.
            Func<bool> published = () => (bool)service.Meetings.Single(m => (string)m["id"] == id)["advancedMeetingOptions"]["publishMeeting"];
            Assert.True(published());
            // Steps: toggle the publish option, confirm with OK, then acknowledge the
            // saved-settings message. That is three answers.
            using (var person = new DialogAnswerer()
                .Press(Properties.Resources.edit_meeting, Resources.InfoMsg.advmopt_ralsatix_publish_meeting)
                .Press(Properties.Resources.edit_meeting, "OK")
                .Press(Properties.Resources.saved_user_adv_settings, "OK"))
            {
                UIHelper.ShowDelegateAdvancedSettingsDialog(item, true);
                Assert.Equal(3, person.Answered.Count);
            }
            Assert.False(published());

            // The delegator token in use is expired on the service, so the removal is first
            // refused and must get a new token to go through.
            string refused = Globals.restApi.dOAuthToken.AccessToken;
            service.ExpireToken(refused);
            using (var person = new DialogAnswerer().Press(Properties.Resources.notify_mtgcancel, "OK"))
            {
                UIHelper.RemoveDelegateMeeting(item);
                Assert.Single(person.Answered);
            }
            Assert.DoesNotContain(service.Meetings, m => (string)m["id"] == id);
            // After the removal the client holds a different delegator token, which shows it was
            // renewed instead of the call being dropped.
            Assert.NotEqual(refused, Globals.restApi.dOAuthToken.AccessToken);
            // Removal clears the identifier tag from the item.
            Assert.Equal("", item.Companies);

            // A meeting added to an appointment of Bob's keeps the start Alice gave it.
            Microsoft.Office.Interop.Outlook.AppointmentItem other = (AppointmentItem)bobCalendar.Items.Add();
            other.Start = start.AddDays(1);
            bool scheduled = false;
            Assert.Contains(MeetingRequestHandler.DelegateMeetingDataComposer.CreateNewDelegateRALSATIXMeeting(ref other, Globals.DelegateRequestHandler, ref scheduled), new[] { 200, 201 });
            Assert.Equal(start.AddDays(1), other.Start);
            string otherId = other.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value;
            // The service stores the start as Unix milliseconds of the item's local time, so the
            // two must agree exactly.
            Assert.Equal(new DateTimeOffset(other.Start).ToUnixTimeMilliseconds(), (long)service.Meetings.Single(m => (string)m["id"] == otherId)["start"]);
        }

        [Fact]
        public void DelegatorMeetingTheServiceNoLongerHasIsNotSavedNorMarkedPersonal()
        {
            Folder bobCalendar = BobsCalendarInUse();
            DateTime start = DateTime.Now.Date.AddDays(2).AddHours(9);
            UIHelper.CreateNewDelegateMeetingItem(Globals.DelegateRequestHandler, start, start.AddHours(1));
            AppointmentItem item = bobCalendar.Items.Cast<AppointmentItem>().Single();
            // The meeting is deleted on the service behind the item's back. The edits below then
            // hit a meeting that no longer exists.
            Assert.Equal(200, Globals.DelegateRequestHandler.MeetingDeleteRequestNoError(long.Parse(item.UserProperties.Find(Properties.Resources.identifier_RALSATIX_Mid).Value)));

            // An attendee passcode: the update fails after the options were saved on the item.
            var person = new DialogAnswerer()
                .Press(Properties.Resources.edit_meeting, Resources.InfoMsg.advmopt_ralsatix_add_pcode)
                .Press(Properties.Resources.edit_meeting, "OK")
                .Press(Properties.Resources.saved_user_adv_settings, "OK")
                .Press(Properties.Resources.launch_error, "OK");
            using (person)
            {
                UIHelper.ShowDelegateAdvancedSettingsDialog(item, true);
            }
            // Answered is read only after Dispose has joined the answering thread, so all four
            // steps, including the launch error, are already counted.
            Assert.Equal(4, person.Answered.Count);

            // An appointment without the personal-meeting mark turned personal: the switch fails and it stays scheduled.
            item.UserProperties.Find(Properties.Resources.identifier_pm_tag).Delete();
            // The expected failure title is the resource format string with status 400 filled in.
            string failed = string.Format(Properties.Resources.failed_save_user_adv_settings, 400);
            person = new DialogAnswerer()
                .Press(Properties.Resources.edit_meeting, Resources.InfoMsg.advmopt_ralsatix_meet_now)
                .Press(Properties.Resources.edit_meeting, "OK")
                .Press(Properties.Resources.mtng_notfound, "OK")
                .Press(failed, "OK");
            using (person)
            {
                UIHelper.ShowDelegateAdvancedSettingsDialog(item, true);
            }
            // The last answer must be the failure message. Together with the unchanged mark below,
            // this shows the switch to a personal meeting was not saved.
            Assert.Equal(failed + " -> OK", person.Answered.Last());
            Assert.False(UIHelper.GetApptItemPropertyValue(item, Properties.Resources.identifier_pm_tag));
        }
    }
}
