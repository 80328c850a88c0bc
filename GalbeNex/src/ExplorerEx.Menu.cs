using System;
using GalbeNex.Resources;
using Microsoft.Office.Core;
using MsOutlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    public partial class ExplorerEx
    {
        private void ConnectEvents()
        {
            ((MsOutlook.ExplorerEvents_10_Event)Explorer).Close += ExplorerWrapper_Close;
        }

        private void DisconnectEvents()
        {
            ((MsOutlook.ExplorerEvents_10_Event)Explorer).Close -= ExplorerWrapper_Close;
        }

        /// <summary>
        /// Outlook 2007 has no explorer ribbon, so there the commands sit on a temporary command
        /// bar: an icon and a drop-down with one button per command.
        /// </summary>
        private void CreateMenu()
        {
            if (Globals.ThisAddIn.GetOlVersion() > 12)
            {
                return;
            }
            try
            {
                _commandBar = Explorer.CommandBars.Add(COMMAND_BAR_NAME, MsoBarPosition.msoBarTop, false, true);

                _imageButton = (CommandBarButton)_commandBar.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
                _imageButton.Style = MsoButtonStyle.msoButtonIcon;
                _imageButton.Picture = getImage(InfoMsg.ToolbarIcon);
                _imageButton.TooltipText = InfoMsg.menubar_tooltip;

                _popupButton = (CommandBarPopup)_commandBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                _popupButton.Caption = COMMAND_BAR_NAME;
                _popupButton.TooltipText = InfoMsg.menubar_tooltip;

                _scheduleMeetingButton = AddMenuButton(InfoMsg.dropdown_schedule_meeting_caption, InfoMsg.dropdown_schedule_meeting_tooltip, InfoMsg.dropdown_schedule_meeting_tag, ScheduleMeeting);
                _meetNowButton = AddMenuButton(Properties.Resources.ribbon_button_mail_meet_now_label, Properties.Resources.ribbon_button_mail_meet_now_tip, "MeetNow", MeetNow);
                _showSchedulingDefaultsButton = AddMenuButton(Properties.Resources.ribbon_btn_mail_scheduling_defaults_label, Properties.Resources.ribbon_btn_cal_scheduling_defaults_tip, "SchedulingDefaults", ShowSchedulingDefaultsDialog);
                _showSettingsButton = AddMenuButton(InfoMsg.dropdown_settings_caption, InfoMsg.dropdown_settings_tooltip, InfoMsg.dropdown_settings_tag, ShowSettingsDialog);
                _showHelpButton = AddMenuButton(InfoMsg.dropdown_help_caption, InfoMsg.dropdown_help_tooltip, InfoMsg.dropdown_help_tag, ShowHelp);
                _showAboutDialogButton = AddMenuButton(InfoMsg.dropdown_about_caption, InfoMsg.dropdown_about_tooltip, InfoMsg.dropdown_about_tag, ShowAboutDialog);

                LoadCommandBarSettings();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to create explorer menu", ex);
            }
        }

        private CommandBarButton AddMenuButton(string caption, string tooltip, string tag, _CommandBarButtonEvents_ClickEventHandler click)
        {
            CommandBarButton button = (CommandBarButton)_popupButton.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Style = MsoButtonStyle.msoButtonCaption;
            button.Caption = caption;
            button.TooltipText = tooltip;
            button.Tag = tag;
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Keeps the bar's place for the next start, then removes it. It never throws, so OnClose
        /// still raises Closed.
        /// </summary>
        private void DestroyMenu()
        {
            if (_commandBar == null)
            {
                return;
            }
            try
            {
                SaveCommandBarSettings();
                _scheduleMeetingButton.Click -= ScheduleMeeting;
                _meetNowButton.Click -= MeetNow;
                _showSchedulingDefaultsButton.Click -= ShowSchedulingDefaultsDialog;
                _showSettingsButton.Click -= ShowSettingsDialog;
                _showHelpButton.Click -= ShowHelp;
                _showAboutDialogButton.Click -= ShowAboutDialog;
                _commandBar.Delete();
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to remove explorer menu", ex);
            }
            _scheduleMeetingButton = _meetNowButton = _showSchedulingDefaultsButton = _showSettingsButton = _showHelpButton = _showAboutDialogButton = _imageButton = null;
            _popupButton = null;
            _commandBar = null;
        }
    }
}
