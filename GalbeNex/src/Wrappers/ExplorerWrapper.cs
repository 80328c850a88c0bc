/*
 * Tracks one Outlook Explorer: builds its ExplorerEx with the Id from the base class, refreshes
 * calendar data and the ribbon whenever the window is activated or switches folder, and cleans up
 * when ExplorerEx reports that it closed. A folder switch simply reruns the Activate handler.
 */
using System;
using GalbeNex.Properties;
using log4net;
using Microsoft.Office.Interop.Outlook;

namespace GalbeNex.Wrappers
{
    internal class ExplorerWrapper : WrapperClass
    {
        #region Public Properties

        public ExplorerEx ExplorerEx { get; private set; }
        public Explorer Explorer { get; private set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// ExplorerEx and Explorer must both be set before ConnectEvents, which dereferences each
        /// of them.
        /// </summary>
        public ExplorerWrapper(Explorer explorer)
        {
            ExplorerEx = new ExplorerEx(explorer, Id);
            Explorer = explorer;
            ConnectEvents();
            _logger.InfoFormat("New Explorer - {0}", Id);
        }

        #endregion Public Constructors

        #region Private Fields

        /// <summary>
        /// Uses ExplorerEx's type, so this class logs under the ExplorerEx logger name.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ExplorerEx));

        #endregion Private Fields

        #region Private Methods

        private void ExplorerWrapper_FolderSwitch()
        {
            _logger.Info("Running event handler for Explorer_FolderSwitch().");

            try
            {
                ExplorerWrapper_Activate();
            }
            catch (System.Exception er)
            {
                _logger.Error(er.Message, er);
            }
        }

        private void ExplorerWrapper_Activate()
        {
            _logger.Info("Running event handler for Explorer Activate event.");
            try
            {
                // If CurrentFolder is null or not a Folder, calendar setup is skipped and an error
                // logged, but the ribbon is still invalidated.
                if (Explorer.CurrentFolder is Folder currentFolder)
                {
                    UIHelper.SetupCurrentCalendarData(currentFolder);
                }
                else
                {
                    _logger.Error("Folder is null (ExplorerWrapper_Activate).");
                }
                if (Globals.ribbon != null)
                {
                    // Asks the ribbon to refresh its controls for the newly current folder.
                    Globals.ribbon.Invalidate();
                }
            }
            catch (System.Exception er)
            {
                _logger.Error(er.Message, er);
            }
        }

        private void _explorerEx_Closed()
        {
            try
            {
                _logger.InfoFormat("Closed Explorer - {0}", Id);
                // DisconnectEvents has to run before ExplorerEx is set to null, because it
                // unsubscribes from ExplorerEx.Closed and would throw otherwise.
                DisconnectEvents();
                OnClosed();
                ExplorerEx = null;
                // Forces a collection and waits for finalizers, so objects this wrapper let go of,
                // including unreachable interop wrappers, are finalized now instead of later.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The casts to ExplorerEvents_10_Event select the Activate event rather than the Activate
        /// method of the same name on Explorer.
        /// </summary>
        private void ConnectEvents()
        {
            ((ExplorerEvents_10_Event)Explorer).Activate += ExplorerWrapper_Activate;
            ((ExplorerEvents_10_Event)Explorer).FolderSwitch += ExplorerWrapper_FolderSwitch;
            ExplorerEx.Closed += _explorerEx_Closed;
        }

        private void DisconnectEvents()
        {
            ((ExplorerEvents_10_Event)Explorer).Activate -= ExplorerWrapper_Activate;
            ((ExplorerEvents_10_Event)Explorer).FolderSwitch -= ExplorerWrapper_FolderSwitch;
            ExplorerEx.Closed -= _explorerEx_Closed;
        }

        #endregion Private Methods
    }
}
