// Stand-in for the installer host: InstallerHost.exe install|rollback|uninstall [/VERSION=x] [/PACKAGE=EXE|PERUSER|PERMACHINE].
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using AddinInstallerOverrideClass;

namespace InstallerHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || (args[0] != "install" && args[0] != "rollback" && args[0] != "uninstall"))
            {
                System.Console.Error.WriteLine("usage: InstallerHost.exe install|rollback|uninstall [/VERSION=x] [/PACKAGE=EXE|PERUSER|PERMACHINE]");
                return 1;
            }
            Run(args[0], args);
            return 0;
        }

        /// <summary>Does the host's part for one custom action: context, Before* event, then the action.</summary>
        public static void Run(string action, params string[] parameters)
        {
            var installer = new AddinInstaller();
            installer.Context = new InstallContext();
            foreach (string p in parameters)
            {
                string[] pair = p.TrimStart('/', '-').Split(new[] { '=' }, 2);
                if (pair.Length == 2) installer.Context.Parameters[pair[0]] = pair[1];
            }
            var state = new Hashtable();
            switch (action)
            {
                case "install":
                    Raise(installer, "OnBeforeInstall", state);
                    installer.Install(state);
                    installer.Commit(state);
                    break;
                case "rollback":
                    Raise(installer, "OnBeforeRollback", state);
                    installer.Rollback(state);
                    break;
                case "uninstall":
                    Raise(installer, "OnBeforeUninstall", state);
                    installer.Uninstall(state);
                    break;
            }
        }

        // Mono's Installer.Install/Rollback/Uninstall do not raise the Before* events, so the host raises them.
        private static void Raise(Installer installer, string name, IDictionary state)
        {
            typeof(Installer).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(IDictionary) }, null)
                .Invoke(installer, new object[] { state });
        }
    }
}
