/*
 * Wraps an Outlook Inspector window. The constructor hooks the window's events and then runs an
 * overridable Initialize step. On activation it keeps the shared calendar-folder state, the
 * delegated-calendar cache and the ribbon in step with the folder of the appointment being shown.
 * On close it unhooks events, releases the COM inspector and raises Closed. GetWrapperFor is the
 * factory: it builds an AppointmentItemWrapper only when the inspector holds an appointment, and
 * otherwise returns null.
 */
using log4net;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeNex.SecurePerimeter.Models.Oauth;
using GalbeNex.Utils;

namespace GalbeNex.Wrappers
{
    internal partial class InspectorWrapper : WrapperClass
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(InspectorWrapper));

        /// <summary>
        /// Set to null once the inspector has been finally released on close, so any code that runs
        /// after close must check for null.
        /// </summary>
        public Inspector Inspector { get; private set; }

        private Boolean _initialize = true;

        /// <summary>
        /// Initialize is virtual and is called from this base constructor, so a subclass override
        /// runs before the subclass constructor body. ConnectEvents comes first, so handlers are
        /// attached before that set-up runs.
        /// </summary>
        public InspectorWrapper(Inspector inspector)
        {
            Inspector = inspector;

            ConnectEvents();

            Initialize();
        }

        /// <summary>
        /// The order matters. The subclass Close hook runs while Inspector is still set, events are
        /// unhooked before the COM object is finally released, and Closed is raised last so
        /// listeners see a wrapper that is fully torn down.
        /// </summary>
        private void InspectorWrapper_Close()
        {
            try
            {
                Close();

                DisconnectEvents();

                if (Inspector != null)
                {
                    ComObjects.FinalRelease(Inspector);
                    Inspector = null;
                }

                // Collecting twice around WaitForPendingFinalizers lets the COM wrappers freed by
                // the first pass run their finalizers, and the second pass then reclaims them, so
                // Outlook drops its references to the window.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                System.GC.Collect();

                OnClosed();
            }
            catch (Exception e)
            {
                // A failure is only logged, and OnClosed is then not raised, so listeners never
                // hear of this close.
                _logger.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Acts only when the inspector holds an appointment. It compares the item's folder with
        /// Globals.currentCalendarFolder and, when they differ, refreshes delegation data, the
        /// ownership flags and the ribbon for the new folder.
        /// </summary>
        private void InspectorWrapper_Activate()
        {
            _logger.Info("Running event handler for Inspector Activate event.");
            AppointmentItem currItem = null;
            Folder currFolder = null;
            try
            {
                currItem = Inspector.CurrentItem as AppointmentItem;
                if (currItem != null)
                {
                    currFolder = currItem.Parent as Folder;
                    if (currFolder != null)
                    {
                        // if currentCalendarFolder data is empty the user has launched a meeting before Outlook could initialize
                        if (string.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID))
                        {
                            Folder calFolder = null;
                            // If the item's own folder is a calendar, it seeds the globals.
                            // Otherwise the session's default calendar is used. When the item's
                            // folder was used, its ID now matches, and the update block below is
                            // skipped for this activation.
                            if (currFolder.DefaultItemType == OlItemType.olAppointmentItem)
                            {
                                calFolder = currFolder;
                            }
                            else
                            {
                                calFolder = Globals.ThisAddIn._ns.GetDefaultFolder(OlDefaultFolders.olFolderCalendar) as Folder;
                            }

                            if (calFolder != null)
                            {
                                UIHelper.SetupCurrentCalendarData(calFolder);
                                calFolder = null;
                            }

                        }
                        // CompareEntryIDs is used instead of string equality because two different
                        // entry-ID strings can refer to the same Outlook folder.
                        if (!string.IsNullOrEmpty(Globals.currentCalendarFolder.FolderID) &&
                        !Globals.ThisAddIn._ns.CompareEntryIDs(currFolder.EntryID, Globals.currentCalendarFolder.FolderID))
                        {
                            _logger.Info("Updating current calendar folder.");
                            // Without a ribbon, none of the folder, delegator or count globals
                            // below are updated.
                            if (Globals.ribbon != null)
                            {
                                // These defaults (owned, writable, no owner name) reach the
                                // globals only when the folder is a calendar whose store owner
                                // cannot be resolved.
                                Boolean canCreate = true;
                                Boolean isOwner = true;
                                String ownerName = "";

                                if (currFolder.DefaultItemType == OlItemType.olAppointmentItem)
                                {
                                    // determine if folder is delegated or not.
                                    DelegatedFolder delegatedFolderInfo = null;
                                    // A cache hit keyed by the folder's EntryID means the folder
                                    // was mapped before. On a miss, delegatedFolderInfo stays null
                                    // and a fresh lookup follows.
                                    Globals.DelegatedCalendars.TryGetValue(currFolder.EntryID, out delegatedFolderInfo);
                                    if (delegatedFolderInfo == null)
                                    {
                                        // determine currencnt calendar folder description data
                                        delegatedFolderInfo = Delegation.GetDelegatedFolderInfo(currFolder);

                                        // if not delegated carry on without making any changes
                                        if (delegatedFolderInfo != null)
                                        {
                                            // An empty DelegatorID means no delegator has been
                                            // matched yet, so matching is attempted. Otherwise
                                            // only the OAuth token is refreshed.
                                            if (string.IsNullOrEmpty(delegatedFolderInfo.DelegatorID))
                                            {
                                                _logger.Info("Matching delegators");
                                                Delegation.MatchDelegatedFolderDelegator(delegatedFolderInfo, true);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    _logger.Info("Updating token");
                                                    // DelegatorID is parsed with Convert.ToInt64, so a
                                                    // non-numeric value such as "abc" throws. The inner
                                                    // catch logs it, and caching continues below.
                                                    DelegateOAuthResponse updatedDelegatorToken = Globals.restApi.GetDelegatorOAuthToken(
                                                        Convert.ToInt64(delegatedFolderInfo.DelegatorID));
                                                    delegatedFolderInfo.DelegatorToken = updatedDelegatorToken;
                                                    delegatedFolderInfo.TokenCreationTime = Globals.restApi.delegatorTokenCreationTime;
                                                    Globals.currentCalendarFolder.DelegatorMapped = true;
                                                }
                                                catch (Exception ex)
                                                {
                                                    _logger.Error("Exception in updating the delegator token.", ex);
                                                }
                                            }

                                            if (!String.IsNullOrEmpty(delegatedFolderInfo.PrimarySMTPAddress))
                                            {
                                                if (!string.IsNullOrEmpty(delegatedFolderInfo.ProviderInfo.ProviderGuid))
                                                {
                                                    // it removes it from dictionary and adds it again to bubble to top for TTL
                                                    if (Globals.DelegatedCalendars.ContainsKey(delegatedFolderInfo.FolderID))
                                                    {
                                                        Globals.DelegatedCalendars.Remove(delegatedFolderInfo.FolderID);
                                                    }
                                                    Globals.DelegatedCalendars.Add(delegatedFolderInfo.FolderID, delegatedFolderInfo);

                                                    Delegation.StoreDelegatedFolders();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //Mapped but need to update the OAuth token
                                        try
                                        {
                                            // For a cached entry, the token refresh and the
                                            // re-caching share one try. Here, unlike on the
                                            // uncached path, a failed token request also skips
                                            // re-caching and storing.
                                            if (!string.IsNullOrEmpty(delegatedFolderInfo.DelegatorID))
                                            {
                                                _logger.Info("Updating token");
                                                DelegateOAuthResponse updatedDelegatorToken = Globals.restApi.GetDelegatorOAuthToken(
                                                    Convert.ToInt64(delegatedFolderInfo.DelegatorID));
                                                delegatedFolderInfo.DelegatorToken = updatedDelegatorToken;
                                                delegatedFolderInfo.TokenCreationTime = Globals.restApi.delegatorTokenCreationTime;
                                                Globals.currentCalendarFolder.DelegatorMapped = true;
                                            }
                                            else
                                            {
                                                _logger.Info("Delegator is mapped but the delegator ID received from the local store is null. Mapping again.");
                                                Delegation.MatchDelegatedFolderDelegator(delegatedFolderInfo, true);
                                            }

                                            if (!String.IsNullOrEmpty(delegatedFolderInfo.PrimarySMTPAddress))
                                            {
                                                if (!string.IsNullOrEmpty(delegatedFolderInfo.ProviderInfo.ProviderGuid))
                                                {
                                                    // it removes it from dictionary and adds it again to bubble to top for TTL
                                                    if (Globals.DelegatedCalendars.ContainsKey(delegatedFolderInfo.FolderID))
                                                    {
                                                        Globals.DelegatedCalendars.Remove(delegatedFolderInfo.FolderID);
                                                    }
                                                    Globals.DelegatedCalendars.Add(delegatedFolderInfo.FolderID, delegatedFolderInfo);

                                                    Delegation.StoreDelegatedFolders();
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            _logger.Error("Exception in updating the delegator token.", ex);
                                        }
                                    }



                                    // Ownership and create rights come from the folder's store
                                    // owner. The address entry is released as soon as its name has
                                    // been copied out.
                                    AddressEntry ownerAddress = Delegation.GetStoreOwnerAsAddressEntry(currFolder);
                                    if (ownerAddress != null)
                                    {
                                        isOwner = Delegation.DoesCurrentUserOwnFolder(ownerAddress);
                                        canCreate = Delegation.CanCreateItems(currFolder);
                                        ownerName = ownerAddress.Name;
                                        ComObjects.Release(ownerAddress);
                                        ownerAddress = null;
                                    }
                                    else
                                    {
                                        ownerName = "";
                                    }

                                    // update current calendar data globals
                                    Globals.currentCalendarFolder.FolderID = currFolder.EntryID;
                                    // These globals are written after the delegation steps. The
                                    // recorded FolderID now matches this folder, so a later
                                    // activation in the same folder skips the whole update.
                                    Globals.currentCalendarFolder.FolderName = currFolder.Name;
                                    Globals.currentCalendarFolder.FolderOwnerName = ownerName;
                                    Globals.currentCalendarFolder.Owner = isOwner;
                                    Globals.currentCalendarFolder.CanCreate = canCreate;
                                    // DelegatorMapped is set to true here whatever the outcome of
                                    // the delegation steps above.
                                    Globals.currentCalendarFolder.DelegatorMapped = true;

                                }
                                // update delegator count global
                                try
                                {
                                    // Refreshed on every folder switch, even when the folder is
                                    // not a calendar. A failure leaves the previous count in the
                                    // global.
                                    Globals.ralsatixDelegatorCount = Delegation.GetDelegatorsCount();
                                }
                                catch (Exception ex)
                                {
                                    _logger.Error("Error in fetching info on number of RALSATIX delegators.", ex);
                                }

                                // Invalidate makes Office query the ribbon's control callbacks
                                // again, so the buttons reflect the updated globals.
                                Globals.ribbon.Invalidate();
                            }
                        }
                        // An exception skips these lines; the catch then releases the folder and
                        // item.
                        ComObjects.Release(currFolder);
                        currFolder = null;
                    }
                    else
                    {
                        // Reached when the item's Parent is not a Folder. The appointment item is
                        // still released below.
                        _logger.Error("Current calendar folder is null.");
                    }
                    ComObjects.Release(currItem);
                    currItem = null;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message, ex);
                // Releases whichever COM objects are still held. The normal path nulls each local
                // right after releasing it, so nothing is released twice.
                if (currFolder != null)
                {
                    ComObjects.Release(currFolder);
                }
                if (currItem != null)
                {
                    ComObjects.Release(currItem);
                }
            }
        }

        /// <summary>
        /// An empty hook for subclasses, run once at construction.
        /// </summary>
        protected virtual void Initialize()
        {

        }

        /// <summary>
        /// An empty hook for subclasses, run first during close handling while Inspector is still
        /// valid.
        /// </summary>
        protected virtual void Close()
        {

        }

        /// <summary>
        /// The appointment reference is released at once because it is only used as a type check.
        /// Any other item type, or an exception while reading CurrentItem, yields null, which
        /// callers must handle.
        /// </summary>
        public static InspectorWrapper GetWrapperFor(Inspector inspector)
        {
            try
            {
                AppointmentItem appt = inspector.CurrentItem as AppointmentItem;
                if (appt != null)
                {
                    ComObjects.Release(appt);
                    return new AppointmentItemWrapper(inspector);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e.Message, e);
            }

            return null;
        }
    }
}
