// Stand-in for the Outlook host (in memory): appointment items with their events, user properties and recurrence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OfficeStandIn
{
    /// <summary>
    /// An appointment in a folder. Save, Send, Display and Delete raise the item events the way
    /// Outlook does, and a handler that sets Cancel stops the action. The body is one text with
    /// the Word document of its inspector.
    /// </summary>
    public class AppointmentItem : Outlook.AppointmentItem
    {
        private readonly Folder _folder;
        private readonly TextStore _text = new TextStore();
        private readonly List<UserProperty> _properties = new List<UserProperty>();
        private string _subject = "", _location = "", _companies = "";
        private DateTime _start;
        private int _duration = 30;
        private Outlook.OlMeetingStatus _meetingStatus;
        private RecurrencePattern _recurrence;
        private Inspector _inspector;
        private Document _document;
        private object[] _savedState;
        private Outlook.ItemEvents_10_SendEventHandler _send;

        public AppointmentItem(Folder folder)
        {
            _folder = folder;
            DateTime now = DateTime.Now;
            _start = now.Date.AddHours(now.Hour + 1);
            GlobalAppointmentID = Guid.NewGuid().ToString("N").ToUpperInvariant();
            Recipients = new Recipients(folder.Store.Session);
            UserProperties = new UserProperties(this);
            PropertyAccessor = new PropertyAccessor();
            PropertyAccessor.SetProperty(Mapi.PR_ACCESS, folder.ItemAccess);
            PropertyAccessor.SetProperty(Mapi.Invited, false);
            EntryID = "";
            _text.Edited = () => Changed("Body");
        }

        public event Outlook.ItemEvents_10_OpenEventHandler Open;
        public event Outlook.ItemEvents_10_WriteEventHandler Write;
        public event Outlook.ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;

        event Outlook.ItemEvents_10_SendEventHandler Outlook.ItemEvents_10_Event.Send
        {
            add { _send += value; }
            remove { _send -= value; }
        }

        internal Application Application => _folder.Store.Session.Application;
        internal Document Document => _document ?? (_document = new Document(_text));

        public string EntryID { get; private set; }
        public string GlobalAppointmentID { get; }
        public dynamic Parent => _folder;
        public bool Saved { get; private set; }
        public bool Sent { get; private set; }
        public Recipients Recipients { get; }
        Outlook.Recipients Outlook._AppointmentItem.Recipients => Recipients;
        public Attachments Attachments { get; } = new Attachments();
        Outlook.Attachments Outlook._AppointmentItem.Attachments => Attachments;
        public UserProperties UserProperties { get; }
        Outlook.UserProperties Outlook._AppointmentItem.UserProperties => UserProperties;
        public PropertyAccessor PropertyAccessor { get; }
        Outlook.PropertyAccessor Outlook._AppointmentItem.PropertyAccessor => PropertyAccessor;
        /// <summary>
        /// Always the machine's local zone in this stub, whatever the item's start; Outlook keeps a
        /// time zone for each item.
        /// </summary>
        public Outlook.TimeZone StartTimeZone { get; } = new TimeZone();

        public string Subject { get { return _subject; } set { Change(ref _subject, value, "Subject"); } }
        public string Location { get { return _location; } set { Change(ref _location, value, "Location"); } }
        public string Companies { get { return _companies; } set { Change(ref _companies, value, "Companies"); } }
        public Outlook.OlMeetingStatus MeetingStatus { get { return _meetingStatus; } set { Change(ref _meetingStatus, value, "MeetingStatus"); } }

        public string Body
        {
            get { return _text.Text; }
            set { _text.Replace(0, _text.Text.Length, value ?? ""); }
        }

        /// <summary>Moving the start keeps the duration, as in Outlook.</summary>
        public DateTime Start { get { return _start; } set { Change(ref _start, value, "Start"); } }
        public int Duration { get { return _duration; } set { Change(ref _duration, value, "Duration"); } }

        public DateTime End
        {
            get { return _start.AddMinutes(_duration); }
            set { Duration = (int)(value - _start).TotalMinutes; }
        }

        public DateTime StartUTC { get { return Start.ToUniversalTime(); } }
        public DateTime EndUTC { get { return End.ToUniversalTime(); } }

        public bool IsRecurring => _recurrence != null;
        public Outlook.OlRecurrenceState RecurrenceState => IsRecurring ? Outlook.OlRecurrenceState.olApptMaster : Outlook.OlRecurrenceState.olApptNotRecurring;

        /// <summary>Makes the item recurring (weekly on its start day) when it is not yet.</summary>
        public Outlook.RecurrencePattern GetRecurrencePattern()
        {
            if (_recurrence == null)
            {
                _recurrence = new RecurrencePattern { DayOfWeekMask = (Outlook.OlDaysOfWeek)(1 << (int)_start.DayOfWeek) };
                Changed("IsRecurring");
            }
            return _recurrence;
        }

        /// <summary>The item's inspector; made when first asked for, shown only by Display.</summary>
        public Outlook.Inspector GetInspector => _inspector ?? (_inspector = new Inspector(this));

        public void Save()
        {
            bool cancel = false;
            Write?.Invoke(ref cancel);
            if (cancel)
            {
                return;
            }
            if (EntryID.Length == 0)
            {
                EntryID = Mapi.NewEntryId();
                _folder.Items.List.Add(this);
            }
            _savedState = State();
            Saved = true;
        }

        /// <summary>Sends the meeting: Send, then the item is saved as invited and its window closes.</summary>
        public void Send()
        {
            bool cancel = false;
            _send?.Invoke(ref cancel);
            if (cancel)
            {
                return;
            }
            Sent = true;
            PropertyAccessor.SetProperty(Mapi.Invited, true);
            Save();
            _inspector?.CloseWindow();
        }

        /// <summary>Opens the item's window: NewInspector, then Open (which may cancel it), then Activate.</summary>
        public void Display([Optional] object Modal)
        {
            // Modal is ignored and the call returns at once; in Outlook, Modal true waits until
            // the window is closed.
            Inspector inspector = (Inspector)GetInspector;
            if (Application.Inspectors.Contains(inspector))
            {
                inspector.Activate();
                return;
            }
            Application.Inspectors.Add(inspector);
            bool cancel = false;
            Open?.Invoke(ref cancel);
            if (cancel)
            {
                inspector.CloseWindow();
                return;
            }
            inspector.Activate();
        }

        /// <summary>Close saves, or discards the changes since the last save.</summary>
        public void Close(Outlook.OlInspectorClose SaveMode)
        {
            // Any mode other than olDiscard saves here, including olPromptForSave, where Outlook
            // asks the user first.
            if (SaveMode == Outlook.OlInspectorClose.olDiscard)
            {
                Restore(_savedState);
            }
            else if (!Saved)
            {
                Save();
            }
            _inspector?.CloseWindow();
        }

        /// <summary>
        /// In this stub the item leaves the folder's list and is gone; Outlook moves a deleted item
        /// to Deleted Items instead.
        /// </summary>
        public void Delete()
        {
            bool cancel = false;
            BeforeDelete?.Invoke(this, ref cancel);
            if (cancel)
            {
                return;
            }
            _folder.Items.List.Remove(this);
            _inspector?.CloseWindow();
        }

        private void Change<T>(ref T field, T value, string name)
        {
            field = value;
            Changed(name);
        }

        /// <summary>
        /// The name is not used here; Outlook raises PropertyChange with it, an event this stub
        /// does not offer.
        /// </summary>
        internal void Changed(string name)
        {
            Saved = false;
        }

        private object[] State()
        {
            return new object[] { _subject, _location, _companies, _start, _duration, _meetingStatus, _text.Text, _properties.Select(p => p.Copy()).ToList() };
        }

        private void Restore(object[] state)
        {
            if (state == null)
            {
                return;
            }
            _subject = (string)state[0];
            _location = (string)state[1];
            _companies = (string)state[2];
            _start = (DateTime)state[3];
            _duration = (int)state[4];
            _meetingStatus = (Outlook.OlMeetingStatus)state[5];
            _text.Replace(0, _text.Text.Length, (string)state[6]);
            _properties.Clear();
            _properties.AddRange(((List<UserProperty>)state[7]).Select(p => p.Copy()));
            Saved = true;
        }

        internal List<UserProperty> Properties => _properties;
    }

    public class TimeZone : Outlook.TimeZone
    {
        public string ID => TimeZoneInfo.Local.Id;
    }

    public class Attachments : Outlook.Attachments
    {
        /// <summary>
        /// Always 0 in this stub; Outlook counts the item's attachments.
        /// </summary>
        public int Count => 0;
    }

    public class RecurrencePattern : Outlook.RecurrencePattern
    {
        /// <summary>
        /// Fixed to weekly here, with DayOfMonth, Instance and MonthOfYear always 0; in Outlook
        /// these can be set and follow the pattern.
        /// </summary>
        public Outlook.OlRecurrenceType RecurrenceType { get; } = Outlook.OlRecurrenceType.olRecursWeekly;
        public int Interval { get; set; } = 1;
        public Outlook.OlDaysOfWeek DayOfWeekMask { get; set; }
        public int DayOfMonth { get; }
        public int Instance { get; }
        public int MonthOfYear { get; }
        public bool NoEndDate { get; set; } = true;
        public int Occurrences { get; set; }
    }

    /// <summary>Custom properties of an item; names are matched without case, as Outlook does.</summary>
    public class UserProperties : Outlook.UserProperties
    {
        private readonly AppointmentItem _item;

        public UserProperties(AppointmentItem item)
        {
            _item = item;
        }

        /// <summary>Adding a name that exists gives the existing property.</summary>
        public Outlook.UserProperty Add(string Name, Outlook.OlUserPropertyType Type, [Optional] object AddToFolderFields, [Optional] object DisplayFormat)
        {
            UserProperty property = (UserProperty)Find(Name);
            if (property == null)
            {
                property = new UserProperty(_item, Name, Type);
                _item.Properties.Add(property);
                _item.Changed(Name);
            }
            return property;
        }

        public Outlook.UserProperty Find(string Name, [Optional] object Custom)
        {
            return _item.Properties.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return _item.Properties.ToList().GetEnumerator();
        }
    }

    /// <summary>A custom property; a value set is converted to the property's type.</summary>
    public class UserProperty : Outlook.UserProperty
    {
        private readonly AppointmentItem _item;
        private object _value;

        public UserProperty(AppointmentItem item, string name, Outlook.OlUserPropertyType type)
        {
            _item = item;
            Name = name;
            Type = type;
            _value = type == Outlook.OlUserPropertyType.olYesNo ? (object)false : "";
        }

        public string Name { get; }
        public Outlook.OlUserPropertyType Type { get; }

        /// <summary>Outlook's own member, which the interop types do not declare: reached through late binding.</summary>
        public bool Printable { get; set; } = true;

        public dynamic Value
        {
            get { return _value; }
            set
            {
                _value = Type == Outlook.OlUserPropertyType.olYesNo ? (object)Convert.ToBoolean(value) : Convert.ToString(value);
                _item.Changed(Name);
            }
        }

        public void Delete()
        {
            _item.Properties.Remove(this);
            _item.Changed(Name);
        }

        internal UserProperty Copy()
        {
            return new UserProperty(_item, Name, Type) { _value = _value };
        }
    }
}
