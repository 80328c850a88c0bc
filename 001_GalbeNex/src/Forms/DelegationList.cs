using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models;

namespace GalbeNex
{
    /// <summary>
    /// Lets the user pick which of the active delegators owns the open calendar. On OK,
    /// SelectedDelegator holds the chosen "First Last" name.
    /// </summary>
    internal class DelegationList : Form
    {
        private ListBox listDelegators;
        private Button buttonOK;
        private Button buttonCancel;

        public string SelectedDelegator { get; private set; }

        /// <param name="editDelegator">true when opened from the edit delegator button, false while scheduling.</param>
        public DelegationList(List<DelegatorInfo> delegators, string preSelectedDelegator, bool editDelegator)
        {
            Text = editDelegator ? Properties.Resources.edit_ralsatix_delegate_ribbon_label : Properties.Resources.schedule_on_behalf_ribbon_label;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(320, 230);

            Label labelPrompt = new Label { Text = Properties.Resources.select_folder_delegator_tip, Location = new Point(12, 12), Size = new Size(296, 20) };
            listDelegators = new ListBox { Name = "listDelegators", Location = new Point(12, 36), Size = new Size(296, 144) };
            foreach (DelegatorInfo di in delegators)
            {
                listDelegators.Items.Add((di.delegator.firstName + " " + di.delegator.lastName).Trim());
            }
            listDelegators.SelectedItem = preSelectedDelegator;
            listDelegators.DoubleClick += (sender, e) => buttonOK.PerformClick();

            buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(152, 192), Size = new Size(75, 26) };
            buttonOK.Click += buttonOK_Click;
            buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(233, 192), Size = new Size(75, 26) };

            Controls.AddRange(new Control[] { labelPrompt, listDelegators, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Nothing chosen is the same as cancelling.
            SelectedDelegator = listDelegators.SelectedItem as string;
            DialogResult = String.IsNullOrEmpty(SelectedDelegator) ? DialogResult.Cancel : DialogResult.OK;
        }
    }
}
