// Stand-in for the Outlook host's interop types: only what the add-in calls (and the recurrence setters the tests use); OfficeStandIn implements them in memory.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0,
        olExchangeDistributionListAddressEntry = 1,
        olExchangeRemoteUserAddressEntry = 5,
        olOutlookContactAddressEntry = 10,
        olOutlookDistributionListAddressEntry = 11,
        olLdapAddressEntry = 20,
        olSmtpAddressEntry = 30
    }

    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32, olSaturday = 64
    }

    public enum OlDefaultFolders { olFolderCalendar = 9 }

    public enum OlEditorType { olEditorText = 1, olEditorWord = 4 }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1 }

    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }

    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingCanceled = 5 }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1 }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3, olRecursYearly = 5, olRecursYearNth = 6
    }

    /// <summary>
    /// In Outlook's enum olIdentifyByMessageClass is 2 and 1 is olIdentifyByEntryID; in this stub
    /// olIdentifyByMessageClass is 1.
    /// </summary>
    public enum OlStorageIdentifierType { olIdentifyByMessageClass = 1 }

    public enum OlUserPropertyType { olText = 1, olYesNo = 6 }

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ExplorerEvents_10_ActivateEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);

    public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }

    public interface InspectorsEvents_Event { event InspectorsEvents_NewInspectorEventHandler NewInspector; }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D01")]
    public interface Application
    {
        string Version { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        NameSpace GetNamespace(string Type);
        Explorer ActiveExplorer();
        object CreateItem(OlItemType ItemType);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D02")]
    public interface NameSpace
    {
        Recipient CurrentUser { get; }
        Recipient CreateRecipient(string RecipientName);
        Folder GetDefaultFolder(OlDefaultFolders FolderType);
        Folder GetFolderFromID(string EntryIDFolder, [Optional] object EntryIDStore);
        bool CompareEntryIDs(string FirstEntryID, string SecondEntryID);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D03")]
    public interface _Explorers : IEnumerable
    {
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D04")]
    public interface Explorers : _Explorers, ExplorersEvents_Event { }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D05")]
    public interface _Inspectors : IEnumerable
    {
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D06")]
    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D07")]
    public interface _Explorer
    {
        string Caption { get; }
        Folder CurrentFolder { get; }
        object CurrentView { get; }
        Selection Selection { get; }
        Microsoft.Office.Core.CommandBars CommandBars { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D08")]
    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D1E")]
    public interface View
    {
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D09")]
    public interface CalendarView : View
    {
        DateTime SelectedStartTime { get; }
        DateTime SelectedEndTime { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0A")]
    public interface Selection
    {
        int Count { get; }
        object this[object Index] { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0B")]
    public interface _Inspector
    {
        object CurrentItem { get; }
        OlEditorType EditorType { get; }
        object WordEditor { get; }
        bool IsWordMail();
        void Activate();
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0C")]
    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0D")]
    public interface Folder
    {
        string Name { get; }
        string EntryID { get; }
        string StoreID { get; }
        Store Store { get; }
        OlItemType DefaultItemType { get; }
        bool IsSharePointFolder { get; }
        Items Items { get; }
        PropertyAccessor PropertyAccessor { get; }
        StorageItem GetStorage(string StorageIdentifier, OlStorageIdentifierType StorageIdentifierType);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0E")]
    public interface Items : IEnumerable
    {
        object Add([Optional] object Type);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D0F")]
    public interface Store
    {
        string DisplayName { get; }
        string FilePath { get; }
        bool IsDataFileStore { get; }
        PropertyAccessor PropertyAccessor { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D10")]
    public interface StorageItem
    {
        string Subject { get; }
        PropertyAccessor PropertyAccessor { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D11")]
    public interface PropertyAccessor
    {
        dynamic GetProperty(string SchemaName);
        string BinaryToString(object Value);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D12")]
    public interface _AppointmentItem
    {
        string EntryID { get; }
        string GlobalAppointmentID { get; }
        dynamic Parent { get; }
        string Subject { get; set; }
        string Location { get; set; }
        string Body { get; set; }
        string Companies { get; set; }
        DateTime Start { get; set; }
        DateTime End { get; set; }
        DateTime StartUTC { get; }
        DateTime EndUTC { get; }
        int Duration { get; set; }
        TimeZone StartTimeZone { get; }
        OlMeetingStatus MeetingStatus { get; set; }
        bool IsRecurring { get; }
        OlRecurrenceState RecurrenceState { get; }
        bool Saved { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        RecurrencePattern GetRecurrencePattern();
        Inspector GetInspector { get; }
        void Save();
        void Display([Optional] object Modal);
        void Close(OlInspectorClose SaveMode);
        void Delete();
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D13")]
    public interface AppointmentItem : _AppointmentItem, ItemEvents_10_Event { }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D14")]
    public interface TimeZone
    {
        string ID { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D15")]
    public interface RecurrencePattern
    {
        OlRecurrenceType RecurrenceType { get; }
        int Interval { get; set; }
        OlDaysOfWeek DayOfWeekMask { get; set; }
        int DayOfMonth { get; }
        int Instance { get; }
        int MonthOfYear { get; }
        bool NoEndDate { get; set; }
        int Occurrences { get; set; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D16")]
    public interface Attachments
    {
        int Count { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D17")]
    public interface UserProperties : IEnumerable
    {
        UserProperty Add(string Name, OlUserPropertyType Type, [Optional] object AddToFolderFields, [Optional] object DisplayFormat);
        UserProperty Find(string Name, [Optional] object Custom);
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D18")]
    public interface UserProperty
    {
        dynamic Value { get; set; }
        void Delete();
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D19")]
    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object Index] { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D1A")]
    public interface Recipient
    {
        string Address { get; }
        AddressEntry AddressEntry { get; }
        bool Resolved { get; }
        bool Resolve();
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D1B")]
    public interface AddressEntry
    {
        string Name { get; }
        string Address { get; }
        OlAddressEntryUserType AddressEntryUserType { get; }
        PropertyAccessor PropertyAccessor { get; }
        ExchangeUser GetExchangeUser();
        ExchangeDistributionList GetExchangeDistributionList();
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D1C")]
    public interface ExchangeUser
    {
        string PrimarySmtpAddress { get; }
    }

    [ComImport, Guid("3C5E8A71-0B7D-4E55-9E64-1A0F3B7C2D1D")]
    public interface ExchangeDistributionList
    {
        string PrimarySmtpAddress { get; }
    }
}
