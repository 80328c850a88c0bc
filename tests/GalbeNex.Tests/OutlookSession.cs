using System;
using System.IO;
using System.Linq;
using MeetingService;
using Microsoft.Win32;
using OutlookHost;

namespace GalbeNex.Tests
{
    /// <summary>
    /// Outlook (the host stand-in) with the add-in started, against the service stand-in, in a
    /// config folder of its own; the desktop meeting app stand-in is registered where the add-in
    /// looks for it and writes what it opens to Opened. Signed in as alice unless asked not to.
    /// </summary>
    internal sealed class OutlookSession : IDisposable
    {
        internal static readonly ServiceHost Service = new ServiceHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
        private static readonly string Url = Service.Start(0);
        private const string AppKey = @"ralsatix\shell\open\command";

        private readonly string opened = Path.GetTempFileName();

        // Closes a dialog nobody answers, so that the test fails instead of waiting for ever.
        private readonly DialogAnswerer closer = new DialogAnswerer();

        public OutlookSession(bool signIn = true, string version = "16")
        {
            Environment.SetEnvironmentVariable("GALBENEX_SERVICE_URL", Url);
            Environment.SetEnvironmentVariable("GALBENEX_OPENED", opened);
            // The service answers every account unpaid; alice's is paid, with large meetings.
            Service.SetBilling(1001, "ACTIVE", true);
            // A new Outlook is a new process: the add-in's shared state starts afresh.
            typeof(Globals).TypeInitializer.Invoke(null, null);
            Globals.CONFIG_FOLDER = Path.Combine(Path.GetTempPath(), "galbenex-" + Guid.NewGuid().ToString("N"));
            string app = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/MeetingApp/meeting-app"));
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(AppKey))
            {
                key.SetValue(null, "\"" + app + "\" \"%1\"");
            }
            Host = new Host(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session.json"), version + ".0.0.0");
            Host.Start();
            if (signIn)
            {
                SignIn();
            }
        }

        /// <summary>Signs in as alice through the Settings button's dialog.</summary>
        public void SignIn()
        {
            using (new DialogAnswerer().Press("Sign In", "Sign In", "alice@example.com", "alice-pass"))
            {
                Click("AccountCredentials");
            }
        }

        public Host Host { get; }

        /// <summary>What the meeting app stand-in was asked to open (it runs apart, so this waits a while for it).</summary>
        public string Opened
        {
            get
            {
                for (int i = 0; i < 50 && new FileInfo(opened).Length == 0; i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                return File.ReadAllText(opened);
            }
        }

        /// <summary>The meeting of this number the service holds.</summary>
        public static Newtonsoft.Json.Linq.JObject Meeting(object id) => Service.Meetings.SingleOrDefault(m => (string)m["numericMeetingId"] == id.ToString());

        /// <summary>Presses the current tab's control whose id ends so (e.g. "AccountCredentials").</summary>
        public void Click(string idEnd, string menu = null)
        {
            Host.Press((string)Host.Controls(menu).First(c => ((string)c.Attribute("id")).EndsWith(idEnd)).Attribute("id"), menu);
            Host.ActivateExplorerWhenNoWindow();
        }

        public void Dispose()
        {
            Host.Stop();
            Registry.ClassesRoot.DeleteSubKeyTree("ralsatix");
            closer.Dispose();
            Xunit.Assert.Empty(closer.Answered);
        }
    }
}
