/*
 * Runs the installer's install, rollback and uninstall actions against a local meeting service and
 * checks the usage events each one posts. The static constructor starts the service and sets the
 * environment before any test runs the installer. Run counts the events already received, runs one
 * action, and checks that the new ones share a session ID and carry the given version.
 */
using System;
using System.IO;
using System.Linq;
using MeetingService;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GalbeNex.Tests
{
    public class InstallerTests
    {
        /// <summary>
        /// The service is built from the data file next to the test assembly. Static field
        /// initializers run before the static constructor body, so the service already exists when
        /// Start is called.
        /// </summary>
        private static readonly ServiceHost Service = new ServiceHost(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));

        static InstallerTests()
        {
            // Read once by AddinInstaller's static fields, so it is set before the class is first touched.
            Environment.SetEnvironmentVariable("GALBENEX_SERVICE_URL", Service.Start(0));
            // The installer looks for the add-in's settings under the user's application data; an empty one here.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "galbenex-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Only events posted by this run are taken, by skipping the count seen before. The middle
        /// event (index 1) is the action's own event and gets the test's extra check. The returned
        /// array lists the event names in arrival order.
        /// </summary>
        private static string[] Run(string action, string expectedVersion, Func<JToken, bool> check)
        {
            int before = Service.Events.Count;
            InstallerHost.Program.Run(action, "/VERSION=" + expectedVersion, "/PACKAGE=PERMACHINE");
            var events = Service.Events.Skip(before).ToList();
            // Distinct over the session IDs must leave exactly one, so the run posted a single
            // session.
            Assert.Single(events.Select(e => (string)e["sid"]).Distinct());
            Assert.All(events, e => Assert.Equal(expectedVersion, (string)e["data"]["version"]));
            Assert.True(check(events[1]["data"]));
            return events.Select(e => (string)e["event"]).ToArray();
        }

        [Fact]
        public void InstallPostsTheInstallSession()
        {
            Assert.Equal(new[] { "EVT_SESSION_START", "EVT_DEPLOY_INSTALL_ADDIN", "EVT_SESSION_END" },
                Run("install", "2.1.0", d => (string)d["packageType"] == "PerMachine" && (bool)d["isPerMachine"]));
        }

        [Fact]
        public void RollbackPostsAnInstallFailure()
        {
            Assert.Equal(new[] { "EVT_SESSION_START", "EVT_DEPLOY_INSTALL_FAILURE", "EVT_SESSION_END" },
                Run("rollback", "2.2.0", d => (string)d["errorInfo"] == "Rollback."));
        }

        [Fact]
        public void UninstallPostsTheUninstallSession()
        {
            Assert.Equal(new[] { "EVT_SESSION_START", "EVT_DEPLOY_UNINSTALL", "EVT_SESSION_END" },
                Run("uninstall", "2.3.0", d => (string)d["packageType"] == "PerMachine"));
        }
    }
}
