using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

using log4net;

using GalbeNex.MeetingRequestHandler;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models;
using DelegatorInfo = GalbeNex.SecurePerimeter.Models.DelegatorInfo;
using GalbeNex.SecurePerimeter.Models.Oauth;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;

using Newtonsoft.Json.Linq;

namespace GalbeNex
{
    /// <summary>
    /// Nearly every member is static. The only instance state is the REST client pair below, so the
    /// static mapping methods create a throwaway Delegation whenever they need to request a
    /// delegator token.
    /// </summary>
    public class Delegation
    {
        /// <summary>
        /// Base URI passed to the most recent RestApi call, or the global REST service URL when
        /// that argument was blank.
        /// </summary>
        private String _apiServerUri;
        /// <summary>
        /// Client built by the latest RestApi call. After a token request, the mapping methods read
        /// delegatorTokenCreationTime from this field, so the request and the read must go through
        /// the same Delegation instance with no other RestApi call in between.
        /// </summary>
        private SecurePerimeterRestApi _restApi;

        // Exchange MAPI Properties and Provider GUIDs
        private const String PR_ACCESS = "http://schemas.microsoft.com/mapi/proptag/0x0FF40003";
        /// <summary>
        /// MAPI property tags are given as proptag schema strings because
        /// PropertyAccessor.GetProperty takes that form; the trailing four hex digits carry the
        /// property type (for example 0003 for a 32-bit integer, 0102 for binary, 001F for a
        /// Unicode string).
        /// </summary>
        private const String PR_ACCESS_LEVEL = "http://schemas.microsoft.com/mapi/proptag/0x0FF70003";
        private const String PR_ATTR_READONLY = "http://schemas.microsoft.com/mapi/proptag/0x10F6000B";
        private const String PR_STORE_ID = "http://schemas.microsoft.com/mapi/proptag/0x0FFB0102";
        private const String PR_MDB_PROVIDER = "http://schemas.microsoft.com/mapi/proptag/0x34140102";
        /// <summary>
        /// Provider GUIDs are written as upper-case hex with no braces or dashes because they are
        /// compared with plain == against the output of MDBProviderToString, which upper-cases the
        /// hex text that BinaryToString returns. A constant in any other format would never match.
        /// </summary>
        private const String pbExchangeProviderPrimaryUserGuid = "5494A1C0297F101BA58708002B2A2517";
        private const String pbExchangeProviderDelegateGuid = "9EB4770074E411CE8C5E00AA004254E2";
        private const String pbExchangeProviderPublicGuid = "78B2FA70AFF711CD9BC800AA002FC45A";
        private const String MSPST_UID_PROVIDER = "4E495441F9BFB80100AA0037D96E0000";
        private const String GoogleAppsSyncProvider = "31B5F0302234834F9C7DD9C7CC52A0CC";
        private const String IMAP4Provider = "E92FEB759650448683B87DE522AA4948 ";
        private const String PR_MAILBOX_OWNER_NAME_W = "http://schemas.microsoft.com/mapi/proptag/0x661C001F";
        /// <summary>
        /// Access bits tested against the PR_ACCESS value with a bitwise AND; several can be set at
        /// once.
        /// </summary>
        private const Int32 MAPI_MODIFY = 0x00000001;
        private const String PR_EMS_AB_PROXY_ADDRESSES = "http://schemas.microsoft.com/mapi/proptag/0x800F101F";
        /// <summary>
        /// Worked example: a PR_ACCESS value of 0x13 is 0x10 | 0x02 | 0x01, so it grants
        /// create-contents, read and modify, but not delete (0x04) and not create-hierarchy (0x08).
        /// </summary>
        private const Int32 MAPI_ACCESS_CREATE_ASSOCIATED = 0x00000020;
        private const Int32 MAPI_ACCESS_CREATE_CONTENTS = 0x00000010;
        private const Int32 MAPI_ACCESS_CREATE_HIERARCHY = 0x00000008;
        private const Int32 MAPI_ACCESS_DELETE = 0x00000004;
        private const Int32 MAPI_ACCESS_MODIFY = 0x00000001;
        private const Int32 MAPI_ACCESS_READ = 0x00000002;

        // Sharing Provider MAPI Properties and Provider GUIDs
        private const String SHARING_MESSAGE_MESSAGECLASS = "IPM.Sharing.Binding.In";
        /// <summary>
        /// Named properties read from the hidden sharing binding item that
        /// GetSharedCalendarProviderInfo fetches by message class: the remote and local names of
        /// the shared calendar.
        /// </summary>
        private const String SharingRemoteName = "http://schemas.microsoft.com/mapi/id/{00062040-0000-0000-C000-000000000046}/8A05001F";
        private const String SharingLocalName = "http://schemas.microsoft.com/mapi/id/{00062040-0000-0000-C000-000000000046}/8A0F001F";
        /// <summary>
        /// Read from the same binding item, where GetSharedCalendarProviderInfo expects this
        /// property to hold one of the braced provider GUID strings below rather than a person's
        /// name.
        /// </summary>
        private const String PR_SENDER_NAME_W = "http://schemas.microsoft.com/mapi/proptag/0x0C1A001F";
        /// <summary>
        /// Braced GUID strings are compared exactly, braces included, both with the
        /// PR_SENDER_NAME_W value and with SharingProvider.ProviderGuid in GetPSTFileOwner.
        /// </summary>
        private const String PROVIDER_SHAREPOINT_GUID = "{0006F0AD-0000-0000-C000-000000000046}";
        private const String PROVIDER_WEBCAL_GUID = "{0006F0AC-0000-0000-C000-000000000046}";
        private const String PROVIDER_ICAL_GUID = "{0006F0BC-0000-0000-C000-000000000046}";
        private const String PROVIDER_PUBCAL_GUID = "{0006F0BD-0000-0000-C000-000000000046}";
        /// <summary>
        /// Same text as MSPST_UID_PROVIDER, so a folder tagged with PROVIDER_PST_GUID passes the
        /// MSPST_UID_PROVIDER checks in GetPSTFileOwner and GetPSTFileOwnerAsAddressEntry.
        /// </summary>
        private const String PROVIDER_PST_GUID = "4E495441F9BFB80100AA0037D96E0000";
        /// <summary>
        /// Values stored in SharingProvider.ProviderID; GetDelegatedFolderInfo picks its
        /// owner-lookup branch by comparing against these.
        /// </summary>
        private const String PROVIDER_SHAREPOINT_ID = "SharePoint";
        private const String PROVIDER_WEBCAL_ID = "WebCal";
        private const String PROVIDER_ICAL_ID = "ICal";
        private const String PROVIDER_PUBCAL_ID = "PubCal";
        private const String PROVIDER_EXCHANGE_ID = "Exchange";
        private const String PROVIDER_PST_ID = "PST File";
        private const String SharingProviderName = "http://schemas.microsoft.com/mapi/id/{00062040-0000-0000-C000-000000000046}/8A02001F";
        /// <summary>
        /// Display names stored in SharingProvider.ProviderName for the shared and file-based
        /// provider kinds.
        /// </summary>
        private const String PROVIDER_SHAREPOINT_NAME = "SharePoint";
        private const String PROVIDER_WEBCAL_NAME = "Internet Calendar Subscriptions";
        private const String PROVIDER_ICAL_NAME = "Internet Calendars";
        private const String PROVIDER_PUBCAL_NAME = "Published Calendars";
        private const String PROVIDER_PST_NAME = "PST File";
        private const String PROVIDER_GOOGLE_APPS_SYNC_NAME = "Google Apps Sync";
        private const String PROVIDER_GOOGLE_APPS_SYNC_ID = "GoogleCal";
        /// <summary>
        /// Stored as ProviderGuid for Google Apps Sync folders. It is not hex, but it is non-empty,
        /// which is all the ProviderGuid check before caching a mapped folder requires.
        /// </summary>
        private const String GOOGLE_APPS_SYNC_PROVIDER = "gsync.dll";

        /// <summary>
        /// One logger shared by all static and instance members.
        /// </summary>
        private static ILog _logger = LogManager.GetLogger(typeof(Delegation));
        private static object _missing = Type.Missing;

        DelegateRequestHandler delegateRequestHandler = Globals.DelegateRequestHandler;

        /// <summary>
        /// Returns a new REST client aimed at apiServerUri, or at the global service URL when the
        /// argument is null, empty or whitespace. For the SAML and PASSWORD profiles, the stored
        /// access token is attached to the client before it is returned. The client is also kept in
        /// _restApi, and callers read token metadata from there.
        /// </summary>
        public SecurePerimeterRestApi RestApi(String apiServerUri)
        {
            if (String.IsNullOrWhiteSpace(apiServerUri))
            {
                _apiServerUri = Globals.RALSATIX_REST_SERVICE_URL;
            }
            else
            {
                _apiServerUri = apiServerUri;
            }

            // A fresh client on every call replaces the one from any earlier call, so token
            // metadata from a previous request is no longer reachable through _restApi.
            _restApi = new SecurePerimeterRestApi(_apiServerUri);

            // Profile names are compared exactly and case-sensitively; any other profile gets a
            // client with no OAuth token attached.
            if ((Globals.RALSATIXSettings.Profile == "SAML") || (Globals.RALSATIXSettings.Profile == "PASSWORD"))
            {
                // The stored token text is expected as "key=json". Everything after the first '='
                // is deserialized, so a value with no '=' throws IndexOutOfRange here.
                OAuthResponse oauthResp = JsonDataHelper.Deserialize<OAuthResponse>(Globals.RALSATIXSettings.LoadAccessToken().Split(new char[] { '=' }, 2)[1]);
                // A deserialization failure, or a missing '=', throws out of this method: RestApi
                // has no try block, so its callers' handlers decide what happens.
                _restApi.OAuthToken = oauthResp;
            }

            return _restApi;
        }

        // Folder Delegation Style Oct 2014 (Folder = Room Calendar = Equipment Calendar)
        public static Boolean IsDelegatedFolder()
        {
            // Decides from cached state only, with no Outlook call: the current calendar folder
            // counts as delegated when it has a folder ID and its Owner flag is false. If
            // Globals.currentCalendarFolder is null, the resulting exception is logged and false
            // is returned.
            Boolean delegated = false;

            try
            {
                // An empty FolderID means no folder is being tracked, so the result is false even
                // when Owner is false.
                if (!String.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID) && !Globals.currentCalendarFolder.Owner)
                {
                    delegated = true;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                delegated = false;
            }

            _logger.InfoFormat("IsDelegatedFolder: {0}", delegated);

            return delegated;
        }

        /// <summary>
        /// Resolves the owner of the folder's store as an AddressEntry and reports delegated when
        /// that owner is not the current user. When the owner can't be resolved (an unrecognised
        /// provider, or a failed lookup), the result stays false, so the folder is treated as the
        /// user's own.
        /// </summary>
        public static Boolean IsDelegatedFolder(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            Boolean delegated = false;

            try
            {
                Microsoft.Office.Interop.Outlook.AddressEntry owner = GetStoreOwnerAsAddressEntry(fol);
                if (owner != null)
                {
                    delegated = !(DoesCurrentUserOwnFolder(owner));
                    // GetStoreOwnerAsAddressEntry hands back a reference that this method owns, so
                    // it is released here after the comparison.
                    ComObjects.Release(owner);
                    owner = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return delegated;
        }

        /// <summary>
        /// Same test as the folder overload, but goes through the appointment's parent folder. An
        /// unsaved appointment has no EntryID, so no owner is found and the result is false.
        /// </summary>
        public static Boolean IsDelegatedFolder(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            Boolean delegated = false;

            try
            {
                Microsoft.Office.Interop.Outlook.AddressEntry owner = GetStoreOwnerAsAddressEntry(appt);
                if (owner != null)
                {
                    delegated = !(DoesCurrentUserOwnFolder(owner));
                    ComObjects.Release(owner);
                    owner = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return delegated;
        }

        /// <summary>
        /// Shows the DelegationConfirmation dialog at most once per cached delegated folder, and
        /// only while the global ShowDelegatorConfirmationDialog flag is on. After the dialog
        /// closes, the folder is marked ConfirmationDialogShown, put back in the cache and written
        /// out through StoreDelegatedFolders, so the marker is saved with the rest of the list.
        /// </summary>
        public static void DisplayDelegatorConfirmationDialog()
        {
            try
            {
                if (Globals.ShowDelegatorConfirmationDialog)
                {
                    DelegatedFolder del = null;
                    // TryGetValue leaves del null when the current folder isn't cached, and in
                    // that case nothing is shown.
                    Globals.DelegatedCalendars.TryGetValue(Globals.currentCalendarFolder.FolderID, out del);
                    if (del != null && !del.ConfirmationDialogShown)
                    {
                        String resourceName = "";
                        // Example: first "Room", last "" gives "Room" after Trim; first and last
                        // both empty (or null) falls back to the delegator's email.
                        if (String.IsNullOrEmpty(del.DelegatorFirstName) && String.IsNullOrEmpty(del.DelegatorLastName))
                        {
                            resourceName = del.DelegatorEmail;
                        }
                        else
                        {
                            resourceName = (del.DelegatorFirstName + " " + del.DelegatorLastName).Trim();
                        }

                        DelegationConfirmation dlg = new DelegationConfirmation(resourceName, del);
                        // ShowDialog blocks until the user closes the form; the folder is marked
                        // as shown however the dialog was dismissed.
                        dlg.ShowDialog();
                        dlg.Dispose();
                        del.ConfirmationDialogShown = true;
                        // Dictionary.Add throws on an existing key, so the old entry is removed
                        // first. Here the same object goes back in under the same key.
                        if (Globals.DelegatedCalendars.ContainsKey(del.FolderID))
                        {
                            Globals.DelegatedCalendars.Remove(del.FolderID);
                        }
                        Globals.DelegatedCalendars.Add(del.FolderID, del);
                        StoreDelegatedFolders();
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }
        }

        public static Boolean MapFolderDelegator()
        {
            // Maps the current calendar folder only if it is already in the cache, using the full
            // matching path (alias match, then the picker dialog). An uncached folder returns
            // false without any attempt to discover it.
            _logger.Info("Mapping delegator.");
            Boolean mapped = false;

            try
            {
                DelegatedFolder del = null;
                Globals.DelegatedCalendars.TryGetValue(Globals.currentCalendarFolder.FolderID, out del);
                
                // Calling with autoMatchOnly false lets MatchDelegatedFolderDelegator fall back to
                // the DelegationList dialog when no alias matches.
                if (del != null && MatchDelegatedFolderDelegator(del, false))
                {
                    mapped = true;
                    Globals.currentCalendarFolder.DelegatorMapped = true;
                }
            }
            catch (System.Exception se)
            {
                // Only an exception clears DelegatorMapped; a plain failure to match leaves
                // whatever value the flag already had.
                _logger.Error(se.Message, se);
                mapped = false;
                Globals.currentCalendarFolder.DelegatorMapped = false;
            }

            _logger.InfoFormat("Mapped: {0}", mapped);
            return mapped;
        }

        public static Boolean MatchDelegatedFolderDelegator(DelegatedFolder delegatedFolder, bool autoMatchOnly)
        {
            // Maps a folder to a delegator in two phases. First, each delegator email is compared
            // with the folder's aliases; the first hit wins and no UI is shown. Then, if nothing
            // matched and autoMatchOnly is false, the user picks a name in DelegationList. On a
            // match, the folder gets the delegator's identity, the current user ID as DelegateID,
            // and a delegator OAuth token, and it is cached when it has a primary SMTP address and
            // a provider GUID.
            _logger.Info("Mapping folder with RALSATIX delegator.");
            Boolean mapped = false;

            // RestApi and _restApi are instance members, so this static method needs its own
            // instance to request tokens and read their creation time.
            Delegation del = new Delegation();

            try
            {
                List<DelegatorInfo> delegators = null;

                // The flag passed to UIHelper is the inverse of autoMatchOnly; what that flag
                // changes is up to GetListOfActiveDelegators.
                if (autoMatchOnly)
                {
                    delegators = UIHelper.GetListOfActiveDelegators(false);
                }
                else
                {
                    delegators = UIHelper.GetListOfActiveDelegators(true);
                }

                if (delegators != null)
                {
                    if (delegators.Count > 0)
                    {
                        foreach (DelegatorInfo di in delegators)
                        {

                            // A folder with no aliases skips alias matching entirely, so only the
                            // dialog phase can map it.
                            if (delegatedFolder.Aliases != null && delegatedFolder.Aliases.Length > 0)
                            {
                                foreach (String alias in delegatedFolder.Aliases)
                                {
                                    // Compares case-insensitively with current-culture rules, so
                                    // "ROOM1" matches "room1". Unlike the dialog phase, this loop
                                    // does not check di.active.
                                    if (alias.Equals(di.delegator.emailId, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        delegatedFolder.DelegatorEmail = di.delegator.emailId;
                                        delegatedFolder.DelegateID = Globals.userId;
                                        delegatedFolder.DelegatorFirstName = di.delegator.firstName;
                                        delegatedFolder.DelegatorLastName = di.delegator.lastName;
                                        delegatedFolder.DelegatorID = di.delegator.id.ToString();

                                        // The creation time is read from the client that
                                        // fetched the token (RestApi keeps it in _restApi).
                                        DelegateOAuthResponse delOauthResp = del.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetDelegatorOAuthToken(Convert.ToInt64(delegatedFolder.DelegatorID));
                                        // If GetDelegatorOAuthToken throws, control jumps to the
                                        // catch before mapped is set, and the folder is neither
                                        // reported as mapped nor cached.
                                        delegatedFolder.DelegatorToken = delOauthResp;
                                        delegatedFolder.TokenCreationTime = del._restApi.delegatorTokenCreationTime;

                                        mapped = true;
                                        Globals.currentCalendarFolder.DelegatorMapped = true;

                                        // Leaves the alias loop; the check below then leaves the
                                        // delegator loop, so the first delegator in list order
                                        // that matches any alias wins.
                                        break;
                                    }
                                }

                                if (mapped) { break; }
                            }
                        }
                    }

                    if (!mapped && !autoMatchOnly) // matching with aliases only failed, so include RALSATIX resource (room, equipment) email addresses
                    {
                        // The folder's current delegator name, if any, is preselected in the list;
                        // a folder never mapped before gives "" after Trim.
                        String preSelectedResource = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                        preSelectedResource = preSelectedResource.Trim();
                        // The third argument is false here and true in the prompt-only overload;
                        // its effect is inside DelegationList.
                        DelegationList delList = new DelegationList(delegators, preSelectedResource, false);
                        delList.ShowDialog();
                        if (delList.DialogResult == DialogResult.OK)
                        {
                            // SelectedDelegator is read before Close and Dispose, because the
                            // form's state is gone after disposal.
                            String resourceName = delList.SelectedDelegator;
                            delList.Close();
                            delList.Dispose();

                            if (!String.IsNullOrEmpty(resourceName) && delegators.Count > 0)
                            {
                                foreach (DelegatorInfo di in delegators)
                                {
                                    // Matches the trimmed "first last" display name exactly and
                                    // case-sensitively, and only among active delegators. The loop
                                    // does not break, so if two active delegators share that name,
                                    // a token is fetched for each and the last one's data stays on
                                    // the folder.
                                    if (di.active && (((di.delegator.firstName + " " + di.delegator.lastName).Trim()) == resourceName))
                                    {
                                        // mapped is set before the token request, so if
                                        // GetDelegatorOAuthToken throws, the folder still counts
                                        // as mapped and reaches the caching step below without a
                                        // token.
                                        mapped = true;
                                        delegatedFolder.DelegateID = Globals.userId;
                                        // Names are trimmed on this path; the alias path stores
                                        // them exactly as received.
                                        delegatedFolder.DelegatorFirstName = di.delegator.firstName.Trim();
                                        delegatedFolder.DelegatorLastName = di.delegator.lastName.Trim();
                                        delegatedFolder.DelegatorID = di.delegator.id.ToString();
                                        delegatedFolder.DelegatorEmail = di.delegator.emailId;

                                        DelegateOAuthResponse delOauthResp = del.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetDelegatorOAuthToken(Convert.ToInt64(delegatedFolder.DelegatorID));
                                        delegatedFolder.DelegatorToken = delOauthResp;
                                        delegatedFolder.TokenCreationTime = del._restApi.delegatorTokenCreationTime;

                                        Globals.currentCalendarFolder.DelegatorMapped = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception se)
            {
                // Exceptions from the delegator list, the dialog or the REST call are logged only.
                // Caching below still runs on whatever mapped holds at that point.
                _logger.Error(se.Message, se);
            }

            // cache delegated folder if we found a RALSATIX delegator
            if (mapped && !String.IsNullOrEmpty(delegatedFolder.PrimarySMTPAddress))
            {
                // Caching needs both a primary SMTP address and a provider GUID; a mapped folder
                // missing either is still reported as mapped but is not stored.
                if (!String.IsNullOrEmpty(delegatedFolder.ProviderInfo.ProviderGuid))
                {
                    // Keyed by FolderID: re-mapping a folder replaces its earlier cache entry and
                    // rewrites the whole file.
                    if (Globals.DelegatedCalendars.ContainsKey(delegatedFolder.FolderID))
                    {
                        Globals.DelegatedCalendars.Remove(delegatedFolder.FolderID);
                    }
                    Globals.DelegatedCalendars.Add(delegatedFolder.FolderID, delegatedFolder);
                    StoreDelegatedFolders();
                }
            }

            return mapped;
        }
        // Prompt user to choose from list
        public static Boolean MatchDelegatedFolderDelegator(DelegatedFolder delegatedFolder)
        {
            // Prompt-only variant: no alias matching is done, and the DelegationList dialog is
            // shown whenever the service returns at least one delegator. The caching step sits
            // inside the try block, so an exception anywhere, including in the token request, also
            // skips caching. As in the two-argument version, mapped is set before the token is
            // fetched.
            _logger.Info("Mapping folder delegator.");
            Boolean mapped = false;

            Delegation del = new Delegation();

            try
            {
                // Always requests the list with the same flag as the non-auto path of the other
                // overload.
                List<DelegatorInfo> delegators = UIHelper.GetListOfActiveDelegators(true);
                if (delegators != null)
                {
                    if (delegators.Count > 0)
                    {
                        String preSelectedResource = delegatedFolder.DelegatorFirstName + " " + delegatedFolder.DelegatorLastName;
                        preSelectedResource = preSelectedResource.Trim();
                        DelegationList delList = new DelegationList(delegators, preSelectedResource, true);
                        delList.ShowDialog();
                        if (delList.DialogResult == DialogResult.OK)
                        {
                            String resourceName = delList.SelectedDelegator;
                            delList.Close();
                            delList.Dispose();

                            if (!String.IsNullOrEmpty(resourceName) && delegators.Count > 0)
                            {
                                foreach (DelegatorInfo di in delegators)
                                {
                                    // Same exact display-name match over active delegators; with
                                    // duplicate names, the last match overwrites the earlier ones.
                                    if (di.active && (((di.delegator.firstName + " " + di.delegator.lastName).Trim()) == resourceName))
                                    {
                                        mapped = true;
                                        delegatedFolder.DelegateID = Globals.userId;
                                        delegatedFolder.DelegatorFirstName = di.delegator.firstName.Trim();
                                        delegatedFolder.DelegatorLastName = di.delegator.lastName.Trim();
                                        delegatedFolder.DelegatorID = di.delegator.id.ToString();
                                        delegatedFolder.DelegatorEmail = di.delegator.emailId;

                                        DelegateOAuthResponse delOauthResp = del.RestApi(Globals.RALSATIX_REST_SERVICE_URL).GetDelegatorOAuthToken(Convert.ToInt64(delegatedFolder.DelegatorID));
                                        delegatedFolder.DelegatorToken = delOauthResp;
                                        delegatedFolder.TokenCreationTime = del._restApi.delegatorTokenCreationTime;

                                        Globals.currentCalendarFolder.DelegatorMapped = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // cache delegated folder if we found a RALSATIX delegator
                if (mapped && !String.IsNullOrEmpty(delegatedFolder.PrimarySMTPAddress))
                {
                    // ProviderInfo must be set on the folder; if it is null, the exception is
                    // caught below and the mapping is still returned as true.
                    if (!String.IsNullOrEmpty(delegatedFolder.ProviderInfo.ProviderGuid))
                    {
                        if (Globals.DelegatedCalendars.ContainsKey(delegatedFolder.FolderID))
                        {
                            Globals.DelegatedCalendars.Remove(delegatedFolder.FolderID);
                        }
                        Globals.DelegatedCalendars.Add(delegatedFolder.FolderID, delegatedFolder);
                        StoreDelegatedFolders();
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return mapped;
        }

        public static int GetDelegatorsCount()
        {
            // Returns the number of delegators from the service. A null list, an empty list and
            // any exception all give 0.
            int delCount = 0;
            try
            {
                List<DelegatorInfo> delegators = UIHelper.GetListOfActiveDelegators(false);
                if (delegators != null)
                {
                    if (delegators.Count > 0)
                    {
                        delCount = delegators.Count;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                delCount = 0;
            }

            return delCount;
        }

        public static void StoreDelegatedFolders()
        {
            // Overwrites DelegatedFolderList.txt in the config folder with the JSON of the whole
            // cache. An empty cache serializes to "", and then no write happens, so an existing
            // file is left as it was.
            _logger.Info("Running StoreDelegatedFolders().");

            try
            {
                string delegatedFolders = SerializeDelegatedFolderList();
                if (!string.IsNullOrEmpty(delegatedFolders))
                {
                    // WriteAllText replaces the file's contents in one call; write errors such as
                    // a missing config folder are logged only.
                    System.IO.File.WriteAllText(Globals.CONFIG_FOLDER + "\\DelegatedFolderList.txt", delegatedFolders);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }
        }

        public static void LoadDelegatedFolders()
        {
            // Merges the saved list into the in-memory cache. Entries from the file replace cached
            // entries with the same FolderID, and cached entries not in the file stay. When the
            // same FolderID appears twice in the file, the later entry wins.
            try
            {
                DelegatedFolderList del = DeserializeDelegatedFolderList();
                if (del != null)
                {
                    // A list whose Folders is null throws here; the catch logs it, and the
                    // confirmation flag below is then not applied.
                    foreach (DelegatedFolder folder in del.Folders)
                    {
                        if (Globals.DelegatedCalendars.ContainsKey(folder.FolderID))
                        {
                            Globals.DelegatedCalendars.Remove(folder.FolderID);
                        }
                        Globals.DelegatedCalendars.Add(folder.FolderID, folder);
                    }
                    // The saved flag overrides the global only when a file was found and parsed;
                    // with no file, the global keeps its current value.
                    Globals.ShowDelegatorConfirmationDialog = del.ShowConfirmationDialog;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }
        }

        // Private

        private static String SerializeDelegatedFolderList()
        {
            // Returns the cache as JSON, or "" when the cache is empty or serialization fails;
            // StoreDelegatedFolders treats "" as nothing to write.
            String folderList = "";

            try
            {
                if (Globals.DelegatedCalendars.Count > 0)
                {
                    // Snapshot of the cached folders in dictionary enumeration order; the keys are
                    // not written, and on load each folder's FolderID is used as its key.
                    DelegatedFolder[] folders = Globals.DelegatedCalendars.Values.ToArray();

                    DelegatedFolderList del = new DelegatedFolderList();
                    del.Folders = folders;
                    // The global flag is saved beside the folders so both are restored together by
                    // LoadDelegatedFolders.
                    del.ShowConfirmationDialog = Globals.ShowDelegatorConfirmationDialog;

                    folderList = JsonDataHelper.Serialize<DelegatedFolderList>(del);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                folderList = "";
            }

            return folderList;
        }

        private static DelegatedFolderList DeserializeDelegatedFolderList()
        {
            // Returns null when the file does not exist or its text fails to deserialize, and logs
            // only the failure case.
            DelegatedFolderList delegatedFolderList = null;

            try
            {
                if (System.IO.File.Exists(Globals.CONFIG_FOLDER + "\\DelegatedFolderList.txt"))
                {
                    // The reader is disposed by the using block even when deserialization throws.
                    using (System.IO.StreamReader reader = System.IO.File.OpenText(Globals.CONFIG_FOLDER + "\\DelegatedFolderList.txt"))
                    {
                        delegatedFolderList = JsonDataHelper.Deserialize<DelegatedFolderList>(reader.ReadToEnd());
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                delegatedFolderList = null;
            }

            return delegatedFolderList;
        }

        // Return basic provider/folder info including store owner email. Could be called if IsDelegated returns TRUE to find out 100% for sure
        public static DelegatedFolder GetDelegatedFolderInfo(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Looks up folder info through the appointment's parent. An unsaved appointment (empty
            // EntryID) or a parent that isn't a Folder gives null.
            DelegatedFolder folder = null;

            try
            {
                if (!String.IsNullOrEmpty(appt.EntryID))
                {
                    Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                    if (fol != null)
                    {
                        folder = GetDelegatedFolderInfo(fol);
                        ComObjects.Release(fol);
                        fol = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folder;
        }

        // Return basic provider/folder info including store owner email. Could be called if IsDelegated returns TRUE to find out 100% for sure
        public static DelegatedFolder GetDelegatedFolderInfo(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Returns the cached DelegatedFolder for this entry ID when there is one; it is not
            // refreshed, and it is the very object held in the cache. Otherwise it builds a new
            // one from the provider info, finds the owner address and aliases by provider kind,
            // and returns it without adding it to the cache; only the mapping methods cache
            // folders.
            DelegatedFolder folder = null;

            try
            {
                // Initially check cache for previously discovered delegated folder with provider info and owner SMTP address
                Globals.DelegatedCalendars.TryGetValue(fol.EntryID, out folder);
                if (folder == null)
                {
                    folder = new DelegatedFolder(fol.Name, fol.EntryID, fol.StoreID, "");
                    SharingProvider provider = GetCalendarProviderInfo(fol);
                    folder.ProviderInfo = provider;

                    // dynamic because the Exchange branch assigns a string[] of aliases while the
                    // others assign a single string; SetAliases receives whichever it is.
                    dynamic alias = null;
                    // For Exchange, every SMTP proxy address becomes an alias, and the primary
                    // address comes from the ExchangeUser. An owner that isn't an Exchange user
                    // gets "" as primary address and is therefore never cached by the mapping
                    // methods.
                    if (provider.ProviderID == PROVIDER_EXCHANGE_ID)
                    {
                        Microsoft.Office.Interop.Outlook.AddressEntry owner = GetStoreOwnerAsAddressEntry(fol);
                        if (owner != null)
                        {
                            alias = GetExchangeSMTPAliases(owner);
                            String primarySMTPAddress = GetExchangePrimarySMTPFromAddressEntry(owner);
                            folder.PrimarySMTPAddress = primarySMTPAddress;
                            ComObjects.Release(owner);
                            owner = null;
                        }
                    }
                    else if (provider.ProviderID == PROVIDER_GOOGLE_APPS_SYNC_ID)
                    {
                        Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                        if (store != null)
                        {
                            alias = GetGoogleAppsSyncStoreOwner(store);
                            folder.PrimarySMTPAddress = alias;
                            ComObjects.Release(store);
                            store = null;
                        }
                    }
                    else if (provider.ProviderID == PROVIDER_PST_ID)
                    {
                        alias = GetPSTFileOwner(folder);
                        folder.PrimarySMTPAddress = alias;
                    }
                    else
                    {
                        // For other providers, the remote name is preferred over the local name.
                        // It is kept only if Outlook can resolve it as a recipient; otherwise both
                        // the alias and the primary address are cleared.
                        alias = "";
                        if (!String.IsNullOrEmpty(folder.ProviderInfo.ProviderRemoteName))
                        {
                            alias = folder.ProviderInfo.ProviderRemoteName;
                        }
                        else if (!String.IsNullOrEmpty(folder.ProviderInfo.ProviderLocalName))
                        {
                            alias = folder.ProviderInfo.ProviderLocalName;
                        }

                        if (!String.IsNullOrEmpty(alias))
                        {
                            Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(alias);
                            if (r != null)
                            {
                                r.Resolve();
                                if (r.Resolved)
                                {
                                    folder.PrimarySMTPAddress = alias;
                                }
                                else
                                {
                                    folder.PrimarySMTPAddress = "";
                                    alias = "";
                                }
                                ComObjects.Release(r);
                                r = null;
                            }
                        }
                    }

                    // The Exchange path gives null when the owner has no proxy addresses or the
                    // read failed; this turns that into "" before SetAliases.
                    if (alias == null)
                    {
                        alias = "";
                    }
                    folder.SetAliases(alias);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folder;
        }

        // Attempts to get the exchange user's email address and then SMTP address
        public static String GetStoreOwner(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Owner address for an appointment, found through its parent folder. Unsaved items,
            // non-Folder parents and exceptions all give "".
            String storeOwner = "";

            try
            {
                if (!String.IsNullOrEmpty(appt.EntryID))
                {
                    Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                    if (fol != null)
                    {
                        storeOwner = GetStoreOwner(fol);
                        ComObjects.Release(fol);
                        fol = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                storeOwner = "";
            }

            return storeOwner;
        }

        // Attempts to get the exchange user's email address and then SMTP address
        public static String GetStoreOwner(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Returns an owner address chosen by store provider. Exchange primary stores give the
            // current user's primary SMTP, delegate and public stores give the SMTP resolved from
            // the mailbox DN in the store ID, Google Apps Sync gives the store's owner-name
            // property, and PST or IMAP follows GetPSTFileOwner. Any other provider, including an
            // unreadable one (""), gives "".
            String storeOwner = "";

            try
            {
                String provider = GetMDBProvider(fol);
                if (provider == pbExchangeProviderPrimaryUserGuid)
                {
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        // GetExchangeStoreOwner reads the provider again from the store itself, so
                        // a store whose provider differs from the folder's gives "".
                        storeOwner = GetExchangeStoreOwner(store);
                        ComObjects.Release(store);
                        store = null;
                    }
                }
                else if (provider == pbExchangeProviderDelegateGuid ||
                provider == pbExchangeProviderPublicGuid)
                {
                    storeOwner = GetMailboxSMTPFromStoreID(fol);
                }
                else if (provider == GoogleAppsSyncProvider)
                {
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        storeOwner = GetGoogleAppsSyncStoreOwner(store);
                        ComObjects.Release(store);
                        store = null;
                    }
                }
                else if (provider == MSPST_UID_PROVIDER ||
                provider == IMAP4Provider)
                {
                    // GetDelegatedFolderInfo may return a cached entry; if it returns null,
                    // GetPSTFileOwner throws inside its own try and returns "".
                    storeOwner = GetPSTFileOwner(GetDelegatedFolderInfo(fol));
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                storeOwner = "";
            }

            return storeOwner;
        }

        public static Microsoft.Office.Interop.Outlook.AddressEntry GetStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Owner AddressEntry for an appointment through its parent folder; the caller must
            // release a non-null result. Exceptions here are swallowed without logging.
            Microsoft.Office.Interop.Outlook.AddressEntry aeRet = null;

            try
            {
                if (!String.IsNullOrEmpty(appt.EntryID))
                {
                    Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                    if (fol != null)
                    {
                        aeRet = GetStoreOwnerAsAddressEntry(fol);
                        ComObjects.Release(fol);
                        fol = null;
                    }
                }
            }
            catch (System.Exception)
            {
                aeRet = null;
            }

            return aeRet;
        }

        public static Microsoft.Office.Interop.Outlook.AddressEntry GetStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Returns the store owner as an AddressEntry, or null; the caller owns and must
            // release a non-null result. Provider dispatch mirrors GetStoreOwner, but each branch
            // ends in a resolved recipient, so an address Outlook can't resolve gives null.
            Microsoft.Office.Interop.Outlook.AddressEntry aeRet = null;

            try
            {
                String provider = GetMDBProvider(fol);
                if (provider == pbExchangeProviderPrimaryUserGuid)
                {
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        aeRet = GetExchangeStoreOwnerAsAddressEntry(store);
                        ComObjects.Release(store);
                        store = null;
                    }
                }
                else if (provider == pbExchangeProviderDelegateGuid ||
                provider == pbExchangeProviderPublicGuid)
                {
                    // Two lookups: the mailbox DN in the store ID is turned into an SMTP address,
                    // and that address is resolved again as a recipient to get its AddressEntry.
                    String mbxSMTP = GetMailboxSMTPFromStoreID(fol);
                    Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(mbxSMTP);
                    if (r != null)
                    {
                        r.Resolve();
                        if (r.Resolved)
                        {
                            aeRet = r.AddressEntry;
                        }
                        ComObjects.Release(r);
                        r = null;
                    }
                }
                else if (provider == GoogleAppsSyncProvider)
                {
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        aeRet = GetGoogleAppsSyncStoreOwnerAsAddressEntry(store);
                        ComObjects.Release(store);
                        store = null;
                    }
                }
                else if (provider == MSPST_UID_PROVIDER ||
                provider == IMAP4Provider)
                {
                    // The PST/IMAP check looks at the folder's provider, so the store's own
                    // provider is read here as well: a Google Apps Sync store takes the Google
                    // path, and anything else is treated as a file store.
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        provider = GetMDBProvider(store);
                        if (provider == GoogleAppsSyncProvider)
                        {
                            aeRet = GetGoogleAppsSyncStoreOwnerAsAddressEntry(store);
                        }
                        else
                        {
                            aeRet = GetPSTFileOwnerAsAddressEntry(GetDelegatedFolderInfo(fol));
                        }
                        ComObjects.Release(store);
                        store = null;
                    }
                    else
                    {
                        // With no store object available, the file-store lookup is used directly.
                        aeRet = GetPSTFileOwnerAsAddressEntry(GetDelegatedFolderInfo(fol));
                    }
                }
            }
            catch (System.Exception)
            {
                aeRet = null;
            }

            return aeRet;
        }

        // Examines the exchange user's PrimarySMTPAddress and SMTP ProxyAddressesEx and returns a string
        // array of the configured SMTP aliases for the user.
        public static String[] GetExchangeSMTPAliases(Microsoft.Office.Interop.Outlook.AddressEntry user)
        {
            // Keeps only SMTP proxies, in any case, and strips the five-character prefix. Example:
            // {"SMTP:alias1", "smtp:alias2", "X500:dn"} gives {"alias1", "alias2"}, with the
            // uppercase primary entry included. A proxy list that is empty, or that could not be
            // read, gives null rather than an empty array.
            ArrayList aliases = new ArrayList();
            String[] smtpAliases = null;
            try
            {
                String[] proxySMTPs = GetExchangeAliases(user);
                // When GetExchangeAliases returns null, reading Length throws; the catch logs it
                // and null is returned.
                if (proxySMTPs.Length > 0)
                {
                    foreach (String alias in proxySMTPs)
                    {
                        if (alias.StartsWith("smtp:", StringComparison.CurrentCultureIgnoreCase))
                        {
                            String cleanedAlias = alias.Substring("smtp:".Length);
                            aliases.Add(cleanedAlias);
                        }
                    }
                    // ArrayList.ToArray with typeof(String) yields an Array that is cast to
                    // String[]; an array with no SMTP entries comes out empty, not null.
                    smtpAliases = (String[])aliases.ToArray(typeof(String));
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }
            return smtpAliases;
        }

        public static String[] GetExchangeAliases(Microsoft.Office.Interop.Outlook.AddressEntry user)
        {
            // Reads the multi-valued proxy-address property as a string array; null when there is
            // no property accessor or any read fails.
            String[] aliases = null;

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = user.PropertyAccessor;
                if (pa != null)
                {
                    try
                    {
                        // Both the inner and the outer catch set null, so a caller sees the same
                        // result whether the property is missing or the accessor itself failed.
                        aliases = (String[])pa.GetProperty(PR_EMS_AB_PROXY_ADDRESSES);
                    }
                    catch (System.Exception e) { _logger.Error(e.Message, e); aliases = null; }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception tdse)
            {
                _logger.Error(tdse.Message, tdse);
                aliases = null;
            }

            return aliases;
        }

        public static Boolean DoesCurrentUserOwnFolder(Microsoft.Office.Interop.Outlook.AddressEntry folderOwner)
        {
            // Owns the folder only when the current user's AddressEntry.Address equals the owner's
            // Address, compared exactly and case-sensitively. An unresolved current user, or a
            // null folderOwner (exception caught), gives false, which IsDelegatedFolder then
            // reports as delegated.
            Boolean ownsFolder = false;
            try
            {
                Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                if ((cr != null) && (cr.Resolved))
                {
                    Microsoft.Office.Interop.Outlook.AddressEntry crAdd = cr.AddressEntry;
                    if (crAdd != null)
                    {
                        if (crAdd.Address == folderOwner.Address)
                        {
                            ownsFolder = true;
                        }
                        ComObjects.Release(crAdd);
                        crAdd = null;
                    }
                    ComObjects.Release(cr);
                    cr = null;
                }
            }
            catch (System.Exception tdse)
            {
                _logger.Error(tdse.Message, tdse);
            }

            return ownsFolder;
        }

        /// <summary>
        /// Branches on the folder's provider. All three Exchange store kinds share
        /// GetExchangeCalendarProviderInfo. PST/IMAP folders are checked again against their
        /// store's provider so that Google Apps Sync stores are recognised. An unknown or
        /// unreadable provider gives an all-empty SharingProvider, whose empty ProviderID sends
        /// GetDelegatedFolderInfo to its recipient-resolving branch.
        /// </summary>
        public static SharingProvider GetCalendarProviderInfo(Microsoft.Office.Interop.Outlook.Folder fol)
        // Get folder type for display purposes.
        {
            SharingProvider folderProvider = new SharingProvider("", "", "", "", "");

            try
            {
                string provider = GetMDBProvider(fol);
                if (provider == pbExchangeProviderPrimaryUserGuid)
                {
                    folderProvider = GetExchangeCalendarProviderInfo(fol);
                }
                else if (provider == pbExchangeProviderDelegateGuid ||
                 provider == pbExchangeProviderPublicGuid)
                {
                    folderProvider = GetExchangeCalendarProviderInfo(fol);
                }
                else if (provider == MSPST_UID_PROVIDER ||
                 provider == IMAP4Provider)
                {
                    Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                    if (store != null)
                    {
                        if (GetMDBProvider(store) == GoogleAppsSyncProvider)
                        {
                            folderProvider = GetSharedGoogleAppsSyncCalendarProviderInfo(fol);
                        }
                        else
                        {
                            folderProvider = GetSharedCalendarProviderInfo(fol);
                        }
                    }
                    else
                    {
                        folderProvider = GetSharedCalendarProviderInfo(fol);
                    }
                }
                else if (provider == GoogleAppsSyncProvider)
                {
                    folderProvider = GetSharedGoogleAppsSyncCalendarProviderInfo(fol);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folderProvider;
        }

        public static Boolean CanCreateItems(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // PST, IMAP and Google Apps Sync folders use the store-based rules in
            // CanCreateItemsInPSTFolder; every other provider, including an unreadable one, falls
            // through to the PR_ACCESS create-contents bit.
            Boolean retVal = false;

            try
            {
                string provider = GetMDBProvider(fol);
                if (provider == MSPST_UID_PROVIDER ||
                 provider == IMAP4Provider ||
                 provider == GoogleAppsSyncProvider)
                {
                    retVal = CanCreateItemsInPSTFolder(fol);
                }
                else
                {
                    retVal = CanCreateItemsInFolder(fol);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                retVal = false;
            }

            return retVal;
        }

        public static Boolean CanModifyAppointment(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // True only when the item's PR_ACCESS includes the modify bit; for example 0x03
            // (modify and read) gives true and 0x02 gives false. A missing or unreadable property
            // is caught by the inner handler and leaves false.
            Boolean returnValue = false;

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = appt.PropertyAccessor;
                if (pa != null)
                {
                    try
                    {
                        // GetProperty returns an object, and the int cast needs the value to be
                        // boxed as a 32-bit integer, which the 0003 type suffix of the tag gives.
                        if ((((int)pa.GetProperty(PR_ACCESS)) &
                                           MAPI_ACCESS_MODIFY) != 0)
                        {
                            returnValue = true;
                        }
                    }
                    catch (System.Exception ex) { _logger.Error(ex.Message, ex); }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
                returnValue = false;
            }

            return returnValue;
        }

        public static Boolean CanDeleteAppointment(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Same pattern with the delete bit 0x04; for example 0x06 (delete and read) gives
            // true, 0x03 gives false.
            Boolean returnValue = false;

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = appt.PropertyAccessor;
                if (pa != null)
                {
                    try
                    {
                        if ((((int)pa.GetProperty(PR_ACCESS)) &
                                           MAPI_ACCESS_DELETE) != 0)
                        {
                            returnValue = true;
                        }
                    }
                    catch (System.Exception ex) { _logger.Error(ex.Message, ex); }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
                returnValue = false;
            }

            return returnValue;
        }

        public static Boolean CanReadAppointment(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Same pattern with the read bit 0x02; for example 0x13 gives true, 0x11 gives false.
            Boolean returnValue = false;
            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = appt.PropertyAccessor;
                if (pa != null)
                {
                    try
                    {
                        if ((((int)pa.GetProperty(PR_ACCESS)) &
                                           MAPI_ACCESS_READ) != 0)
                        {
                            returnValue = true;
                        }
                    }
                    catch (System.Exception ex) { _logger.Error(ex.Message, ex); }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
                returnValue = false;
            }
            return returnValue;
        }

        private static String GetPSTFileOwner()
        {
            // Current user's address, taken according to the AddressEntry type. SMTP and contact
            // entries return Address as is; LDAP entries are looked up in the directory by
            // treating Address as a legacyExchangeDN; any other type uses the ExchangeUser's
            // primary SMTP, which is "" when GetExchangeUser returns null. An unresolved current
            // user gives "".
            String storeOwner = "";

            try
            {
                Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                if ((cr != null) && (cr.Resolved))
                {
                    Microsoft.Office.Interop.Outlook.AddressEntry ae = cr.AddressEntry;
                    if (ae != null)
                    {
                        if ((ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olSmtpAddressEntry) ||
                            (ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olOutlookContactAddressEntry))
                        {
                            storeOwner = ae.Address;
                        }
                        else if (ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olLdapAddressEntry)
                        {
                            // Address Entry is in legacyExchangeDN format already or it is an LDAP backed address book, try performing an LDAP lookup to resolve Primary SMTP
                            storeOwner = LDAPQueryFromLegacyExchangeDN(ae.Address);
                        }
                        else
                        {
                            Microsoft.Office.Interop.Outlook.ExchangeUser eu = ae.GetExchangeUser();

                            if (eu != null)
                            {
                                storeOwner = eu.PrimarySmtpAddress;
                                ComObjects.Release(eu);
                                eu = null;
                            }
                        }
                        ComObjects.Release(ae);
                        ae = null;
                    }
                    ComObjects.Release(cr);
                    cr = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return storeOwner;
        }

        private static String GetPSTFileOwner(DelegatedFolder delegatedFolder)
        {
            String storeOwner = "";

            try
            {
                // Internet calendar kinds (iCal, published, WebCal) return the sharing remote name
                // stored on the folder's provider info.
                if ((delegatedFolder.ProviderInfo.ProviderGuid == PROVIDER_ICAL_GUID) || (delegatedFolder.ProviderInfo.ProviderGuid == PROVIDER_PUBCAL_GUID) || (delegatedFolder.ProviderInfo.ProviderGuid == PROVIDER_WEBCAL_GUID))
                {
                    storeOwner = delegatedFolder.ProviderInfo.ProviderRemoteName;
                }
                else if ((delegatedFolder.ProviderInfo.ProviderGuid == MSPST_UID_PROVIDER) || (delegatedFolder.ProviderInfo.ProviderGuid == PROVIDER_SHAREPOINT_GUID))
                {
                    Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                    if ((cr != null) && (cr.Resolved))
                    {
                        Microsoft.Office.Interop.Outlook.AddressEntry ae = cr.AddressEntry;
                        if (ae != null)
                        {
                            if ((ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olSmtpAddressEntry) ||
                            (ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olOutlookContactAddressEntry))
                            {
                                storeOwner = ae.Address;
                            }
                            else if (ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olLdapAddressEntry)
                            {
                                // Address Entry is in legacyExchangeDN format already or it is an LDAP backed address book, try performing an LDAP lookup to resolve Primary SMTP
                                storeOwner = LDAPQueryFromLegacyExchangeDN(ae.Address);
                            }
                            else
                            {
                                Microsoft.Office.Interop.Outlook.ExchangeUser eu = ae.GetExchangeUser();

                                if (eu != null)
                                {
                                    storeOwner = eu.PrimarySmtpAddress;
                                    ComObjects.Release(eu);
                                    eu = null;
                                }
                            }
                            ComObjects.Release(ae);
                            ae = null;
                        }
                        ComObjects.Release(cr);
                        cr = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return storeOwner;
        }

        private static String GetExchangeStoreOwner(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Owner address for an appointment in an Exchange store, with the provider read from
            // the item's own properties. Primary mailboxes give the current user's primary SMTP;
            // delegate and public stores give the SMTP from the store ID of the item's parent
            // store; other providers give "".
            String exOwner = "";

            String provider = GetMDBProvider(appt);
            if (provider == pbExchangeProviderPrimaryUserGuid)
            {
                exOwner = GetExchangeUserPrimarySMTP();
            }
            else if (provider == pbExchangeProviderDelegateGuid ||
                     provider == pbExchangeProviderPublicGuid)
            {
                try
                {
                    if (!String.IsNullOrEmpty(appt.EntryID))
                    {
                        Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                        if (fol != null)
                        {
                            Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                            if (store != null)
                            {
                                exOwner = GetMailboxSMTPFromStoreID(store);
                                ComObjects.Release(store);
                                store = null;
                            }
                            ComObjects.Release(fol);
                            fol = null;
                        }
                    }
                }
                catch (System.Exception se)
                {
                    _logger.Error(se.Message, se);
                }
            }

            return exOwner;
        }

        private static String GetExchangeStoreOwner(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Store-level version of the same rule. GetMDBProvider catches its own errors, so an
            // unreadable provider simply gives "" here.
            String exOwner = "";

            String provider = GetMDBProvider(store);
            if (provider == pbExchangeProviderPrimaryUserGuid)
            {
                exOwner = GetExchangeUserPrimarySMTP();
            }
            else if (provider == pbExchangeProviderDelegateGuid ||
                     provider == pbExchangeProviderPublicGuid)
            {
                exOwner = GetMailboxSMTPFromStoreID(store);
            }

            return exOwner;
        }

        private static String GetGoogleAppsSyncStoreOwner(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Reads the mailbox-owner-name property of a Google Apps Sync store; elsewhere this
            // value is used directly as the owner's SMTP address. A null store or a failed read
            // gives "".
            String gSyncOwner = "";

            try
            {
                if (store != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = store.PropertyAccessor;
                    if (pa != null)
                    {
                        try
                        {
                            gSyncOwner = (String)pa.GetProperty(PR_MAILBOX_OWNER_NAME_W);
                        }
                        catch (System.Exception se)
                        {
                            _logger.Error(se.Message, se);
                        }
                        ComObjects.Release(pa);
                        pa = null;
                    }
                    // The store belongs to the caller, which releases it.
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return gSyncOwner;
        }

        private static String GetGoogleAppsSyncStoreOwner(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Appointment form of the Google owner lookup: the parent folder and its store are
            // fetched and released here around the store-level call.
            String gSyncOwner = "";

            try
            {
                if (!String.IsNullOrEmpty(appt.EntryID))
                {
                    Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                    if (fol != null)
                    {
                        Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                        if (store != null)
                        {
                            gSyncOwner = GetGoogleAppsSyncStoreOwner(store);
                            ComObjects.Release(store);
                            store = null;
                        }
                        ComObjects.Release(fol);
                        fol = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return gSyncOwner;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetPSTFileOwnerAsAddressEntry()
        {
            // Current user's AddressEntry for file-based stores. Unlike the other current-user
            // helpers, it calls Resolve first instead of just checking Resolved. The caller must
            // release the result.
            Microsoft.Office.Interop.Outlook.AddressEntry retVal = null;

            try
            {
                Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                if (cr != null)
                {
                    cr.Resolve();
                    if ((cr != null) && (cr.Resolved))
                    {
                        retVal = cr.AddressEntry;
                    }
                    ComObjects.Release(cr);
                    cr = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return retVal;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetPSTFileOwnerAsAddressEntry(DelegatedFolder folder)
        {
            // A folder without a primary SMTP address, or one whose provider GUID is the MSPST
            // value, gets the current user. Any other folder gets its stored SMTP address resolved
            // as a recipient, which is null if Outlook can't resolve it.
            Microsoft.Office.Interop.Outlook.AddressEntry retVal = null;

            try
            {
                if (!String.IsNullOrEmpty(folder.PrimarySMTPAddress))
                {
                    if (folder.ProviderInfo.ProviderGuid == MSPST_UID_PROVIDER)
                    {
                        retVal = GetPSTFileOwnerAsAddressEntry();
                    }
                    else
                    {
                        Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(folder.PrimarySMTPAddress);
                        if (r != null)
                        {
                            r.Resolve();
                            if (r.Resolved)
                            {
                                retVal = r.AddressEntry;
                            }
                            ComObjects.Release(r);
                            r = null;
                        }
                    }
                }
                else
                {
                    retVal = GetPSTFileOwnerAsAddressEntry();
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return retVal;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetExchangeStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Exchange owner of an appointment as an AddressEntry. Primary mailboxes give the
            // current user's entry; delegate and public stores resolve the mailbox DN from the
            // parent store's ID directly as a recipient. Other providers give null.
            Microsoft.Office.Interop.Outlook.AddressEntry exOwner = null;

            String provider = GetMDBProvider(appt);
            if (provider == pbExchangeProviderPrimaryUserGuid)
            {
                exOwner = GetExchangeUserAddressEntry();
            }
            else if (provider == pbExchangeProviderDelegateGuid ||
                     provider == pbExchangeProviderPublicGuid)
            {
                try
                {
                    if (!String.IsNullOrEmpty(appt.EntryID))
                    {
                        Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                        if (fol != null)
                        {
                            Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                            if (store != null)
                            {
                                exOwner = GetMailboxOwnerAsAddressEntry(store);
                                ComObjects.Release(store);
                                store = null;
                            }
                            ComObjects.Release(fol);
                            fol = null;
                        }
                    }
                }
                catch (System.Exception se)
                {
                    _logger.Error(se.Message, se);
                }
            }

            return exOwner;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetExchangeStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Store-level version used by GetStoreOwnerAsAddressEntry. It reads the provider from
            // the store, so the result can differ from the folder-level check that chose this
            // path.
            Microsoft.Office.Interop.Outlook.AddressEntry exOwner = null;

            String provider = GetMDBProvider(store);
            if (provider == pbExchangeProviderPrimaryUserGuid)
            {
                exOwner = GetExchangeUserAddressEntry();
            }
            else if (provider == pbExchangeProviderDelegateGuid ||
                provider == pbExchangeProviderPublicGuid)
            {
                exOwner = GetMailboxOwnerAsAddressEntry(store);
            }

            return exOwner;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetExchangeStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Folder-level version. Delegate and public stores go through the SMTP address (DN,
            // then SMTP, then recipient) instead of resolving the DN itself as the store overloads
            // do.
            Microsoft.Office.Interop.Outlook.AddressEntry exOwner = null;

            try
            {
                String provider = GetMDBProvider(fol);
                if (provider == pbExchangeProviderPrimaryUserGuid)
                {
                    exOwner = GetExchangeUserAddressEntry();
                }
                else if (provider == pbExchangeProviderDelegateGuid ||
                    provider == pbExchangeProviderPublicGuid)
                {
                    String smtpAddress = GetMailboxSMTPFromStoreID(fol);
                    Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(smtpAddress);
                    if (r != null)
                    {
                        r.Resolve();
                        if (r.Resolved)
                        {
                            exOwner = r.AddressEntry;
                        }
                        ComObjects.Release(r);
                        r = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return exOwner;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetGoogleAppsSyncStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Resolves the Google Apps Sync owner-name property as a recipient. A name that
            // doesn't resolve gives null; any property or resolve failure is logged by the inner
            // catch so the accessor is still released.
            Microsoft.Office.Interop.Outlook.AddressEntry gSyncOwner = null;

            try
            {
                if (store != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = store.PropertyAccessor;
                    if (pa != null)
                    {
                        try
                        {
                            String smtpAddress = (String)pa.GetProperty(PR_MAILBOX_OWNER_NAME_W);
                            Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(smtpAddress);
                            if (r != null)
                            {
                                r.Resolve();
                                if (r.Resolved)
                                {
                                    gSyncOwner = r.AddressEntry;
                                }
                                ComObjects.Release(r);
                                r = null;
                            }
                        }
                        catch (System.Exception se)
                        {
                            _logger.Error(se.Message, se);
                        }
                        ComObjects.Release(pa);
                        pa = null;
                    }
                    // Same as above: the store belongs to the caller, which releases it.
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return gSyncOwner;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetGoogleAppsSyncStoreOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Appointment form of the Google AddressEntry lookup through the parent folder and its
            // store.
            Microsoft.Office.Interop.Outlook.AddressEntry gSyncOwner = null;

            try
            {
                if (!String.IsNullOrEmpty(appt.EntryID))
                {
                    Microsoft.Office.Interop.Outlook.Folder fol = appt.Parent as Microsoft.Office.Interop.Outlook.Folder;
                    if (fol != null)
                    {
                        Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                        if (store != null)
                        {
                            gSyncOwner = GetGoogleAppsSyncStoreOwnerAsAddressEntry(store);
                            ComObjects.Release(store);
                            store = null;
                        }
                        ComObjects.Release(fol);
                        fol = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return gSyncOwner;
        }

        private static String GetMDBProvider(Microsoft.Office.Interop.Outlook.AppointmentItem appt)
        {
            // Provider hex of the store holding this item, read through the item's property
            // accessor; "" for null input or any failure.
            String retVal = "";

            try
            {
                if (appt != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = appt.PropertyAccessor;
                    if (pa != null)
                    {
                        retVal = MDBProviderToString(pa);
                        ComObjects.Release(pa);
                        pa = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                retVal = "";
            }


            return retVal;
        }

        private static String GetMDBProvider(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Provider hex read from the store's own properties; "" for a null store or any
            // failure.
            String retVal = "";

            try
            {
                if (store != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = store.PropertyAccessor;
                    if (pa != null)
                    {
                        retVal = MDBProviderToString(pa);
                        ComObjects.Release(pa);
                        pa = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                retVal = "";
            }

            return retVal;
        }

        private static String GetMDBProvider(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Provider hex read through the folder's properties; "" for a null folder or any
            // failure. Every provider comparison in the class starts from one of these three
            // overloads.
            String retVal = "";

            try
            {
                if (fol != null)
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor pa = fol.PropertyAccessor;
                    if (pa != null)
                    {
                        retVal = MDBProviderToString(pa);
                        ComObjects.Release(pa);
                        pa = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                retVal = "";
            }

            return retVal;
        }

        private static String MDBProviderToString(Microsoft.Office.Interop.Outlook.PropertyAccessor pa)
        {
            // Turns the binary provider UID into hex text with BinaryToString and upper-cases it
            // so it can be compared exactly with the upper-case constants. A missing property
            // throws and gives "", which matches no provider.
            String provider = "";

            try
            {
                Object mdb = pa.GetProperty(PR_MDB_PROVIDER);
                provider = pa.BinaryToString(mdb).ToUpper();
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
                provider = "";
            }

            return provider;
        }

        private static SharingProvider GetExchangeCalendarProviderInfo(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // ProviderID is set to Exchange for every folder that reaches this method. Both names
            // come from the store's display name, or, with no store object, from the SMTP address
            // in the store ID. ProviderName is the folder's own name, not a provider label.
            SharingProvider folderProvider = new SharingProvider("", "", "", "", "");

            try
            {
                folderProvider.ProviderGuid = GetMDBProvider(fol);
                Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                if (store != null)
                {
                    try
                    {
                        // A failed DisplayName read is logged, and the names stay "" while the
                        // Exchange ID and folder name are still set below.
                        folderProvider.ProviderRemoteName = store.DisplayName;
                        folderProvider.ProviderLocalName = store.DisplayName;
                    }
                    catch (System.Exception se)
                    {
                        _logger.Error(se.Message, se);
                    }
                    ComObjects.Release(store);
                    store = null;
                }
                else
                {
                    // try to get email (smtp address) from the mailbox DN in the store ID
                    String smtpAddress = GetMailboxSMTPFromStoreID(fol);

                    folderProvider.ProviderRemoteName = smtpAddress;
                    folderProvider.ProviderLocalName = smtpAddress;
                }

                folderProvider.ProviderID = PROVIDER_EXCHANGE_ID;
                folderProvider.ProviderName = fol.Name;
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folderProvider;
        }

        private static SharingProvider GetSharedGoogleAppsSyncCalendarProviderInfo(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Every field is set only when the folder's store is available; with no store, the
            // result is all empty and GetDelegatedFolderInfo treats the folder as an unknown
            // provider.
            SharingProvider folderProvider = new SharingProvider("", "", "", "", "");

            try
            {
                Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                if (store != null)
                {
                    String gSyncSMTPAddress = GetGoogleAppsSyncStoreOwner(store);
                    folderProvider.ProviderRemoteName = gSyncSMTPAddress;
                    folderProvider.ProviderLocalName = gSyncSMTPAddress;
                    folderProvider.ProviderGuid = GOOGLE_APPS_SYNC_PROVIDER;
                    folderProvider.ProviderID = PROVIDER_GOOGLE_APPS_SYNC_ID;
                    folderProvider.ProviderName = PROVIDER_GOOGLE_APPS_SYNC_NAME;
                    ComObjects.Release(store);
                    store = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folderProvider;
        }

        private static SharingProvider GetSharedCalendarProviderInfo(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Reads the hidden sharing binding item, found by message class, to tell subscribed or
            // shared calendars apart from plain files. A non-empty Subject on that item means a
            // sharing binding and its properties are read; an empty Subject, or no item at all,
            // means the folder is treated as a PST or SharePoint folder owned by the current user.
            SharingProvider folderProvider = new SharingProvider("", "", "", "", "");

            try
            {
                Microsoft.Office.Interop.Outlook.StorageItem si = fol.GetStorage(SHARING_MESSAGE_MESSAGECLASS,
                            Microsoft.Office.Interop.Outlook.OlStorageIdentifierType.olIdentifyByMessageClass);
                if (si != null)
                {
                    // Webcal, iCal, or PubCal.  MessageClass = IPM.Sharing.Binding.In
                    if (!String.IsNullOrEmpty(si.Subject))
                    {
                        Microsoft.Office.Interop.Outlook.PropertyAccessor pa = si.PropertyAccessor;
                        if (pa != null)
                        {
                            try
                            {
                                // Remote name, local name and provider type are read in separate
                                // try blocks so a missing property loses only that field.
                                folderProvider.ProviderRemoteName = (string)pa.GetProperty(SharingRemoteName);
                            }
                            catch (System.Exception se)
                            {
                                _logger.Error(se.Message, se);
                            }

                            try
                            {
                                folderProvider.ProviderLocalName = (string)pa.GetProperty(SharingLocalName);
                            }
                            catch (System.Exception se)
                            {
                                _logger.Error(se.Message, se);
                            }

                            try
                            {
                                // The value is matched exactly against the braced provider GUIDs.
                                // An unmatched value leaves the GUID, ID and name empty while the
                                // two names read above are kept.
                                String providerType = (string)pa.GetProperty(PR_SENDER_NAME_W);
                                if (!String.IsNullOrEmpty(providerType))
                                {
                                    switch (providerType)
                                    {
                                        case PROVIDER_WEBCAL_GUID:
                                            folderProvider.ProviderGuid = PROVIDER_WEBCAL_GUID;
                                            folderProvider.ProviderID = PROVIDER_WEBCAL_ID;
                                            folderProvider.ProviderName = PROVIDER_WEBCAL_NAME;
                                            break;
                                        case PROVIDER_ICAL_GUID:
                                            folderProvider.ProviderGuid = PROVIDER_ICAL_GUID;
                                            folderProvider.ProviderID = PROVIDER_ICAL_ID;
                                            folderProvider.ProviderName = PROVIDER_ICAL_NAME;
                                            break;
                                        case PROVIDER_SHAREPOINT_GUID:
                                            folderProvider.ProviderGuid = PROVIDER_SHAREPOINT_GUID;
                                            folderProvider.ProviderID = PROVIDER_SHAREPOINT_ID;
                                            folderProvider.ProviderName = PROVIDER_SHAREPOINT_NAME;
                                            break;
                                        case PROVIDER_PUBCAL_GUID:
                                            folderProvider.ProviderGuid = PROVIDER_PUBCAL_GUID;
                                            folderProvider.ProviderID = PROVIDER_PUBCAL_ID;
                                            folderProvider.ProviderName = PROVIDER_PUBCAL_NAME;
                                            break;
                                    }
                                }
                            }
                            catch (System.Exception se)
                            {
                                _logger.Error(se.Message, se);
                            }
                            ComObjects.Release(pa);
                            pa = null;
                        }
                    }
                    else    // This is a PST file (MSPST Provider)
                    {
                        // The current user is taken as the owner because file stores have no
                        // mailbox owner of their own.
                        String storeOwner = GetPSTFileOwner();
                        folderProvider.ProviderLocalName = storeOwner;
                        folderProvider.ProviderRemoteName = storeOwner;

                        // SharePoint lists are also file-backed here, so IsSharePointFolder
                        // separates them from ordinary PST folders.
                        if (fol.IsSharePointFolder)
                        {
                            folderProvider.ProviderGuid = PROVIDER_SHAREPOINT_GUID;
                            folderProvider.ProviderID = PROVIDER_SHAREPOINT_ID;
                            folderProvider.ProviderName = PROVIDER_SHAREPOINT_NAME;
                        }
                        // IMAP4 folder will also have Provider GUID = "4E495441F9BFB80100AA0037D96E0000".  Since it provides a PIM experience similar to PST, we will treat it as such.
                        else
                        {
                            folderProvider.ProviderGuid = PROVIDER_PST_GUID;
                            folderProvider.ProviderID = PROVIDER_PST_ID;
                            folderProvider.ProviderName = PROVIDER_PST_NAME;
                        }
                    }
                    ComObjects.Release(si);
                    si = null;
                }
                else
                {
                    // Same handling as an empty Subject: with no binding item, the folder is
                    // treated as a PST or SharePoint folder.
                    String storeOwner = GetPSTFileOwner();
                    folderProvider.ProviderLocalName = storeOwner;
                    folderProvider.ProviderRemoteName = storeOwner;

                    if (fol.IsSharePointFolder)
                    {
                        folderProvider.ProviderGuid = PROVIDER_SHAREPOINT_GUID;
                        folderProvider.ProviderID = PROVIDER_SHAREPOINT_ID;
                        folderProvider.ProviderName = PROVIDER_SHAREPOINT_NAME;
                    }
                    // IMAP4 folder will also have Provider GUID = "4E495441F9BFB80100AA0037D96E0000".  Since it provides a PIM experience similar to PST, we will treat it as such.
                    else
                    {
                        folderProvider.ProviderGuid = PROVIDER_PST_GUID;
                        folderProvider.ProviderID = PROVIDER_PST_ID;
                        folderProvider.ProviderName = PROVIDER_PST_NAME;
                    }
                }

            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return folderProvider;
        }

        private static Boolean CanCreateItemsInFolder(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // True only when the folder's PR_ACCESS has the create-contents bit 0x10; for example
            // 0x3F gives true and 0x03 gives false. A missing or unreadable property leaves false.
            Boolean retVal = false;

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = fol.PropertyAccessor;
                if (pa != null)
                {
                    try
                    {
                        if ((((int)pa.GetProperty(PR_ACCESS)) &
                                           MAPI_ACCESS_CREATE_CONTENTS) != 0)
                        {
                            retVal = true;
                        }
                        else
                        {
                            retVal = false;
                        }
                    }
                    catch (System.Exception ex) { _logger.Error(ex.Message, ex); }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
                retVal = false;
            }

            return retVal;
        }

        private static Boolean CanCreateItemsInPSTFolder(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Stores with a file path, or flagged as data-file stores, are always writable here.
            // Other stores in this group need the create-contents bit and must also be either a
            // Google Apps Sync store or a SharePoint folder; everything else, including a missing
            // store object, gives false.
            Boolean returnValue = false;

            try
            {
                Microsoft.Office.Interop.Outlook.Store store = fol.Store;
                if (store != null)
                {
                    if (String.IsNullOrEmpty(store.FilePath) && (!store.IsDataFileStore))
                    {
                        if (CanCreateItemsInFolder(fol))
                        {
                            string storeProvider = GetMDBProvider(store);
                            if (storeProvider == GoogleAppsSyncProvider)
                            {
                                returnValue = true;
                            }
                            else if (GetSharedCalendarProviderInfo(fol).ProviderGuid == PROVIDER_SHAREPOINT_GUID)
                            {
                                returnValue = true;
                            }
                            else
                            {
                                returnValue = false;
                            }
                        }
                        else
                        {
                            returnValue = false;
                        }
                    }
                    else
                    {
                        returnValue = true;
                    }
                    ComObjects.Release(store);
                    store = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
                returnValue = false;
            }
            return returnValue;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetExchangeUserAddressEntry()
        {
            // Current user's AddressEntry for Exchange primary mailboxes, or null when the user
            // isn't resolved. The caller must release the result.
            Microsoft.Office.Interop.Outlook.AddressEntry smtp = null;

            try
            {
                Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                if ((cr != null) && (cr.Resolved))
                {
                    smtp = cr.AddressEntry;
                    ComObjects.Release(cr);
                    cr = null;
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }

            return smtp;
        }

        private static Microsoft.Office.Interop.Outlook.AddressEntry GetMailboxOwnerAsAddressEntry(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Resolves the mailbox DN from the store ID directly as a recipient, without going
            // through an SMTP address. An empty or unresolved DN gives null.
            Microsoft.Office.Interop.Outlook.AddressEntry storeOwner = null;

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = store.PropertyAccessor;
                if (pa != null)
                {
                    String exAddress = GetMailboxDNFromStoreID(pa);
                    Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(exAddress);
                    if (r != null)
                    {
                        r.Resolve();
                        if (r.Resolved)
                        {
                            storeOwner = r.AddressEntry;
                        }
                        ComObjects.Release(r);
                        r = null;
                    }
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception tdse)
            {
                _logger.Error(tdse.Message, tdse);
            }

            return storeOwner;
        }

        private static String GetExchangeUserPrimarySMTP()
        {
            // Current user's primary SMTP. A user that isn't an Exchange user (GetExchangeUser
            // returns null) or isn't resolved gives "".
            String sPrimarySMTPAddress = "";

            try
            {
                Microsoft.Office.Interop.Outlook.Recipient cr = Globals.ThisAddIn._ns.CurrentUser;
                if ((cr != null) && (cr.Resolved))
                {
                    Microsoft.Office.Interop.Outlook.AddressEntry ae = cr.AddressEntry;
                    if (ae != null)
                    {
                        Microsoft.Office.Interop.Outlook.ExchangeUser eu = ae.GetExchangeUser();
                        if (eu != null)
                        {
                            sPrimarySMTPAddress = eu.PrimarySmtpAddress;
                            ComObjects.Release(eu);
                            eu = null;
                        }
                        ComObjects.Release(ae);
                        ae = null;
                    }
                    ComObjects.Release(cr);
                    cr = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return sPrimarySMTPAddress;
        }

        private static String GetExchangePrimarySMTPFromAddressEntry(Microsoft.Office.Interop.Outlook.AddressEntry ae)
        {
            // Only Exchange user entries are read; distribution lists, contacts and plain SMTP
            // entries give "".
            String sPrimarySMTPAddress = "";

            try
            {
                if ((ae != null) && (ae.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry))
                {
                    Microsoft.Office.Interop.Outlook.ExchangeUser eu = ae.GetExchangeUser();
                    if (eu != null)
                    {
                        sPrimarySMTPAddress = eu.PrimarySmtpAddress;
                        ComObjects.Release(eu);
                        eu = null;
                    }
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return sPrimarySMTPAddress;
        }

        private static String GetMailboxSMTPFromStoreID(Microsoft.Office.Interop.Outlook.Store store)
        {
            // Gets the mailbox DN from the store's ID and turns it into a primary SMTP address; ""
            // when either step fails.
            String smtpAddress = "";

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = store.PropertyAccessor;
                if (pa != null)
                {
                    smtpAddress = GetSMTPFromEX(GetMailboxDNFromStoreID(pa));
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return smtpAddress;
        }

        private static String GetMailboxSMTPFromStoreID(Microsoft.Office.Interop.Outlook.Folder fol)
        {
            // Same two steps, with the store ID read through the folder's property accessor.
            String smtpAddress = "";

            try
            {
                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = fol.PropertyAccessor;
                if (pa != null)
                {
                    smtpAddress = GetSMTPFromEX(GetMailboxDNFromStoreID(pa));
                    ComObjects.Release(pa);
                    pa = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return smtpAddress;
        }

        private static String GetSMTPFromEX(String exAddress)
        {
            // Resolves the given address as a recipient and returns the primary SMTP only when the
            // entry is an Exchange user; unresolved or non-Exchange entries give "".
            String smtpAddress = "";

            try
            {
                Microsoft.Office.Interop.Outlook.Recipient r = Globals.ThisAddIn._ns.CreateRecipient(exAddress);
                if (r != null)
                {
                    r.Resolve();
                    if (r.Resolved)
                    {
                        Microsoft.Office.Interop.Outlook.AddressEntry o = r.AddressEntry;
                        if (o != null)
                        {
                            if (o.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
                            {
                                Microsoft.Office.Interop.Outlook.ExchangeUser eu = o.GetExchangeUser();
                                if (eu != null)
                                {
                                    smtpAddress = eu.PrimarySmtpAddress;
                                    ComObjects.Release(eu);
                                    eu = null;
                                }
                            }
                            ComObjects.Release(o);
                            o = null;
                        }
                    }

                    ComObjects.Release(r);
                    r = null;
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return smtpAddress;
        }

        private static String GetMailboxDNFromStoreID(Microsoft.Office.Interop.Outlook.PropertyAccessor pa)
        {
            // Extracts the ASCII mailbox DN from the binary store ID. Scanning starts at byte
            // offset 63, skips bytes up to and including the first zero, then copies bytes until
            // the next zero. Example: bytes 63..65 = 41 42 00 and 66..68 = 2F 4F 00 skip to 66 and
            // return "/O".
            String mailboxDN = "";

            try
            {
                byte[] binStoreID = pa.GetProperty(PR_STORE_ID);
                int i = 63;
                // The loop has an empty body; it only advances i to the first zero byte, and the
                // i++ below steps past it.
                for (; binStoreID[i] != 0 && i < binStoreID.Length; i++) ;
                i++;
                // A zero in the last position leaves no bytes after it, so the DN stays "". A
                // store ID shorter than the start offset, or one with no zero where the scans
                // expect one, ends in an index exception that is logged and gives "".
                if (i != binStoreID.Length)
                {
                    // The buffer is sized to the remaining bytes plus one, and only the first x
                    // bytes copied are decoded below.
                    byte[] exDN = new byte[binStoreID.Length - i + 1];
                    int x = 0;
                    while (binStoreID[i] != 0 && i < binStoreID.Length)
                    {
                        exDN[x] = binStoreID[i];
                        i++;
                        x++;
                    }
                    mailboxDN = System.Text.Encoding.ASCII.GetString(exDN, 0, x);
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }

            return mailboxDN;
        }

        private static String LDAPQueryFromLegacyExchangeDN(String LegacyExchDN)
        {
            // Looks up a user by legacyExchangeDN in the directory and returns that user's first
            // mail value, or "" when there is no match or the query fails. No SearchRoot is set,
            // so the searcher uses its default root for the current environment.
            String retVal = "";

            SearchResult sr = null;
            DirectorySearcher ds = null;

            try
            {
                // The DN is escaped before it is placed in the filter, so parentheses, asterisks
                // and backslashes in it are matched literally instead of changing the filter.
                ds = new DirectorySearcher()
                {
                    Filter = "(&(objectClass=user)(legacyExchangeDN=" + EscapeLdapFilterValue(LegacyExchDN) + "))",
                    SearchScope = SearchScope.Subtree
                };
                ds.PropertiesToLoad.Add("sAMAccountName");
                ds.PropertiesToLoad.Add("mail");
                // FindOne returns the first match only; if several users share the DN, which one
                // comes back is up to the directory.
                sr = ds.FindOne();
                if (sr != null)
                {
                    // A user with no mail attribute makes this index throw; the catch logs it and
                    // returns "".
                    retVal = sr.Properties["mail"][0].ToString();
                }
            }
            catch (System.Exception se)
            {
                _logger.Error(se.Message, se);
            }
            finally
            {
                if (ds != null)
                {
                    // The searcher is disposed on every path, including after a failed query.
                    ds.Dispose();
                }
            }

            return retVal;
        }

        private static String EscapeLdapFilterValue(String value)
        {
            // Returns "" for null or empty input, so the filter then compares legacyExchangeDN
            // with an empty value.
            if (String.IsNullOrEmpty(value))
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            // Each special character becomes a backslash plus its two-digit hex code. Example:
            // "a(b)*" gives "a\28b\29\2a"; all other characters pass through unchanged.
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
    }
}
