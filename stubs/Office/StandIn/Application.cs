// Stand-in for the Outlook host (in memory): application, session, explorers, inspectors, selection and calendar view.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OfficeStandIn
{
    /// <summary>
    /// The MAPI session: the current user, the address book and the stores. The current user's
    /// mailbox store and its default calendar are made with it.
    /// </summary>
    public class NameSpace : Outlook.NameSpace
    {
        public NameSpace(AddressEntry currentUser)
        {
            CurrentUserEntry = currentUser;
            AddressBook.Add(currentUser);
            DefaultStore = new Store(this, currentUser.PrimarySmtpAddress, Store.ExchangePrimary, currentUser);
            DefaultCalendar = new Folder(DefaultStore, "Calendar");
        }

        public Application Application { get; internal set; }
        public AddressEntry CurrentUserEntry { get; }
        public List<AddressEntry> AddressBook { get; } = new List<AddressEntry>();
        public List<Store> Stores { get; } = new List<Store>();
        public Store DefaultStore { get; }
        public Folder DefaultCalendar { get; }

        public Outlook.Recipient CurrentUser
        {
            get
            {
                Recipient r = new Recipient(this, CurrentUserEntry.Address);
                r.Resolve();
                return r;
            }
        }

        public Outlook.Recipient CreateRecipient(string RecipientName)
        {
            return new Recipient(this, RecipientName);
        }

        public Outlook.Folder GetDefaultFolder(Outlook.OlDefaultFolders FolderType)
        {
            // Outlook returns any default folder; this stub keeps only the calendar and throws a
            // COMException for every other folder type.
            if (FolderType != Outlook.OlDefaultFolders.olFolderCalendar)
            {
                throw new COMException("Only the calendar folder is kept.");
            }
            return DefaultCalendar;
        }

        /// <summary>
        /// EntryIDStore is ignored here, unlike Outlook, and only the folders of the stores in
        /// Stores are searched.
        /// </summary>
        public Outlook.Folder GetFolderFromID(string EntryIDFolder, [Optional] object EntryIDStore)
        {
            Folder folder = Stores.SelectMany(s => s.Folders).FirstOrDefault(f => CompareEntryIDs(f.EntryID, EntryIDFolder));
            if (folder == null)
            {
                throw new COMException("The folder " + EntryIDFolder + " was not found.", unchecked((int)0x8004010F));
            }
            return folder;
        }

        /// <summary>
        /// Outlook compares the binary IDs, so two different strings may name the same item; this
        /// stub only matches the strings ordinally, ignoring case.
        /// </summary>
        public bool CompareEntryIDs(string FirstEntryID, string SecondEntryID)
        {
            return string.Equals(FirstEntryID, SecondEntryID, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class Application : Outlook.Application
    {
        public Application(NameSpace session, string version = "16.0.0.0")
        {
            Session = session;
            session.Application = this;
            Version = version;
            Explorers = new Explorers(this);
            Inspectors = new Inspectors();
        }

        public NameSpace Session { get; }
        public string Version { get; }
        public Explorers Explorers { get; }
        Outlook.Explorers Outlook.Application.Explorers => Explorers;
        public Inspectors Inspectors { get; }
        Outlook.Inspectors Outlook.Application.Inspectors => Inspectors;

        /// <summary>
        /// Outlook supports only "MAPI" as Type; this stub ignores the argument and always returns
        /// Session.
        /// </summary>
        public Outlook.NameSpace GetNamespace(string Type)
        {
            return Session;
        }

        public Outlook.Explorer ActiveExplorer()
        {
            return Explorers.Active;
        }

        public Outlook.Inspector ActiveInspector()
        {
            return Inspectors.Active;
        }

        /// <summary>
        /// Every item type goes to the default calendar's Items.Add here; Outlook creates a mail
        /// item for olMailItem.
        /// </summary>
        public object CreateItem(Outlook.OlItemType ItemType)
        {
            return Session.DefaultCalendar.Items.Add(ItemType);
        }
    }

    public class Explorers : Outlook.Explorers
    {
        private readonly Application _application;
        private readonly List<Explorer> _list = new List<Explorer>();

        public Explorers(Application application)
        {
            _application = application;
        }

        public event Outlook.ExplorersEvents_NewExplorerEventHandler NewExplorer;

        internal Explorer Active { get; set; }

        /// <summary>Opens an explorer on the folder and raises NewExplorer.</summary>
        public Explorer Add(Folder folder)
        {
            Explorer explorer = new Explorer(this, folder);
            _list.Add(explorer);
            Active = explorer;
            NewExplorer?.Invoke(explorer);
            return explorer;
        }

        internal void Remove(Explorer explorer)
        {
            _list.Remove(explorer);
            if (Active == explorer)
            {
                Active = _list.LastOrDefault();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }
    }

    public class Explorer : Outlook.Explorer
    {
        private readonly Explorers _explorers;
        private readonly Selection _selection = new Selection();
        private Folder _folder;
        private Outlook.ExplorerEvents_10_ActivateEventHandler _activate;
        private Outlook.ExplorerEvents_10_CloseEventHandler _close;

        public Explorer(Explorers explorers, Folder folder)
        {
            _explorers = explorers;
            _folder = folder;
            CurrentView = new CalendarView();
        }

        public event Outlook.ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;

        event Outlook.ExplorerEvents_10_ActivateEventHandler Outlook.ExplorerEvents_10_Event.Activate
        {
            add { _activate += value; }
            remove { _activate -= value; }
        }

        event Outlook.ExplorerEvents_10_CloseEventHandler Outlook.ExplorerEvents_10_Event.Close
        {
            add { _close += value; }
            remove { _close -= value; }
        }

        public string Caption => _folder.Name + " - " + _folder.Store.DisplayName;
        public CalendarView CurrentView { get; private set; }
        object Outlook._Explorer.CurrentView => CurrentView;
        public Selection Selection => _selection;
        Outlook.Selection Outlook._Explorer.Selection => _selection;
        public CommandBars CommandBars { get; } = new CommandBars();
        Microsoft.Office.Core.CommandBars Outlook._Explorer.CommandBars => CommandBars;

        /// <summary>Switching folders clears the selection and the view's times, then raises FolderSwitch.</summary>
        public Outlook.Folder CurrentFolder
        {
            get { return _folder; }
            set
            {
                _folder = (Folder)value;
                _selection.Clear();
                CurrentView = new CalendarView();
                FolderSwitch?.Invoke();
            }
        }

        public void AddToSelection(object item)
        {
            _selection.Add(item);
        }

        public void ClearSelection()
        {
            _selection.Clear();
        }

        public void Activate()
        {
            _explorers.Active = this;
            _activate?.Invoke();
        }

        public void Close()
        {
            _close?.Invoke();
            _explorers.Remove(this);
        }
    }

    public class Selection : Outlook.Selection
    {
        private readonly List<object> _items = new List<object>();

        public int Count => _items.Count;
        public object this[object Index] => _items[Convert.ToInt32(Index) - 1];

        internal void Add(object item)
        {
            _items.Add(item);
        }

        internal void Clear()
        {
            _items.Clear();
        }
    }

    /// <summary>The calendar view of an explorer: the time slot the user has selected.</summary>
    public class CalendarView : Outlook.CalendarView
    {
        public DateTime SelectedStartTime { get; set; }
        public DateTime SelectedEndTime { get; set; }
    }

    public class Inspectors : Outlook.Inspectors
    {
        private readonly List<Inspector> _list = new List<Inspector>();

        public event Outlook.InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal Inspector Active { get; set; }

        internal void Add(Inspector inspector)
        {
            _list.Add(inspector);
            Active = inspector;
            NewInspector?.Invoke(inspector);
        }

        internal void Remove(Inspector inspector)
        {
            _list.Remove(inspector);
            if (Active == inspector)
            {
                Active = _list.LastOrDefault();
            }
        }

        internal bool Contains(Inspector inspector)
        {
            return _list.Contains(inspector);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.ToList().GetEnumerator();
        }
    }

    /// <summary>
    /// The window of one appointment. Its Word editor is a document over the appointment's body;
    /// IsWordMail is false when WordMail is turned off, and the editor is then plain text.
    /// </summary>
    public class Inspector : Outlook.Inspector
    {
        private Outlook.InspectorEvents_10_ActivateEventHandler _activate;
        private Outlook.InspectorEvents_10_CloseEventHandler _close;

        public Inspector(AppointmentItem item)
        {
            Item = item;
            WordMail = true;
        }

        event Outlook.InspectorEvents_10_ActivateEventHandler Outlook.InspectorEvents_10_Event.Activate
        {
            add { _activate += value; }
            remove { _activate -= value; }
        }

        event Outlook.InspectorEvents_10_CloseEventHandler Outlook.InspectorEvents_10_Event.Close
        {
            add { _close += value; }
            remove { _close -= value; }
        }

        public AppointmentItem Item { get; }
        public object CurrentItem => Item;
        public bool WordMail { get; set; }
        public Outlook.OlEditorType EditorType => WordMail ? Outlook.OlEditorType.olEditorWord : Outlook.OlEditorType.olEditorText;
        public object WordEditor => WordMail ? Item.Document : null;

        public bool IsWordMail()
        {
            return WordMail;
        }

        public void Activate()
        {
            Inspectors inspectors = Item.Application.Inspectors;
            if (inspectors.Contains(this))
            {
                inspectors.Active = this;
                _activate?.Invoke();
            }
        }

        internal void CloseWindow()
        {
            Inspectors inspectors = Item.Application.Inspectors;
            if (inspectors.Contains(this))
            {
                inspectors.Remove(this);
                _close?.Invoke();
            }
        }
    }
}
