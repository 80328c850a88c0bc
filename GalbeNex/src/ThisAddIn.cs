/*
 * Wires the add-in into Outlook. Startup creates the config folder and log file, loads settings
 * and the stored sign-in into Globals, builds the REST client and meeting handler, starts the
 * usage-event timer, and wraps every open and later explorer or appointment window. Wrappers are
 * kept in a dictionary by Id until their Closed event removes them. Shutdown stops the timer,
 * posts the session's end event and the queued events, clears the stored session id and detaches
 * the window events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GalbeNex.SecurePerimeter;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;
using GalbeNex.Wrappers;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    /// <summary>
    /// The add-in as Outlook loads it: Outlook creates it, asks it for the ribbon object and
    /// raises Startup and Shutdown.
    /// </summary>
    public class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(ThisAddIn));

        /// <summary>
        /// How often the timer posts a queued usage event, in milliseconds.
        /// </summary>
        private static readonly int ANALYTICS_TIMER_INTERVAL = 1000;

        internal Outlook.Application _outlook;
        internal Outlook.NameSpace _ns;

        /// <summary>
        /// Held in fields because event handlers on a COM collection stop firing once its runtime
        /// wrapper is collected.
        /// </summary>
        private Outlook.Explorers _explorers;
        private Outlook.Inspectors _inspectors;

        /// <summary>
        /// Every explorer and appointment window's wrapper, until its window closes; holding them
        /// keeps their event handlers alive.
        /// </summary>
        private readonly Dictionary<Guid, WrapperClass> _wrappers = new Dictionary<Guid, WrapperClass>();

        public ThisAddIn()
        {
            // Set in the constructor, before Startup, so code run during start-up can already
            // reach the add-in through Globals.
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        /// <summary>
        /// Outlook's major version: 12 is Outlook 2007.
        /// </summary>
        internal int GetOlVersion()
        {
            return Convert.ToInt32(Application.Version.Split('.')[0]);
        }

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Outlook asks for the ribbon before raising Startup, so the ribbon cannot rely on
            // anything Startup sets.
            return new Ribbon();
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // The log file lives in this folder, so the folder is created before logging is
            // configured; an existing folder is left as is.
            Directory.CreateDirectory(Globals.CONFIG_FOLDER);
            ConfigureLogging();
            _logger.InfoFormat("Add-in starting in Outlook {0}", Application.Version);
            // A failure from here on is logged and swallowed, leaving the add-in loaded but only
            // partly set up.
            try
            {
                _outlook = Application;
                _ns = _outlook.GetNamespace("MAPI");

                Globals.RALSATIXSettings = RALSATIXSettings.GetRALSATIXSettings();
                Globals.RALSATIX_REST_SERVICE_URL = Globals.RALSATIXSettings.RALSATIXUrl;
                Globals.LOCALE = Languages.GetTwoLetterISOLanguageName();
                // LoadSignIn assigns this client's token, so the client has to exist first.
                Globals.restApi = new SecurePerimeterRestApi(Globals.RALSATIX_REST_SERVICE_URL);
                LoadSignIn();
                Globals.MeetingRequestHandler = new MeetingRequestHandler.MeetingRequestHandler();
                Delegation.LoadDelegatedFolders();

                UIHelper.StartAnalyticsTimer(ANALYTICS_TIMER_INTERVAL);

                _explorers = _outlook.Explorers;
                _inspectors = _outlook.Inspectors;
                // Windows already open raise no New events, so they are wrapped by hand before
                // subscribing.
                foreach (Outlook.Explorer explorer in _explorers)
                {
                    Explorers_NewExplorer(explorer);
                }
                foreach (Outlook.Inspector inspector in _inspectors)
                {
                    Inspectors_NewInspector(inspector);
                }
                _explorers.NewExplorer += Explorers_NewExplorer;
                _inspectors.NewInspector += Inspectors_NewInspector;
            }
            catch (Exception ex)
            {
                _logger.Error("Add-in start-up failed.", ex);
            }
        }

        /// <summary>
        /// Ends the usage session: its end event and whatever is still queued are posted, and the
        /// stored session id is cleared so that the next start does not end it again.
        /// </summary>
        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            _logger.Info("Add-in shutting down.");
            try
            {
                if (Globals.analyticsTimer != null)
                {
                    Globals.analyticsTimer.Stop();
                }
                // Reuses the shared event data with only the event name changed, so the end event
                // carries the session's other fields.
                Globals.eventData[HeartBeat.ReasonCode.event_name] = "EVT_SESSION_END";
                UIHelper.EnqueueEvents(Globals.eventData);
                // The count taken before the loop bounds it, so the loop stops after that many
                // posts even if the queue does not drain; e.g. 3 queued events allow at most 3
                // calls.
                int queued = Globals.eventsQueue.Count;
                while (!Globals.eventsQueue.IsEmpty && queued-- > 0)
                {
                    UIHelper.PostEvents();
                }
                UIHelper.AddToStorage("SESSION_ID", "", true);
                _explorers.NewExplorer -= Explorers_NewExplorer;
                _inspectors.NewInspector -= Inspectors_NewInspector;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to end the usage session.", ex);
            }
            // Outside the try, so wrappers are dropped even when posting fails.
            _wrappers.Clear();
        }

        /// <summary>
        /// The signed-in user's stored token becomes the client's, and the user's globals follow
        /// it.
        /// </summary>
        internal void LoadSignIn()
        {
            Globals.userEmail = Globals.RALSATIXSettings.DecryptedEmail;
            string accessToken = Globals.RALSATIXSettings.LoadAccessToken();
            if (!string.IsNullOrEmpty(accessToken))
            {
                // Only the text after the first '=' is parsed, and the limit of 2 keeps any '='
                // inside the JSON; e.g. "x={…}" parses "{…}".
                Globals.restApi.OAuthToken = JsonDataHelper.Deserialize<OAuthResponse>(accessToken.Split(new char[] { '=' }, 2)[1]);
                // The null-conditional chain leaves a global null when the token or its scope
                // lacks that part.
                Globals.userId = Globals.restApi.OAuthToken?.Scope?.User;
                Globals.enterpriseId = Globals.restApi.OAuthToken?.Scope?.Partition?.Id.ToString();
                Globals.enterpriseName = Globals.restApi.OAuthToken?.Scope?.PartitionName;
            }
            Globals.userName = UIHelper.GetFromStorage("LOGIN_NAME", true);
        }

        private void Explorers_NewExplorer(Outlook.Explorer explorer)
        {
            AddWrapper(new ExplorerWrapper(explorer));
        }

        /// <summary>
        /// Only appointment windows get a wrapper.
        /// </summary>
        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            InspectorWrapper wrapper = InspectorWrapper.GetWrapperFor(inspector);
            if (wrapper != null)
            {
                AddWrapper(wrapper);
            }
        }

        private void AddWrapper(WrapperClass wrapper)
        {
            wrapper.Closed += Wrapper_Closed;
            // The indexer replaces a wrapper whose Id is already present, where Add would throw.
            _wrappers[wrapper.Id] = wrapper;
        }

        private void Wrapper_Closed(Guid id)
        {
            _wrappers.Remove(id);
        }

        /// <summary>
        /// One log file in the config folder.
        /// </summary>
        private static void ConfigureLogging()
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            // MinimalLock opens the file only for each write, so it is not held locked between
            // writes.
            FileAppender appender = new FileAppender
            {
                File = Globals.CONFIG_FOLDER + @"\GalbeNex.log",
                AppendToFile = true,
                Layout = layout,
                LockingModel = new FileAppender.MinimalLock()
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(LogManager.GetRepository(typeof(ThisAddIn).Assembly), appender);
        }
    }
}
