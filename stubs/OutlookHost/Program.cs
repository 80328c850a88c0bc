// Stand-in for Outlook's window: OutlookHost.exe [--version N] [--session FILE] reads the user's actions as typed commands.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using OfficeStandIn;

namespace OutlookHost
{
    public static class Program
    {
        private const string Help = @"folders | folder NAME | items | slot YYYY-MM-DD HH:MM MINUTES | select N
ribbon | context item|view | press ID [item|view] | menu [CAPTION]
new | open N | set subject|location|start|end VALUE | to ADDRESS | save | send | close [discard] | delete | show
dialog | field N VALUE | click TEXT   (answer the dialog in front: type into its n-th field, press a button or tick a box)
quit";

        private static Host host;

        [STAThread]
        public static void Main(string[] args)
        {
            string version = "16.0.0.0";
            string session = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "session.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--version") version = args[i + 1] + ".0.0.0";
                else if (args[i] == "--session") session = args[i + 1];
            }
            host = new Host(session, version);
            host.Start();
            Console.WriteLine("Outlook " + version + " started; the add-in is loaded. Type help for the commands.");

            // Dialog commands are answered here while the main thread waits in the dialog;
            // the others run in turn on the main thread.
            BlockingCollection<string> commands = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string verb = line.Trim().Split(' ')[0];
                    if (verb == "dialog" || verb == "field" || verb == "click") Answer(line.Trim());
                    else commands.Add(line);
                }
                // Input has ended: the person has left, and dialogs still to come are closed.
                commands.Add("quit");
                while (true)
                {
                    Dialogs.CloseAll();
                    Thread.Sleep(200);
                }
            }) { IsBackground = true }.Start();

            foreach (string line in commands.GetConsumingEnumerable())
            {
                if (line.Trim() == "quit") break;
                try
                {
                    Run(line.Trim());
                }
                catch (Exception ex)
                {
                    Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
                }
            }
            host.Stop();
        }

        private static void Answer(string line)
        {
            Form form = WaitFor(() => Dialogs.Open(), null);
            if (form == null)
            {
                Console.WriteLine("! no dialog is open");
                return;
            }
            string[] words = line.Split(new[] { ' ' }, 3);
            try
            {
                if (words[0] == "dialog") Dialogs.Do(form, () => Console.WriteLine(Dialogs.Describe(form)));
                else if (words[0] == "field") Dialogs.Do(form, () => Dialogs.Set(form, int.Parse(words[1]), words.Length > 2 ? words[2] : ""));
                else
                {
                    bool button = false;
                    Dialogs.Do(form, () => button = Dialogs.Click(form, line.Substring(6)));
                    if (button) WaitFor(() => Dialogs.Open(), form);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("! " + (ex.InnerException ?? ex).Message);
            }
        }

        private static T WaitFor<T>(Func<T> found, T none) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                T result = found();
                if (result != none) return result;
                Thread.Sleep(100);
            }
            return found();
        }

        private static void Run(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            Folder folder = (Folder)host.Explorer.CurrentFolder;
            switch (words[0])
            {
                case "": break;
                case "help": Console.WriteLine(Help); break;
                case "folders":
                    foreach (Folder f in host.Folders) Console.WriteLine((f == folder ? "* " : "  ") + f.Store.DisplayName + " / " + f.Name);
                    break;
                case "folder":
                    host.Explorer.CurrentFolder = host.Folders.First(f => rest == f.Name || rest == f.Store.DisplayName && f.DefaultItemType == Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem);
                    break;
                case "items":
                    int n = 1;
                    foreach (AppointmentItem a in folder.Items) Console.WriteLine(n++ + ". " + a.Start.ToString("yyyy-MM-dd HH:mm") + " " + a.Subject);
                    break;
                case "slot":
                    string[] slot = rest.Split(' ');
                    DateTime start = DateTime.ParseExact(slot[0] + " " + slot[1], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    host.SelectSlot(start, start.AddMinutes(int.Parse(slot[2])));
                    break;
                case "select":
                    host.Explorer.ClearSelection();
                    host.Explorer.AddToSelection(folder.Items[int.Parse(rest)]);
                    break;
                case "ribbon":
                case "context":
                    foreach (var c in host.Controls(words[0] == "context" ? rest : null).Where(c => c.Name.LocalName == "button"))
                        Console.WriteLine((string)c.Attribute("id") + ": \"" + host.Label(c).Replace("\n", " ") + "\"" + (host.Enabled(c) ? "" : " disabled") + (host.Visible(c) ? "" : " hidden"));
                    break;
                case "press":
                    string[] press = rest.Split(' ');
                    host.Press(press[0], press.Length > 1 ? press[1] : null);
                    host.ActivateExplorerWhenNoWindow();
                    break;
                case "menu":
                    if (rest.Length == 0) foreach (var b in host.MenuButtons.Where(b => b.Caption.Length > 0)) Console.WriteLine(b.Caption);
                    else host.PressMenu(rest);
                    break;
                case "new": host.NewAppointment(); break;
                case "open": ((AppointmentItem)folder.Items[int.Parse(rest)]).Display(); break;
                case "set": SetField(host.Item, rest); break;
                case "to":
                    host.Item.Recipients.Add(rest);
                    host.Item.MeetingStatus = Microsoft.Office.Interop.Outlook.OlMeetingStatus.olMeeting;
                    break;
                case "save": host.Item.Save(); break;
                case "send": host.Send(); break;
                case "close": host.Close(rest == "discard"); break;
                case "delete": host.Delete(); host.ActivateExplorerWhenNoWindow(); break;
                case "show": Show(host.Item); break;
                default: Console.WriteLine("! unknown command; type help"); break;
            }
        }

        private static void SetField(AppointmentItem item, string rest)
        {
            string[] words = rest.Split(new[] { ' ' }, 2);
            switch (words[0])
            {
                case "subject": item.Subject = words[1]; break;
                case "location": item.Location = words[1]; break;
                case "start": item.Start = DateTime.ParseExact(words[1], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture); break;
                case "end": item.End = DateTime.ParseExact(words[1], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture); break;
                default: throw new ArgumentException("set subject|location|start|end VALUE");
            }
        }

        private static void Show(AppointmentItem item)
        {
            if (item == null)
            {
                Console.WriteLine("! no appointment is open or selected");
                return;
            }
            Console.WriteLine("Subject: " + item.Subject);
            Console.WriteLine("Location: " + item.Location);
            Console.WriteLine("Start: " + item.Start.ToString("yyyy-MM-dd HH:mm") + "  End: " + item.End.ToString("yyyy-MM-dd HH:mm"));
            Console.WriteLine("Attendees: " + string.Join(", ", item.Recipients.Cast<Recipient>().Select(r => r.Name)));
            Console.WriteLine("Companies: " + item.Companies + (item.Saved ? "" : "  (not saved)") + (item.Sent ? "  (sent)" : ""));
            foreach (UserProperty p in item.UserProperties) Console.WriteLine("Property " + p.Name + ": " + p.Value);
            Console.WriteLine("Body:");
            Console.WriteLine(item.Body);
        }
    }
}
