/*
 * Attaches the add-in's command bar menu to one Outlook Explorer and handles its button clicks and
 * its closing. Each click handler logs the button, writes an event name into the shared
 * Globals.eventData, enqueues it through UIHelper, then runs the matching UIHelper action. On
 * close, ExplorerWrapper_Close disconnects events before OnClose tears down the menu, raises
 * Closed for the owner and drops the Explorer reference.
 */
using System;
using GalbeNex.Properties;
using log4net;
using Microsoft.Office.Core;
using MsOutlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    public partial class ExplorerEx
    {

        #region Private Fields

        private static readonly ILog _logger = LogManager.GetLogger(typeof(ExplorerEx));
        /// <summary>
        /// Command bar whose layout the toolbar part of this class loads from and saves to user
        /// settings; saving is skipped while it is null.
        /// </summary>
        private CommandBar _commandBar;
        private CommandBarButton _imageButton;
        private CommandBarPopup _popupButton;
        private CommandBarButton _scheduleMeetingButton;
        private CommandBarButton _showSettingsButton;
        private CommandBarButton _showHelpButton;
        private CommandBarButton _showAboutDialogButton;
        private CommandBarButton _showSchedulingDefaultsButton;
        private CommandBarButton _meetNowButton;

        private OutlookWindow32 _win;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        /// Raised from OnClose after the menu is destroyed; ExplorerWrapper subscribes to tear
        /// itself down.
        /// </summary>
        public event ExplorerClosedDelegate Closed;

        #endregion Public Events

        #region Public Properties

        public MsOutlook.Explorer Explorer { get; private set; }

        /// <summary>
        /// String form of the Guid given to the constructor; ExplorerWrapper passes its own Id.
        /// </summary>
        public string Id { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Explorer and Id are assigned before ConnectEvents and CreateMenu run, so both are
        /// already set when those calls are made; the window helper is created last.
        /// </summary>
        public ExplorerEx(MsOutlook.Explorer explorer, Guid guid)
        {
            Explorer = explorer;
            Id = guid.ToString();
            ConnectEvents();
            CreateMenu();
            _win = new OutlookWindow32(Explorer);
        }

        #endregion Public Constructors

        #region Private Methods

        private void ExplorerWrapper_Close()
        {
            DisconnectEvents();
            OnClose();
        }

        /// <summary>
        /// Closed is raised before Explorer is cleared, so subscribers still see the Explorer. If
        /// DestroyMenu or a subscriber throws, the rest of the block is skipped, Explorer stays
        /// set, and the error is only logged.
        /// </summary>
        private void OnClose()
        {
            try
            {
                _win = null;
                DestroyMenu();
                if (Closed != null)
                    Closed();
                Explorer = null;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to close explorer menu", ex);
            }
        }

        /// <summary>
        /// Explorer.GetHashCode tells explorers apart in the log. CancelDefault is left untouched,
        /// so the default handling of the click is not cancelled; the same holds for the handlers
        /// below.
        /// </summary>
        private void MeetNow(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            // Globals.eventData is shared, so each handler overwrites the event name key before
            // enqueuing; keys set by one handler stay for later events unless overwritten.
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_START_INSTANT_MEETING_CLICK";
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.MeetNow();
        }

        private void ShowSchedulingDefaultsDialog(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_DEFAULT_SETTINGS_CLICK";
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.ShowSchedulingDefaultsDialog(Globals.MeetingRequestHandler);
        }

        private void ShowAboutDialog(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_ABOUT_CLICK";
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.ShowAboutDialog();
        }

        private void ShowHelp(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_HELP_CLICK";
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.ShowHelp();
        }

        private void ScheduleMeeting(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_SCHEDULE_MEETING_CLICK";
            // Only this handler sets useMyMeetingId and nothing here clears it, so the value is
            // still in Globals.eventData when other buttons enqueue events later.
            Globals.eventData[HeartBeat.ReasonCode.useMyMeetingId] = Globals.RALSATIXSettings.UseMyMeetingId.ToString();
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.CreateNewMeetingItem(Globals.MeetingRequestHandler);

        }

        private void ShowSettingsDialog(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            _logger.InfoFormat("Explorer - {0} User clicked - {1}", Explorer.GetHashCode(), Ctrl.Id);
            Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_UA_EDIT_ACCOUNT_CLICK";
            UIHelper.EnqueueEvents(Globals.eventData);
            UIHelper.ShowSettingsDialog(Globals.MeetingRequestHandler);
        }

        #endregion Private Methods
    }
}
