// Stand-in for Outlook: builds the session, loads the add-in (ThisAddIn), serves its ribbon and calls its callbacks by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GalbeNex;
using Newtonsoft.Json.Linq;
using OfficeStandIn;
using Core = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    /// <summary>
    /// Outlook's part: the session from the data file (the user's mailbox with its calendar and
    /// inbox, and the calendars others share with the user), one explorer, the add-in loaded and
    /// started, and the user's actions raised as Outlook raises them.
    /// </summary>
    public class Host
    {
        public const string ExplorerRibbon = "Microsoft.Outlook.Explorer";
        public const string AppointmentRibbon = "Microsoft.Outlook.Appointment";

        private readonly Dictionary<string, XElement> _ribbons = new Dictionary<string, XElement>();
        private Core.IRibbonExtensibility _ribbon;

        public Host(string sessionFile, string version = "16.0.0.0")
        {
            JObject data = JObject.Parse(File.ReadAllText(sessionFile));
            Dictionary<string, AddressEntry> people = data["people"].ToDictionary(p => (string)p["id"], p =>
                AddressEntry.ExchangeUser((string)p["name"], "/o=Example/ou=Exchange/cn=Recipients/cn=" + (string)p["id"], (string)p["email"]));
            Session = new NameSpace(people[(string)data["user"]]);
            Session.AddressBook.AddRange(people.Values.Where(p => !Session.AddressBook.Contains(p)));
            new Folder(Session.DefaultStore, "Inbox", Outlook.OlItemType.olMailItem);
            foreach (JToken shared in data["sharedCalendars"])
            {
                AddressEntry owner = people[(string)shared["owner"]];
                new Folder(new Store(Session, owner.Name, Store.ExchangeDelegate, owner), "Calendar");
            }
            Application = new Application(Session, version);
            Explorer = Application.Explorers.Add(Session.DefaultCalendar);
        }

        public Application Application { get; }
        public NameSpace Session { get; }
        public Explorer Explorer { get; }
        public ThisAddIn AddIn { get; private set; }
        public bool Outlook2007 => Application.Version.StartsWith("12.");

        public IEnumerable<Folder> Folders => Session.Stores.SelectMany(s => s.Folders);

        /// <summary>The open appointment window, or null.</summary>
        public Inspector Inspector => (Inspector)Application.ActiveInspector();

        /// <summary>The item the user works on: the open window's, else the first selected.</summary>
        public AppointmentItem Item => Inspector != null ? Inspector.Item
            : Explorer.Selection.Count > 0 ? Explorer.Selection[1] as AppointmentItem : null;

        /// <summary>
        /// Loads the add-in as Outlook does: creates it, asks for its ribbon object, raises
        /// Startup, then loads the explorer's ribbon (the appointment's with the first appointment
        /// window) and activates the explorer.
        /// </summary>
        public void Start()
        {
            AddIn = new ThisAddIn { Application = Application };
            _ribbon = AddIn.RequestRibbon();
            AddIn.OnStartup();
            if (!Outlook2007)
            {
                LoadRibbon(ExplorerRibbon);
            }
            Application.Inspectors.NewInspector += inspector => LoadRibbon(AppointmentRibbon);
            Explorer.Activate();
        }

        public void Stop()
        {
            AddIn.OnShutdown();
        }

        /// <summary>The ribbon XML for the id, asked for once, with its onLoad called.</summary>
        public XElement LoadRibbon(string ribbonId)
        {
            XElement ui;
            if (!_ribbons.TryGetValue(ribbonId, out ui))
            {
                string xml = _ribbon == null ? "" : _ribbon.GetCustomUI(ribbonId);
                ui = xml.Length == 0 ? new XElement("customUI") : XElement.Parse(xml);
                _ribbons[ribbonId] = ui;
                string onLoad = (string)ui.Attribute("onLoad");
                if (onLoad != null)
                {
                    Call(onLoad, new RibbonUI());
                }
            }
            return ui;
        }

        /// <summary>The ribbon the window shows: the open appointment's, else the explorer's.</summary>
        public XElement CurrentRibbon => LoadRibbon(Inspector != null ? AppointmentRibbon : ExplorerRibbon);

        /// <summary>
        /// The controls the user sees now: the appointment tab, or the explorer's mail or calendar
        /// tab by the folder's kind; "item" and "view" give the calendar context menus.
        /// </summary>
        public IEnumerable<XElement> Controls(string menu = null)
        {
            XElement ui = CurrentRibbon;
            IEnumerable<XElement> scope;
            if (menu != null)
            {
                scope = ui.Descendants().Where(e => e.Name.LocalName == "contextMenu"
                    && (string)e.Attribute("idMso") == (menu == "item" ? "ContextMenuCalendarItem" : "ContextMenuCalendarView"));
            }
            else
            {
                string tab = Inspector != null ? "TabAppointment"
                    : Explorer.CurrentFolder.DefaultItemType == Outlook.OlItemType.olAppointmentItem ? "TabCalendar" : "TabMail";
                scope = ui.Descendants().Where(e => e.Name.LocalName == "tab" && (string)e.Attribute("idMso") == tab);
            }
            return scope.SelectMany(e => e.Descendants()).Where(e => e.Attribute("id") != null);
        }

        /// <summary>The window, selection or view a control of the current ribbon sits in.</summary>
        public object Context(XElement control)
        {
            XElement menu = control.Ancestors().FirstOrDefault(e => e.Name.LocalName == "contextMenu");
            if (menu != null)
            {
                return (string)menu.Attribute("idMso") == "ContextMenuCalendarItem" ? (object)Explorer.Selection : Explorer.CurrentView;
            }
            return Inspector != null ? (object)Inspector : Explorer;
        }

        public XElement Control(string id, string menu = null)
        {
            XElement control = Controls(menu).FirstOrDefault(e => (string)e.Attribute("id") == id);
            if (control == null)
            {
                throw new ArgumentException("No control " + id + " here.");
            }
            return control;
        }

        /// <summary>What a control's get callback says, or the default when it has none.</summary>
        public T Get<T>(XElement control, string callback, T fallback)
        {
            string name = (string)control.Attribute(callback);
            return name == null ? fallback : (T)Call(name, new RibbonControl((string)control.Attribute("id"), Context(control)));
        }

        public string Label(XElement control) => Get(control, "getLabel", (string)control.Attribute("label") ?? "");
        public bool Enabled(XElement control) => Get(control, "getEnabled", true);
        public bool Visible(XElement control) => Get(control, "getVisible", true);

        /// <summary>The user presses a control: its onAction is called.</summary>
        public void Press(string id, string menu = null)
        {
            XElement control = Control(id, menu);
            if (!Visible(control) || !Enabled(control))
            {
                throw new InvalidOperationException(id + " is not available now.");
            }
            Call((string)control.Attribute("onAction"), new RibbonControl(id, Context(control)));
        }

        /// <summary>
        /// The user deletes the item: a command that repurposes Delete runs first and may cancel
        /// Outlook's own delete, which deletes an appointment at once but turns a meeting with
        /// attendees into a cancellation and opens it to be sent.
        /// </summary>
        public void Delete()
        {
            AppointmentItem item = Item;
            object context = Inspector != null ? (object)Inspector : Explorer;
            XElement command = CurrentRibbon.Descendants().FirstOrDefault(e => e.Name.LocalName == "command" && (string)e.Attribute("idMso") == "Delete");
            object[] args = { new RibbonControl("Delete", context), false };
            if (command != null)
            {
                Call((string)command.Attribute("onAction"), args);
            }
            if ((bool)args[1])
            {
                return;
            }
            if (item.MeetingStatus == Outlook.OlMeetingStatus.olMeeting && item.Recipients.Count > 0)
            {
                item.MeetingStatus = Outlook.OlMeetingStatus.olMeetingCanceled;
                item.Display();
            }
            else
            {
                item.Delete();
            }
        }

        /// <summary>The Outlook 2007 command bar's buttons, by caption.</summary>
        public IEnumerable<CommandBarButton> MenuButtons => Explorer.CommandBars.Cast<CommandBar>()
            .SelectMany(b => b.Controls.Cast<CommandBarControl>())
            .SelectMany(c => c is CommandBarPopup ? ((CommandBarPopup)c).Controls.Cast<CommandBarControl>() : new[] { c })
            .OfType<CommandBarButton>();

        public void PressMenu(string caption)
        {
            MenuButtons.First(b => b.Caption == caption).Execute();
        }

        /// <summary>The user selects a time slot in the calendar view.</summary>
        public void SelectSlot(DateTime start, DateTime end)
        {
            Explorer.ClearSelection();
            Explorer.CurrentView.SelectedStartTime = start;
            Explorer.CurrentView.SelectedEndTime = end;
        }

        /// <summary>The user opens a new appointment in the current folder.</summary>
        public AppointmentItem NewAppointment()
        {
            AppointmentItem item = (AppointmentItem)((Folder)Explorer.CurrentFolder).Items.Add();
            item.Display();
            return item;
        }

        /// <summary>The user closes the window; the explorer is the active window again.</summary>
        public void Close(bool discard)
        {
            Item.Close(discard ? Outlook.OlInspectorClose.olDiscard : Outlook.OlInspectorClose.olSave);
            ActivateExplorerWhenNoWindow();
        }

        /// <summary>Sends the item; a sent cancellation takes the meeting out of the calendar.</summary>
        public void Send()
        {
            AppointmentItem item = Item;
            item.Send();
            if (item.Sent && item.MeetingStatus == Outlook.OlMeetingStatus.olMeetingCanceled)
            {
                item.Delete();
            }
            ActivateExplorerWhenNoWindow();
        }

        public void ActivateExplorerWhenNoWindow()
        {
            if (Inspector == null)
            {
                Explorer.Activate();
            }
        }

        private object Call(string callback, params object[] args)
        {
            return _ribbon.GetType().GetMethod(callback).Invoke(_ribbon, args);
        }
    }
}
