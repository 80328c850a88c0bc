using System;
using System.Runtime.Serialization;
using GalbeNex.SecurePerimeter.Models.Oauth;

namespace GalbeNex
{
    /// <summary>
    /// A calendar folder of another user's store and the delegator it is mapped to, with the
    /// delegator token. Kept in Globals.DelegatedCalendars by folder EntryID and saved as JSON in
    /// DelegatedFolderList.txt.
    /// </summary>
    [DataContract]
    public class DelegatedFolder
    {
        public DelegatedFolder(string folderName, string folderId, string storeId, string primarySMTPAddress)
        {
            FolderName = folderName;
            FolderID = folderId;
            StoreID = storeId;
            PrimarySMTPAddress = primarySMTPAddress;
            Aliases = new string[0];
            TokenCreationTime = DateTime.Now;
        }

        [DataMember]
        public string FolderName { get; set; }

        [DataMember]
        public string FolderID { get; set; }

        [DataMember]
        public string StoreID { get; set; }

        /// <summary>
        /// The store owner's address, as found for the folder's provider.
        /// </summary>
        [DataMember]
        public string PrimarySMTPAddress { get; set; }

        [DataMember]
        public SharingProvider ProviderInfo { get; set; }

        /// <summary>
        /// The owner's addresses, matched against the delegators' email addresses.
        /// </summary>
        [DataMember]
        public string[] Aliases { get; set; }

        [DataMember]
        public string DelegateID { get; set; }

        [DataMember]
        public string DelegatorID { get; set; }

        [DataMember]
        public string DelegatorFirstName { get; set; }

        [DataMember]
        public string DelegatorLastName { get; set; }

        [DataMember]
        public string DelegatorEmail { get; set; }

        [DataMember]
        public DelegateOAuthResponse DelegatorToken { get; set; }

        [DataMember]
        public DateTime TokenCreationTime { get; set; }

        [DataMember]
        public bool ConfirmationDialogShown { get; set; }

        [DataMember]
        public bool NoRALSATIXDelegationDialogShown { get; set; }

        /// <summary>
        /// Takes the aliases as the providers give them: a string array (Exchange proxy
        /// addresses) or a single string, where "" means none.
        /// </summary>
        public void SetAliases(dynamic aliases)
        {
            if (aliases is string[])
            {
                Aliases = (string[])aliases;
            }
            else
            {
                string alias = aliases as string;
                Aliases = String.IsNullOrEmpty(alias) ? new string[0] : new string[] { alias };
            }
        }
    }

    /// <summary>
    /// The saved form of the delegated folder cache.
    /// </summary>
    [DataContract]
    public class DelegatedFolderList
    {
        [DataMember]
        public DelegatedFolder[] Folders { get; set; }

        [DataMember]
        public bool ShowConfirmationDialog { get; set; }
    }

    /// <summary>
    /// How a calendar folder reaches this profile: the provider's GUID and short id
    /// ("Exchange", "GoogleCal", "PST File", ...), its display name and the remote and local
    /// names of the shared calendar.
    /// </summary>
    [DataContract]
    public class SharingProvider
    {
        public SharingProvider(string providerGuid, string providerID, string providerName, string providerLocalName, string providerRemoteName)
        {
            ProviderGuid = providerGuid;
            ProviderID = providerID;
            ProviderName = providerName;
            ProviderLocalName = providerLocalName;
            ProviderRemoteName = providerRemoteName;
        }

        [DataMember]
        public string ProviderGuid { get; set; }

        [DataMember]
        public string ProviderID { get; set; }

        [DataMember]
        public string ProviderName { get; set; }

        [DataMember]
        public string ProviderLocalName { get; set; }

        [DataMember]
        public string ProviderRemoteName { get; set; }
    }
}
