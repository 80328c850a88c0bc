// Stand-in for the Outlook host (in memory): address book, recipients, stores, folders and their MAPI properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OfficeStandIn
{
    /// <summary>MAPI property names the add-in reads through PropertyAccessor.</summary>
    public static class Mapi
    {
        public const string PR_ACCESS = "http://schemas.microsoft.com/mapi/proptag/0x0FF40003";
        public const string PR_STORE_ID = "http://schemas.microsoft.com/mapi/proptag/0x0FFB0102";
        public const string PR_MDB_PROVIDER = "http://schemas.microsoft.com/mapi/proptag/0x34140102";
        public const string PR_EMS_AB_PROXY_ADDRESSES = "http://schemas.microsoft.com/mapi/proptag/0x800F101F";
        public const string Invited = "http://schemas.microsoft.com/mapi/id/{00062002-0000-0000-C000-000000000046}/8229000B";

        // PR_ACCESS bits.
        public const int Modify = 0x1, Read = 0x2, Delete = 0x4, CreateContents = 0x10;

        internal static string NewEntryId()
        {
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }
    }

    public class PropertyAccessor : Outlook.PropertyAccessor
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public dynamic GetProperty(string SchemaName)
        {
            object value;
            if (_values.TryGetValue(SchemaName, out value))
            {
                return value;
            }
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
        }

        public void SetProperty(string SchemaName, object Value)
        {
            _values[SchemaName] = Value;
        }

        public string BinaryToString(object Value)
        {
            return BitConverter.ToString((byte[])Value).Replace("-", "");
        }
    }

    /// <summary>
    /// An address book entry. Exchange entries carry their legacy DN as Address, a primary SMTP
    /// address and SMTP aliases (the proxy addresses).
    /// </summary>
    public class AddressEntry : Outlook.AddressEntry, Outlook.ExchangeUser, Outlook.ExchangeDistributionList
    {
        public AddressEntry(string name, string address, Outlook.OlAddressEntryUserType type, string primarySmtpAddress = null, params string[] aliases)
        {
            Name = name;
            Address = address;
            AddressEntryUserType = type;
            PrimarySmtpAddress = primarySmtpAddress ?? address;
            Aliases = aliases;
            PropertyAccessor = new PropertyAccessor();
            PropertyAccessor.SetProperty(Mapi.PR_EMS_AB_PROXY_ADDRESSES,
                new[] { "SMTP:" + PrimarySmtpAddress }.Concat(aliases.Select(a => "smtp:" + a)).ToArray());
        }

        public static AddressEntry ExchangeUser(string name, string legacyDN, string primarySmtpAddress, params string[] aliases)
        {
            return new AddressEntry(name, legacyDN, Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry, primarySmtpAddress, aliases);
        }

        public string Name { get; }
        public string Address { get; }
        public Outlook.OlAddressEntryUserType AddressEntryUserType { get; }
        public string PrimarySmtpAddress { get; }
        public string[] Aliases { get; }
        public PropertyAccessor PropertyAccessor { get; }
        Outlook.PropertyAccessor Outlook.AddressEntry.PropertyAccessor => PropertyAccessor;

        public Outlook.ExchangeUser GetExchangeUser()
        {
            return AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry
                || AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry ? this : null;
        }

        public Outlook.ExchangeDistributionList GetExchangeDistributionList()
        {
            return AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeDistributionListAddressEntry ? this : null;
        }

        internal bool Answers(string name)
        {
            return new[] { Address, PrimarySmtpAddress, Name }.Concat(Aliases).Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Recipient : Outlook.Recipient
    {
        private readonly NameSpace _session;

        public Recipient(NameSpace session, string name)
        {
            _session = session;
            Name = name;
        }

        public string Name { get; }
        public AddressEntry AddressEntry { get; private set; }
        Outlook.AddressEntry Outlook.Recipient.AddressEntry => AddressEntry;
        public bool Resolved => AddressEntry != null;
        public string Address => AddressEntry == null ? "" : AddressEntry.Address;

        /// <summary>Finds the name in the address book; an unknown SMTP address resolves as a one-off entry.</summary>
        public bool Resolve()
        {
            AddressEntry = _session.AddressBook.FirstOrDefault(e => e.Answers(Name));
            if (AddressEntry == null && Name != null && Name.Contains("@"))
            {
                AddressEntry = new AddressEntry(Name, Name, Outlook.OlAddressEntryUserType.olSmtpAddressEntry);
            }
            return Resolved;
        }
    }

    public class Recipients : Outlook.Recipients
    {
        private readonly NameSpace _session;
        private readonly List<Recipient> _list = new List<Recipient>();

        public Recipients(NameSpace session)
        {
            _session = session;
        }

        public int Count => _list.Count;
        /// <summary>
        /// The index goes through Convert.ToInt32, so only a 1-based number works here; Outlook
        /// also accepts a recipient's name as the index, which in this stub throws.
        /// </summary>
        public Outlook.Recipient this[object Index] => _list[Convert.ToInt32(Index) - 1];

        /// <summary>Adds a recipient and resolves it, as Outlook does before the item goes out.</summary>
        public Outlook.Recipient Add(string Name)
        {
            Recipient r = new Recipient(_session, Name);
            // This stub resolves each recipient as soon as it is added, whereas Outlook leaves a
            // new recipient unresolved until Resolve or ResolveAll is called.
            r.Resolve();
            _list.Add(r);
            return r;
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }

    /// <summary>
    /// A message store. Its MAPI properties come from its provider and owner: PR_MDB_PROVIDER is
    /// the provider UID and PR_STORE_ID holds the owner's legacy DN after the fixed part.
    /// </summary>
    public class Store : Outlook.Store
    {
        // Provider UIDs of the store kinds the add-in tells apart.
        public const string ExchangePrimary = "5494A1C0297F101BA58708002B2A2517";
        public const string ExchangeDelegate = "9EB4770074E411CE8C5E00AA004254E2";

        private const int FixedPartLength = 63;

        public Store(NameSpace session, string displayName, string provider, AddressEntry owner)
        {
            Session = session;
            DisplayName = displayName;
            byte[] uid = Enumerable.Range(0, provider.Length / 2).Select(i => Convert.ToByte(provider.Substring(i * 2, 2), 16)).ToArray();
            List<byte> id = new List<byte>(uid);
            id.AddRange(new byte[FixedPartLength - uid.Length]);
            id.AddRange(Encoding.ASCII.GetBytes(displayName.Replace('\0', ' ')));
            id.Add(0);
            if (owner != null && owner.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
            {
                id.AddRange(Encoding.ASCII.GetBytes(owner.Address));
            }
            id.Add(0);
            PropertyAccessor = new PropertyAccessor();
            PropertyAccessor.SetProperty(Mapi.PR_MDB_PROVIDER, uid);
            PropertyAccessor.SetProperty(Mapi.PR_STORE_ID, id.ToArray());
            StoreID = PropertyAccessor.BinaryToString(id.ToArray());
            session.Stores.Add(this);
        }

        public NameSpace Session { get; }
        public string DisplayName { get; }
        public string StoreID { get; }
        /// <summary>
        /// The fixed empty path makes IsDataFileStore false for every store in this stub, while in
        /// Outlook a store kept in a data file reports that file's path and true.
        /// </summary>
        public string FilePath => "";
        public bool IsDataFileStore => FilePath.Length > 0;
        public List<Folder> Folders { get; } = new List<Folder>();
        public PropertyAccessor PropertyAccessor { get; }
        Outlook.PropertyAccessor Outlook.Store.PropertyAccessor => PropertyAccessor;
    }

    /// <summary>
    /// A folder of a store. Access holds the folder's PR_ACCESS bits; items created in it get
    /// ItemAccess as theirs.
    /// </summary>
    public class Folder : Outlook.Folder
    {
        public Folder(Store store, string name, Outlook.OlItemType defaultItemType = Outlook.OlItemType.olAppointmentItem)
        {
            Store = store;
            Name = name;
            DefaultItemType = defaultItemType;
            EntryID = Mapi.NewEntryId();
            Items = new Items(this);
            PropertyAccessor = new PropertyAccessor();
            PropertyAccessor.SetProperty(Mapi.PR_MDB_PROVIDER, store.PropertyAccessor.GetProperty(Mapi.PR_MDB_PROVIDER));
            PropertyAccessor.SetProperty(Mapi.PR_STORE_ID, store.PropertyAccessor.GetProperty(Mapi.PR_STORE_ID));
            Access = Mapi.Modify | Mapi.Read | Mapi.Delete | Mapi.CreateContents;
            ItemAccess = Mapi.Modify | Mapi.Read | Mapi.Delete;
            store.Folders.Add(this);
        }

        public string Name { get; }
        public string EntryID { get; }
        public string StoreID => Store.StoreID;
        public Store Store { get; }
        Outlook.Store Outlook.Folder.Store => Store;
        public Outlook.OlItemType DefaultItemType { get; }
        /// <summary>
        /// Never set, so it is always false here, unlike Outlook, where it is true for folders
        /// linked to SharePoint.
        /// </summary>
        public bool IsSharePointFolder { get; }
        public Items Items { get; }
        Outlook.Items Outlook.Folder.Items => Items;
        public PropertyAccessor PropertyAccessor { get; }
        Outlook.PropertyAccessor Outlook.Folder.PropertyAccessor => PropertyAccessor;
        public int ItemAccess { get; set; }

        public int Access
        {
            get { return PropertyAccessor.GetProperty(Mapi.PR_ACCESS); }
            set { PropertyAccessor.SetProperty(Mapi.PR_ACCESS, value); }
        }

        /// <summary>A new, empty hidden item: no folder stores one under any identifier.</summary>
        public Outlook.StorageItem GetStorage(string StorageIdentifier, Outlook.OlStorageIdentifierType StorageIdentifierType)
        {
            return new StorageItem();
        }
    }

    public class StorageItem : Outlook.StorageItem
    {
        public StorageItem()
        {
            Subject = "";
            PropertyAccessor = new PropertyAccessor();
        }

        public string Subject { get; }
        public PropertyAccessor PropertyAccessor { get; }
        Outlook.PropertyAccessor Outlook.StorageItem.PropertyAccessor => PropertyAccessor;
    }

    public class Items : Outlook.Items
    {
        private readonly Folder _folder;

        public Items(Folder folder)
        {
            _folder = folder;
        }

        internal List<AppointmentItem> List { get; } = new List<AppointmentItem>();

        public object this[object Index] => List[Convert.ToInt32(Index) - 1];

        /// <summary>A new, unsaved appointment in this folder; Save puts it in the folder.</summary>
        public object Add([Optional] object Type)
        {
            // The Type argument is ignored and an appointment is always returned, whereas Outlook
            // creates an item of the type asked for.
            return new AppointmentItem(_folder);
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }
}
