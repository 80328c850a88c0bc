using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models;

namespace GalbeNex
{
    /// <summary>
    /// Lets the user pick which of the active delegators owns the open calendar, one choice per
    /// delegator. On OK, SelectedDelegator holds the chosen "First Last" name.
    /// </summary>
    internal class DelegationList : DialogForm
    {
        private readonly FlowLayoutPanel _delegators = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoSize = true };

        public string SelectedDelegator { get; private set; }

        /// <param name="editDelegator">true when opened from the edit delegator button, false while scheduling.</param>
        public DelegationList(List<DelegatorInfo> delegators, string preSelectedDelegator, bool editDelegator)
            : base(editDelegator ? Properties.Resources.edit_ralsatix_delegate_ribbon_label : Properties.Resources.schedule_on_behalf_ribbon_label)
        {
            _delegators.Controls.Add(new Label { Text = Properties.Resources.select_folder_delegator_tip, AutoSize = true });
            foreach (DelegatorInfo di in delegators)
            {
                string name = (di.delegator.firstName + " " + di.delegator.lastName).Trim();
                RadioButton choice = new RadioButton { Text = name, Checked = name == preSelectedDelegator, AutoSize = true };
                choice.CheckedChanged += (sender, e) => { if (choice.Checked) SelectedDelegator = name; };
                _delegators.Controls.Add(choice);
            }
            SelectedDelegator = preSelectedDelegator;

            AddContent(_delegators, true);
        }
    }
}
