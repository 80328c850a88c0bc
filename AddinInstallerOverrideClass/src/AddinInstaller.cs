/*
 * Hooks into the System.Configuration.Install installer lifecycle and reports install, upgrade,
 * rollback and uninstall progress as analytics events to an HTTP API. The constructor creates the
 * logger, fetches an OAuth2 app token once and takes a snapshot of the previous install and the
 * machine details. Each Before* handler refreshes that snapshot, takes a new session id, and posts
 * a start event, an outcome event and an end event. Every event goes through PostAnalyticsEvent,
 * then AnalyticsPost and RawRequest, which serialize it to JSON and send it through the system
 * proxy when one applies. Almost every failure is logged and swallowed, so network or registry
 * problems turn into null or default results rather than exceptions.
 */
using AddinInstallerOverrideClass.SecurePerimeter.Models;
using AddinInstallerOverrideClass.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Win32;

namespace AddinInstallerOverrideClass
{
    /// <summary>
    /// RunInstaller(true) lets the installer tooling find and create this class by reflection, so
    /// it needs a public parameterless constructor.
    /// </summary>
    [RunInstaller(true)]
    public class AddinInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// The base address can be overridden by an environment variable that is read once, when
        /// the type is initialized; if the variable is unset, the built-in default is used.
        /// </summary>
        private static readonly string apiServerUri = Environment.GetEnvironmentVariable("GALBENEX_SERVICE_URL") ?? "https://api.vendor.example";
        private static readonly string JSON_CONTENT_TYPE = "application/json; charset=utf-8";
        private static readonly int HTTP_TIMEOUT = 30000;
        /// <summary>
        /// Static fields are initialized in textual order, so this copy depends on apiServerUri
        /// being declared above it; if the two were swapped, this field would be null and analytics
        /// URLs would lose their host.
        /// </summary>
        private static readonly string analyticsBaseURL = apiServerUri;

        //URI definitions
        private static readonly string OAUTH2_TOKEN_URL = "/oauth2/token";
        /// <summary>
        /// Format placeholders: {0} is the app access token and {1} is the analytics session id,
        /// both filled in by PostAnalyticsEvent.
        /// </summary>
        private static readonly string POST_ANALYTICS_DATA_URI = "/seamapi/v1/indigostats/app/arrow?access_token={0}&sid={1}";

        /// <summary>
        /// Set once, in the constructor, and read by every PostAnalyticsEvent call; if it is null,
        /// every post fails inside PostAnalyticsEvent's try block and nothing is sent.
        /// </summary>
        private AppAccessTokenResponse appAccessToken;
        /// <summary>
        /// The remaining string fields are a shared snapshot that CheckExistingVersion and
        /// GetSystemInformation write and SetAnalyticsData copies into each event, so those two
        /// must run before events are built.
        /// </summary>
        private string targetVersion;
        private string sessionId;
        private string windowsVersion;
        private string windowsBitness;
        private string outlookVersion;
        private string outlookBitness;
        private string dotnetInstalled;
        private string vstoInstalled;
        private string outlookInstalled;
        private string windowsServicePack;
        private string isWordInstalled;
        private string proxyEnabled;
        private string isPerMachine;
        private string isPerUser;
        private string existingVersion;
        private string userName;
        private string packageType;
        /// <summary>
        /// True whenever the settings file exists, even if it holds no ASSEMBLYVERSION line;
        /// OnBeforeInstall treats that case as an upgrade.
        /// </summary>
        private bool isUpgrade;
        private Logger _logger;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The logger is created first because every later step logs through it. The token request
        /// and the two snapshot calls run here, before any installer event, so the handlers can
        /// post at once.
        /// </summary>
        public AddinInstaller()
        { 
            _logger = new Logger();
            // If GetAppAccessToken returns null the field ends up null.
            appAccessToken = GetAppAccessToken();
            // The version and system snapshot taken here is refreshed again by each Before*
            // handler.
            existingVersion = CheckExistingVersion();
            GetSystemInformation();

            InitializeComponent();
            // These base-class events are raised inside base.Install, base.Rollback and
            // base.Uninstall, so the handlers run within the try blocks of the overrides below.
            this.BeforeInstall += new InstallEventHandler(OnBeforeInstall);
            this.BeforeRollback += new InstallEventHandler(OnBeforeRollback);
            this.BeforeUninstall += new InstallEventHandler(OnBeforeUninstall);
        }

        /// <summary>
        /// Sends, in order, a session start event, then either an upgrade event or a fresh-install
        /// event, then a session end event. The end event is sent even when the try block fails.
        /// </summary>
        public void OnBeforeInstall(object sender, InstallEventArgs e)
        {
            try
            {
                // The snapshot is re-read here because the settings file or the machine state may
                // differ from when the object was constructed.
                existingVersion = CheckExistingVersion();
                GetSystemInformation();
                if (_logger != null)
                {
                    this._logger.writeLog("Running OnBeforeInstall Handler.");
                }
                // The session id is read from a freshly created Analytics object and stored, so
                // every later event in this run and in the overrides reuses the same id.
                var sessionStartAnalyticsEvent = new Analytics();
                this.sessionId = sessionStartAnalyticsEvent.SessionId;
                sessionStartAnalyticsEvent.EventName = "EVT_SESSION_START";
                // VERSION comes from the installer context parameters; if it is absent, the lookup
                // yields null and events carry a null version.
                targetVersion = Context.Parameters["VERSION"];
                SetAnalyticsData(sessionStartAnalyticsEvent);
                sessionStartAnalyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(sessionStartAnalyticsEvent);

                // Example: a settings file exists but has no ASSEMBLYVERSION line, so
                // existingVersion is null but isUpgrade is true, and the upgrade event is sent.
                if (!string.IsNullOrEmpty(existingVersion) || isUpgrade)
                {
                    var deployInstallAnalyticsEvent = new Analytics();
                    deployInstallAnalyticsEvent.SessionId = this.sessionId;
                    deployInstallAnalyticsEvent.EventName = "EVT_DEPLOY_INSTALL_UPGRADE";
                    deployInstallAnalyticsEvent.EventData.Version = targetVersion;
                    SetAnalyticsData(deployInstallAnalyticsEvent);
                    PostAnalyticsEvent(deployInstallAnalyticsEvent);
                }
                else
                {
                    var deployInstallAnalyticsEvent = new Analytics();
                    deployInstallAnalyticsEvent.SessionId = this.sessionId;
                    deployInstallAnalyticsEvent.EventName = "EVT_DEPLOY_INSTALL_ADDIN";
                    SetAnalyticsData(deployInstallAnalyticsEvent);
                    deployInstallAnalyticsEvent.EventData.Version = targetVersion;
                    PostAnalyticsEvent(deployInstallAnalyticsEvent);
                }
            }
            catch (Exception ex)
            {
                // If the failure happened before the session id was assigned, this event carries
                // whatever sessionId holds from an earlier run, or null.
                var analyticsErrorEvent = new Analytics();
                analyticsErrorEvent.EventName = "EVT_DEPLOY_INSTALL_FAILURE";
                analyticsErrorEvent.SessionId = sessionId;
                SetAnalyticsData(analyticsErrorEvent);
                analyticsErrorEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsErrorEvent);
                if (_logger != null)
                {
                    this._logger.writeLog("Installation failed: " + ex.Message);
                }
            }
            // The end event gets only the session id and the version, not the system details from
            // SetAnalyticsData.
            var analyticsEvent = new Analytics();
            analyticsEvent.SessionId = this.sessionId;
            analyticsEvent.EventName = "EVT_SESSION_END";
            analyticsEvent.EventData.Version = targetVersion;
            PostAnalyticsEvent(analyticsEvent);
        }

        /// <summary>
        /// Mirrors OnBeforeInstall but reports failure events. Unlike the install path, the choice
        /// here ignores isUpgrade and depends only on a non-empty existingVersion.
        /// </summary>
        public void OnBeforeRollback(object sender, InstallEventArgs e)
        {
            try
            {
                existingVersion = CheckExistingVersion();
                GetSystemInformation();
                if (_logger != null) 
                { 
                    _logger.writeLog("Running OnBeforeInstall Handler."); 
                }
                var sessionStartAnalyticsEvent = new Analytics();
                this.sessionId = sessionStartAnalyticsEvent.SessionId;
                sessionStartAnalyticsEvent.EventName = "EVT_SESSION_START";
                targetVersion = Context.Parameters["VERSION"];
                SetAnalyticsData(sessionStartAnalyticsEvent);
                sessionStartAnalyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(sessionStartAnalyticsEvent);

                if (!string.IsNullOrEmpty(existingVersion))
                {
                    var deployInstallUpgradeFailureAnalyticsEvent = new Analytics();
                    deployInstallUpgradeFailureAnalyticsEvent.SessionId = this.sessionId;
                    deployInstallUpgradeFailureAnalyticsEvent.EventName = "EVT_DEPLOY_INSTALL_UPGRADE_FAILURE";
                    deployInstallUpgradeFailureAnalyticsEvent.EventData.Version = targetVersion;
                    SetAnalyticsData(deployInstallUpgradeFailureAnalyticsEvent);
                    PostAnalyticsEvent(deployInstallUpgradeFailureAnalyticsEvent);

                }
                else
                {
                    // A fresh install that rolls back is reported with the fixed error text
                    // "Rollback." because no exception is available here.
                    var deployInstallEvent = new Analytics();
                    deployInstallEvent.EventName = "EVT_DEPLOY_INSTALL_FAILURE";
                    deployInstallEvent.EventData.ErrorInfo = "Rollback.";
                    deployInstallEvent.SessionId = this.sessionId;
                    SetAnalyticsData(deployInstallEvent);
                    deployInstallEvent.EventData.Version = targetVersion;
                    PostAnalyticsEvent(deployInstallEvent);
                }
                // This end event sits inside the try block, so an exception earlier in the handler
                // means no session end is sent for the rollback.
                var analyticsEvent = new Analytics();
                analyticsEvent.SessionId = this.sessionId;
                analyticsEvent.EventName = "EVT_SESSION_END";
                analyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsEvent);
            }
            catch (Exception ex)
            {
                // The catch only logs; no failure event is posted from the rollback handler.
                if (_logger != null)
                {
                    this._logger.writeLog("Rollback failed: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends session start, uninstall and session end events; the end event follows the
        /// try/catch, so it is sent on failure too.
        /// </summary>
        public void OnBeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                existingVersion = CheckExistingVersion();
                GetSystemInformation();
                if (_logger != null) { _logger.writeLog("Running OnBeforeUninstall Handler."); }
                // Unlike the other handlers, the start event here skips SetAnalyticsData, so it
                // carries only the session id and the version.
                var sessionStartAnalyticsEvent = new Analytics();
                this.sessionId = sessionStartAnalyticsEvent.SessionId;
                sessionStartAnalyticsEvent.EventName = "EVT_SESSION_START";
                targetVersion = Context.Parameters["VERSION"];
                sessionStartAnalyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(sessionStartAnalyticsEvent);

                var deployUninstallAnalyticsEvent = new Analytics();
                deployUninstallAnalyticsEvent.EventName = "EVT_DEPLOY_UNINSTALL";
                deployUninstallAnalyticsEvent.SessionId = this.sessionId;
                deployUninstallAnalyticsEvent.EventData.Version = targetVersion;
                SetAnalyticsData(deployUninstallAnalyticsEvent);
                PostAnalyticsEvent(deployUninstallAnalyticsEvent);

            }
            catch (Exception ex)
            {
                var analyticsEvent = new Analytics();
                analyticsEvent.EventName = "EVT_DEPLOY_UNINSTALL_FAILURE";
                analyticsEvent.EventData.ErrorInfo = ex.Message;
                analyticsEvent.SessionId = this.sessionId;
                SetAnalyticsData(analyticsEvent);
                analyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsEvent);
                if (_logger != null)
                {
                    this._logger.writeLog("Error in uninstall: " + ex.Message);
                }
            }
            var analyticsSessionEndEvent = new Analytics();
            analyticsSessionEndEvent.SessionId = this.sessionId;
            analyticsSessionEndEvent.EventName = "EVT_SESSION_END";
            analyticsSessionEndEvent.EventData.Version = targetVersion;
            PostAnalyticsEvent(analyticsSessionEndEvent);
        }
        
        /// <summary>
        /// base.Install raises BeforeInstall first, so OnBeforeInstall runs inside this try.
        /// Exceptions are reported and logged but not rethrown, so Install returns normally to the
        /// caller.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            try
            {
                base.Install(stateSaver);
            }
            catch (Exception ex)
            {
                var analyticsEvent = new Analytics();
                analyticsEvent.EventName = "EVT_DEPLOY_INSTALL_FAILURE";
                analyticsEvent.EventData.ErrorInfo = ex.Message;
                // sessionId here is the value OnBeforeInstall stored, or null if that handler did
                // not get far enough to set it.
                analyticsEvent.SessionId = sessionId;
                SetAnalyticsData(analyticsEvent);
                analyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsEvent);
                if (_logger != null)
                {
                    this._logger.writeLog("Error in Install event." + ex.Message);
                }
            }

        }

        /// <summary>
        /// No hook exists for commit; this passes straight through, and any exception from
        /// base.Commit propagates.
        /// </summary>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        /// <summary>
        /// Same pattern as Install: a failing base rollback posts an install-failure event and the
        /// exception is swallowed.
        /// </summary>
        public override void Rollback(IDictionary savedState)
        {
            try
            {
                base.Rollback(savedState);
            }
            catch (Exception ex)
            {
                var analyticsEvent = new Analytics();
                analyticsEvent.EventName = "EVT_DEPLOY_INSTALL_FAILURE";
                analyticsEvent.EventData.ErrorInfo = ex.Message;
                analyticsEvent.SessionId = sessionId;
                SetAnalyticsData(analyticsEvent);
                analyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsEvent);
                if (_logger != null)
                {
                    this._logger.writeLog("Error in Rollback event." + ex.Message);
                }

            }
        }

        /// <summary>
        /// A failing base uninstall posts an uninstall-failure event with the exception message;
        /// the exception is not rethrown.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                base.Uninstall(savedState);
            }
            catch (Exception ex)
            {
                var analyticsEvent = new Analytics();
                analyticsEvent.EventName = "EVT_DEPLOY_UNINSTALL_FAILURE";
                analyticsEvent.EventData.ErrorInfo = ex.Message;
                analyticsEvent.SessionId = sessionId;
                SetAnalyticsData(analyticsEvent);
                analyticsEvent.EventData.Version = targetVersion;
                PostAnalyticsEvent(analyticsEvent);
                if (_logger != null)
                {
                    this._logger.writeLog("Error in Uninstall event." + ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the shared snapshot fields onto the event. It also overwrites Version with
        /// targetVersion, so callers that set Version before or after calling this end up with the
        /// same value.
        /// </summary>
        public void SetAnalyticsData(Analytics analyticsEvent)
        {
            analyticsEvent.EventData.Version = targetVersion;
            analyticsEvent.EventData.WindowsVersion = windowsVersion;
            analyticsEvent.EventData.WindowsBitness = windowsBitness;
            analyticsEvent.EventData.WindowsServicePack = windowsServicePack;
            analyticsEvent.EventData.OutlookBitness = outlookBitness;
            analyticsEvent.EventData.OutlookInstalled = outlookInstalled;
            analyticsEvent.EventData.OutlookVersion = outlookVersion;
            analyticsEvent.EventData.DotNetInstalled = dotnetInstalled;
            analyticsEvent.EventData.VstoInstalled = vstoInstalled;
            analyticsEvent.EventData.IsWordInstalled = isWordInstalled;
            analyticsEvent.EventData.ProxyEnabled = proxyEnabled;
            // Convert.ToBoolean turns "true" and "false" (any case) into bools and null into
            // false, so per-machine and per-user read false before a package type is known.
            analyticsEvent.EventData.IsPerMachine = Convert.ToBoolean(isPerMachine);
            analyticsEvent.EventData.IsPerUser = Convert.ToBoolean(isPerUser);
            analyticsEvent.EventData.UserName = userName;
            analyticsEvent.EventData.PackageType = packageType;
            analyticsEvent.EventData.IsUpgrade = isUpgrade;
        }

        /// <summary>
        /// Looks for the settings file in the roaming ApplicationData folder and reads it as lines
        /// of KEY=value with encrypted values. It returns the decrypted ASSEMBLYVERSION, or null if
        /// the file, the key or decryption is missing. A decrypted EMAIL also fills userName as a
        /// side effect.
        /// </summary>
        public string CheckExistingVersion()
        {
            string version = null;

            string key = "<settings-encryption-key>";
            string configFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Example Vendor\Outlook Addin\config\VendorSettings.settings";

            try
            {
                if (File.Exists(configFile))
                {
                    // This is set before the file is parsed, so an unreadable or empty file still
                    // counts as an upgrade.
                    isUpgrade = true;
                    string[] allLines = File.ReadAllLines(configFile);
                    foreach (var line in allLines)
                    {
                        // The count of 2 keeps any '=' inside the value: "EMAIL=a=b" splits into
                        // "EMAIL" and "a=b". A line equal to a key name but with no '=' gives a
                        // one-element array, and reading index 1 throws into the catch below.
                        var keyValue = line.Split(new char[] { '=' }, 2);
                        if (string.Equals(keyValue[0], "EMAIL", StringComparison.CurrentCultureIgnoreCase))
                        {
                            userName = Encryption.Decrypt(keyValue[1], key);
                        }
                        else if (string.Equals(keyValue[0], "ASSEMBLYVERSION", StringComparison.CurrentCultureIgnoreCase))
                        {
                            version = Encryption.Decrypt(keyValue[1], key);
                            // Stopping here means an EMAIL line that comes after ASSEMBLYVERSION
                            // is never read.
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
            }

            return version;

        }

        /// <summary>
        /// Returns true if any subkey under the NDP setup key starts with "v4", such as "v4" or
        /// "v4.0". A missing key makes subKeys null, the loop throws, the catch logs it, and the
        /// method returns false.
        /// </summary>
        private bool CheckDotNetv4Installed()
        {
            var isDotNetFour = false;
            try
            {
                // An empty machine name opens the local machine's HKEY_LOCAL_MACHINE.
                var remoteBaseKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, "");
                using (var subKeys = remoteBaseKey.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
                {
                    foreach (string subKeyName in subKeys.GetSubKeyNames())
                    {
                        if (subKeyName.StartsWith("v4"))
                        {
                            isDotNetFour = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
            }
            return isDotNetFour;
        }

        /// <summary>
        /// Fills the OS, Office, .NET, proxy and package fields that SetAnalyticsData copies into
        /// events. One try covers every step, so an exception keeps the fields already set and
        /// leaves the rest at their previous values.
        /// </summary>
        private void GetSystemInformation()
        {
            try
            {
                var isVstoRuntimeInstalled = false;
                var os = System.Environment.OSVersion;
                windowsServicePack = os.ServicePack.ToString();
                // This reports the operating system's bitness, not the process's, so a 32-bit
                // installer on 64-bit Windows still reports "x64".
                windowsBitness = Environment.Is64BitOperatingSystem ? "x64" : "x86";
                windowsVersion = os.Version.ToString();
                outlookBitness = GetOutlookBitness();
                var isProxyEnable = false;
                const string keyName = @"Software\Microsoft\Windows\CurrentVersion\Internet Settings";
                var key = Registry.CurrentUser.OpenSubKey(keyName);
                if (key != null)
                {
                    var proxyEnableValue = key.GetValue("ProxyEnable");
                    // ProxyEnable is the per-user Internet Settings switch; only a value whose
                    // text is "1" counts as enabled.
                    isProxyEnable = proxyEnableValue != null && proxyEnableValue.ToString() == "1";
                }
                // Convert.ToString on a bool gives "True" or "False", while the .NET, Word and
                // Outlook fields below use lowercase "true" and "false".
                proxyEnabled = Convert.ToString(isProxyEnable);
                // The local behind this field is assigned once as false above and not changed, so
                // the field is always "False".
                vstoInstalled = Convert.ToString(isVstoRuntimeInstalled);
                dotnetInstalled = CheckDotNetv4Installed() ? "true" : "false";
                // An application counts as installed when its App Paths executable exists and has
                // a non-zero major file version. A missing registry entry or file gives 0, which
                // means "false".
                isWordInstalled = GetMajorVersion(GetAppPath("winword.exe")) == 0 ? "false" : "true";
                outlookInstalled = GetMajorVersion(GetAppPath("outlook.exe")) == 0 ? "false" : "true";

                // PACKAGE comes from the installer context parameters; EXE and PERUSER both map to
                // a per-user install. A non-empty value other than the three listed matches no
                // branch and leaves the earlier package fields unchanged.
                var package = Context.Parameters["PACKAGE"];
                if (!string.IsNullOrEmpty(package))
                {
                    if (string.Equals(package, "EXE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isPerUser = "true";
                        isPerMachine = "false";
                        packageType = "EXE";
                    }
                    else if (string.Equals(package, "PERUSER", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isPerUser = "true";
                        isPerMachine = "false";
                        packageType = "PerUser";
                    }
                    else if (string.Equals(package, "PERMACHINE", StringComparison.CurrentCultureIgnoreCase))
                    {
                        isPerMachine = "true";
                        isPerUser = "false";
                        packageType = "PerMachine";
                    }
                }
                else
                {
                    // With no PACKAGE parameter, the install is treated as a per-user package.
                    isPerUser = "true";
                    isPerMachine = "false";
                    packageType = "PerUser";
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
            }
        }
        /// <summary>
        /// Resolves an executable through the App Paths registry key by reading the key's default
        /// value: HKEY_CURRENT_USER first, then HKEY_LOCAL_MACHINE if nothing was found. It returns
        /// an empty string when neither has it and null only when the outer catch fires.
        /// </summary>
        private string GetAppPath(string exeName)
        {
            try
            {
                var appPathValue = String.Empty;

                RegistryKey appPath = Registry.CurrentUser;
                try
                {
                    // If the key exists but has no default value, GetValue returns null and
                    // ToString throws into the empty catch, leaving appPathValue empty so the
                    // machine-wide lookup runs.
                    appPath = appPath.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName, false);
                    if (appPath != null)
                    {
                        appPathValue = appPath.GetValue(String.Empty).ToString();
                        appPath.Close();
                    }
                }
                catch
                {
                }

                // appPath is pointed at the machine root before the check, so the Close below has
                // a key to close whether or not the second lookup runs.
                appPath = Registry.LocalMachine;
                if (String.IsNullOrEmpty(appPathValue))
                {
                    try
                    {
                        appPath = appPath.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName, false);
                        if (appPath != null)
                            appPathValue = appPath.GetValue(String.Empty).ToString();
                    }
                    catch
                    {
                    }
                }

                if (appPath != null)
                    appPath.Close();

                return appPathValue;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the file's major version, such as 16 for a file versioned 16.0.x, or 0 when the
        /// path is null, empty or missing, or the version info can't be read.
        /// </summary>
        private int GetMajorVersion(string path)
        {
            var fileVersion = 0;
            if (File.Exists(path))
            {
                try
                {
                    FileVersionInfo version = FileVersionInfo.GetVersionInfo(path);
                    fileVersion = version.FileMajorPart;
                }
                catch
                {
                }
            }
            return fileVersion;
        }

        /// <summary>
        /// Defaults to "x86" and reads the Bitness value only for Outlook 14 or later, where the
        /// Office key has the form "Software\Microsoft\Office\16.0\Outlook" for major version 16.
        /// If the key lacks Bitness, the null ToString throws, and the default is returned after
        /// logging.
        /// </summary>
        private string GetOutlookBitness()
        {
            var outlookBitness = "x86";
            try
            {
                var nMajorVersion = GetMajorVersion(this.GetAppPath("outlook.exe"));
                if (nMajorVersion >= 14)
                {
                    var outlookKeyPath = String.Format(@"Software\Microsoft\Office\{0}.0\Outlook", nMajorVersion);
                    var outlookKey = Registry.LocalMachine.OpenSubKey(outlookKeyPath);
                    if (outlookKey != null)
                        outlookBitness = outlookKey.GetValue("Bitness").ToString();
                }
            }
            catch (Exception ex)
            {
                this._logger.writeLog(ex.Message);
            }
            return outlookBitness;
        }

        /// <summary>
        /// The two short overloads fill the missing headers, body and cookies with null and
        /// delegate to the full RawRequest.
        /// </summary>
        private WebResponse RawRequest(WebRequest request)
        {
            return RawRequest(request, null, null, null);
        }

        private WebResponse RawRequest(WebRequest request, WebHeaderCollection requestHeaders, byte[] requestBody)
        {
            return RawRequest(request, requestHeaders, requestBody, null);
        }

        /// <summary>
        /// Adds JSON content type, a 30-second timeout, headers, cookies and the system proxy to
        /// the request, writes the body for non-GET methods, then sends it. Any failure is logged,
        /// and null is returned instead of an exception.
        /// </summary>
        private WebResponse RawRequest(WebRequest request, WebHeaderCollection requestHeaders, byte[] requestBody, CookieCollection requestCookies)
        {
            try
            {
                IWebProxy systemProxy = null;
                request.ContentType = JSON_CONTENT_TYPE;
                request.Timeout = HTTP_TIMEOUT;

                if (requestHeaders != null)
                {
                    request.Headers.Add(requestHeaders);
                }

                if (requestCookies != null)
                {
                    string cookies = string.Empty;
                    foreach (Cookie cookie in requestCookies)
                    {
                        // Cookies are joined as "name=value;" pairs, so two cookies a=1 and b=2
                        // become "a=1;b=2;".
                        cookies += string.Format("{0}={1};", cookie.Name, cookie.Value);
                    }
                    if (!string.IsNullOrEmpty(cookies))
                    {
                        request.Headers[HttpRequestHeader.Cookie] = cookies;
                    }
                }
                // The system proxy is applied only when it yields a proxy URI with a host for this
                // target and the target is not on the bypass list. In that case the default
                // network credentials are attached so an authenticating proxy can be passed.
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                if (proxy != null)
                {
                    if (_logger != null)
                    {
                        this._logger.writeLog("Proxy returned by GetSystemWebProxy()");
                    }
                    var targetUri = new Uri(request.RequestUri.ToString());
                    if (targetUri != null)
                    {
                        if (_logger != null)
                        {
                            this._logger.writeLog("Uri from request.RequestUri.ToString(): " + request.RequestUri.GetLeftPart(UriPartial.Path));
                        }
                        var proxyUri = proxy.GetProxy(targetUri);
                        if (proxyUri != null &&
                                !string.IsNullOrEmpty(proxyUri.Host) &&
                                !proxy.IsBypassed(targetUri))
                        {
                            if (CredentialCache.DefaultNetworkCredentials == null)
                            {
                                if (_logger != null)
                                {
                                    this._logger.writeLog("CredentialCache.DefaultNetworkCredentials == null");
                                }
                            }
                            else
                            {
                                systemProxy = proxy;
                                systemProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                                if (!object.ReferenceEquals(request.Proxy, systemProxy))
                                {
                                    request.Proxy = systemProxy;
                                    _logger.writeLog("request.Proxy set to systemProxy");
                                }
                                else
                                {
                                    _logger.writeLog("request.Proxy previously set to systemProxy");
                                }
                            }
                        }
                        else
                        {
                            // This branch only logs why no proxy was applied; the request keeps
                            // its existing proxy setting.
                            if (proxyUri == null)
                            {
                                _logger.writeLog("proxyUri == null for " + targetUri.GetLeftPart(UriPartial.Path));
                            }
                            else
                            {
                                _logger.writeLog("proxyUri != null for " + targetUri.GetLeftPart(UriPartial.Path));
                            }
                            if (!string.IsNullOrEmpty(proxyUri.Host))
                            {
                                _logger.writeLog("proxyUri.Host == " + proxyUri.Host);
                            }
                            else
                            {
                                _logger.writeLog("proxyUri.Host == null string");
                            }
                            if (proxy.IsBypassed(targetUri))
                            {
                                _logger.writeLog("Proxy bypassed for " + targetUri.GetLeftPart(UriPartial.Path));
                            }
                            else
                            {
                                _logger.writeLog("Proxy not bypassed for " + targetUri.GetLeftPart(UriPartial.Path));
                            }
                        }
                    }
                    else
                    {
                        _logger.writeLog("Uri from request.RequestUri.ToString() is null");
                    }
                }
                else
                {
                    _logger.writeLog("No proxy returned by GetSystemWebProxy()");
                }
                // Non-GET requests always get an explicit ContentLength, 0 when there is no body,
                // and the body is written before GetResponse.
                if (request.Method.ToUpper() != "GET")
                {
                    request.ContentLength = 0;
                    if (requestBody != null && requestBody.Length > 0)
                    {
                        request.ContentLength = requestBody.Length;
                        Stream upLoadStream = request.GetRequestStream();
                        upLoadStream.Write(requestBody, 0, requestBody.Length);
                        upLoadStream.Close();
                    }
                }
                WebResponse response = null;
                Stopwatch sw = new Stopwatch();
                try
                {
                    sw.Start();
                    _logger.writeLog("Request URL: " + request.RequestUri.GetLeftPart(UriPartial.Path));
                    // The stopwatch in the finally block times this call whether it succeeds,
                    // fails or is rethrown.
                    response = request.GetResponse();
                }
                catch (WebException webEx)
                {
                    _logger.writeLog("RawRequest WebException: " + webEx.Message);
                    // An exception raised inside this catch, for example when there is no HTTP
                    // response, is not caught by the sibling catch below; it reaches the outer
                    // catch, which returns null.
                    HttpWebResponse httpResponse = webEx.Response as HttpWebResponse;

                    StringBuilder ret = new StringBuilder();
                    for (int offset = 0; offset < httpResponse.Headers.Count; offset++)
                    {
                        ret.AppendFormat("Web response header name : {0}, Value : {1}", httpResponse.Headers.Keys[offset], httpResponse.Headers[offset]);
                        ret.AppendLine();
                    }

                    _logger.writeLog(ret.ToString());
                    var statusCode = httpResponse.StatusCode;
                    httpResponse.Close();

                    // A 401 is swallowed, so response stays null and null is returned. A 407 and
                    // every other status are rethrown, then turned into null by the outer catch.
                    if (statusCode == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        _logger.writeLog("Proxy Failure");
                        throw;
                    }
                    else if (statusCode == HttpStatusCode.Unauthorized)
                    {
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    _logger.writeLog("RawRequest Exception: " + ex.Message);
                    throw;
                }
                finally
                {
                    sw.Stop();
                    _logger.writeLog("Time Taken to complete raw request: " + sw.Elapsed.TotalSeconds);
                }
                return response;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Posts to the API server. An address that is not a valid URI makes WebRequest.Create
        /// throw, and null is returned.
        /// </summary>
        private HttpWebResponse ResponsePost(string resourcePath, byte[] requestBody)
        {
            try
            {
                // Not a valid URI makes WebRequest.Create throw; the catch then logs it and
                // returns null.
                WebRequest request = WebRequest.Create(apiServerUri + resourcePath);
                request.Method = HttpMethodType.POST.ToString();
                return RawRequest(request, null, requestBody) as HttpWebResponse;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Serializes the request as UTF-8 JSON, posts it, and deserializes the body into T. Any
        /// failure, including a null response from ResponsePost, gives default(T), which is null
        /// for these reference types.
        /// </summary>
        private T FetchToken<T, R>(string resourcePath, R request) where T : SecurePerimeterResponse
        {
            try
            {
                byte[] requestBodyBytes = null;
                if (request != null)
                {
                    var requestBody = JsonDataHelper.Serialize<R>(request);
                    requestBodyBytes = Encoding.UTF8.GetBytes(requestBody);
                }
                // A null response passes the first using but throws on GetResponseStream, which
                // lands in the catch.
                using (var response = ResponsePost(resourcePath, requestBodyBytes))
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    var deserializedResponse = JsonDataHelper.Deserialize<T>(reader.ReadToEnd());
                    // StatusCode comes from the HTTP response itself and overwrites whatever the
                    // JSON body deserialized into that property.
                    deserializedResponse.StatusCode = (int)response.StatusCode;
                    _logger.writeLog("Token Request Response Status Code: " + deserializedResponse.StatusCode);
                    return deserializedResponse;
                }
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return default(T);
            }
        }

        private HttpWebResponse AnalyticsResponsePost(string resourcePath, byte[] requestBody)
        {
            try
            {
                // analyticsBaseURL equals apiServerUri, so this posts to the same host as
                // ResponsePost.
                WebRequest request = WebRequest.Create(analyticsBaseURL + resourcePath);
                request.Method = HttpMethodType.POST.ToString();
                return RawRequest(request, null, requestBody) as HttpWebResponse;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Posts the event as UTF-8 and returns only its status code; the response body is ignored.
        /// </summary>
        private T AnalyticsPost<T, R>(string resourcePath, R request) where T : SecurePerimeterResponse
        {
            try
            {
                byte[] requestBodyBytes = null;
                if (request != null)
                {
                    var requestBody = JsonDataHelper.Serialize<R>(request);
                    requestBodyBytes = Encoding.UTF8.GetBytes(requestBody);
                }
                // A null response from AnalyticsResponsePost makes the next StatusCode read throw,
                // and the catch returns default(T).
                var response = AnalyticsResponsePost(resourcePath, requestBodyBytes);
                var statusResponse = new SecurePerimeterResponse();
                statusResponse.StatusCode = (int)response.StatusCode;
                response.Close();
                _logger.writeLog("POST Response Status Code: " + statusResponse.StatusCode);
                // The object is created as the base type, so this cast succeeds only when T is
                // SecurePerimeterResponse, as in the call from PostAnalyticsEvent.
                return (T)statusResponse;
            }
            catch (Exception ex)
            {
                if (_logger != null)
                {
                    this._logger.writeLog(ex.Message);
                }
                return default(T);
            }
        }

        /// <summary>
        /// Requests an app token from the OAuth2 endpoint with fixed client credentials. It returns
        /// the response only when FetchToken produced one with status 200, and null for any other
        /// outcome.
        /// </summary>
        public AppAccessTokenResponse GetAppAccessToken()
        {
            try
            {
                var appAccessTokenRequest = new AppAccessTokenRequest();
                appAccessTokenRequest.ClientId = "<client-id>";
                appAccessTokenRequest.ClientSecret = "<client-secret>";
                var tokenResponse = FetchToken<AppAccessTokenResponse, AppAccessTokenRequest>(OAUTH2_TOKEN_URL, appAccessTokenRequest);
                if (tokenResponse != null && tokenResponse.StatusCode == 200)
                {
                    _logger.writeLog("App Access Token Received.");
                    return tokenResponse;
                }
            }
            catch (Exception ex)
            {
                _logger.writeLog("Exception in generating App Access Token." + ex.Message);
            }
            return null;
        }


        public SecurePerimeterResponse PostAnalyticsEvent(Analytics analyticsEvent)
        {
            try
            {
                // A new token is requested for every event, but the URL below uses the field set
                // in the constructor; this call's result is not used.
                GetAppAccessToken();
                // The stored token and the event's session id fill the URI template. If
                // appAccessToken is null, this line throws into the catch and the event is not
                // sent.
                var analyticsEventPostResponse = AnalyticsPost<SecurePerimeterResponse, Analytics>(string.Format(POST_ANALYTICS_DATA_URI, appAccessToken.AccessToken, analyticsEvent.SessionId), analyticsEvent);
                // A null result from AnalyticsPost throws here and is logged by the catch; any
                // status other than 200 falls through to return null.
                if (analyticsEventPostResponse.StatusCode == 200)
                {
                    return analyticsEventPostResponse;
                }
            }
            catch (Exception ex)
            {
                _logger.writeLog("Exception in posting the event: " + ex.Message);
            }
            return null;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer container created in InitializeComponent is disposed here; the
            // base class handles the rest.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary> 
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
        /// <summary>
        /// List of all methods used by the WebRequest Api
        /// </summary>
        private enum HttpMethodType
        {
            /// <summary>
            /// ToString of a member gives its name, so POST becomes the HTTP method string "POST".
            /// </summary>
            POST,
            GET,
            HEAD,
            PUT,
            DELETE
        }

        private enum ProxyTries
        {
            None,
            DefaultNetworkCredentials,
            DefaultCredentials,
            ProxyFailure
        }
    }
}
