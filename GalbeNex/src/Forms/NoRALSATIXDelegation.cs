using System;
using System.Windows.Forms;

namespace GalbeNex
{
    /// <summary>
    /// Tells the user that the owner of the open calendar has not delegated scheduling to them on
    /// the meeting service, so the meeting goes on their own account. Shown once per folder: the
    /// folder's flag is set and saved when the notice closes.
    /// </summary>
    internal class NoRALSATIXDelegation : DialogForm
    {
        public NoRALSATIXDelegation(DelegatedFolder folder)
            : base(Properties.Resources.caption_defaultbjn)
        {
            string owner = String.IsNullOrEmpty(folder.PrimarySMTPAddress) ? folder.FolderName : folder.PrimarySMTPAddress;
            Label message = new Label
            {
                Text = String.Format("{0} has not delegated scheduling to you on {1}.\nThe meeting will be scheduled on your own account.", owner, Properties.Resources.caption_defaultbjn),
                AutoSize = true,
                Dock = DockStyle.Fill
            };

            AddContent(message, false);
            FormClosed += (sender, e) =>
            {
                folder.NoRALSATIXDelegationDialogShown = true;
                Delegation.StoreDelegatedFolders();
            };
        }
    }
}
