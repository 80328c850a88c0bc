using System;
using System.Diagnostics;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace GalbeNex
{
    /// <summary>
    /// The add-in's dialogs and feedback: message boxes, the busy indicator, sign-in and account
    /// settings, scheduling defaults, meeting options, About and Help.
    /// </summary>
    internal partial class UIHelper
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        /// <summary>
        /// Shows the busy indicator; calls are not paired, so showing it twice is harmless.
        /// </summary>
        public static void ShowSpinner()
        {
            updateProgressBar.Show();
            updateProgressBar.Refresh();
        }

        public static void StopSpinner()
        {
            updateProgressBar.Hide();
        }

        /// <summary>
        /// Tells the user why a meeting could not be read, as MeetingRequestHandler.GetMailContent
        /// does.
        /// </summary>
        public static void ShowErrorMessage(int status)
        {
            MeetingRequestHandler.MeetingRequestHandler.ShowMessage(status);
            if (status == 403 || status == 400)
                Show(Properties.Resources.not_authorised, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (status == 404)
                Show(Properties.Resources.mtng_notfound, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Account settings: the sign-in dialog with the stored e-mail.
        /// </summary>
        public static void ShowSettingsDialog(MeetingRequestHandler.MeetingRequestHandler request)
        {
            using (UserLoginForm loginForm = new UserLoginForm())
            {
                loginForm.ShowDialog();
            }
        }

        /// <summary>
        /// The defaults for new meetings: personal meeting ID or not, the personal room's options
        /// (saved to the service) and, unless the service fixed it, joining with the desktop app.
        /// </summary>
        public static void ShowSchedulingDefaultsDialog(MeetingRequestHandler.MeetingRequestHandler request)
        {
            // The service calls tell the user themselves when they fail.
            if (!InitSchedulingSettings(request))
            {
                return;
            }
            UserAdvanceMeetingSettings settings = Globals.DefaultPersonalMeetingSettings;
            bool desktopApp = string.Equals(GetFromStorage("DEFAULT_ENDPOINT", false), "SELDANIXAPP", StringComparison.CurrentCultureIgnoreCase);
            using (MeetingOptionsForm form = new MeetingOptionsForm(Properties.Resources.ribbon_btn_mail_scheduling_defaults_label, settings, Globals.RALSATIXSettings.UseMyMeetingId, false))
            {
                if (!string.Equals(GetFromStorage("SHOW_ENDPOINT_OPTION", false), bool.FalseString, StringComparison.CurrentCultureIgnoreCase))
                {
                    form.AddOption("Join with the desktop app", desktopApp, true, v => desktopApp = v);
                }
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                Globals.RALSATIXSettings.UseMyMeetingId = form.PersonalMeeting;
            }
            Globals.RALSATIXSettings.SaveRALSATIXSettings();
            UpdateEndPointPreference("DEFAULT_ENDPOINT", desktopApp ? "SELDANIXAPP" : "BROWSER");
            int status = Globals.MeetingScheduler.UpdatePersonalMeetingSettings(settings);
            if (status == 200)
                Show(Properties.Resources.saved_user_adv_settings, Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            else
                Show(string.Format(Properties.Resources.failed_save_user_adv_settings, status), Properties.Resources.caption_defaultbjn, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The options of the appointment's meeting; OK hands them to SaveAdvancedSettings.
        /// </summary>
        public static void ShowAdvancedSettingsDialog(Outlook.AppointmentItem apptItem, bool isMeetingRALSATIXTagged, MeetingRequestHandler.MeetingRequestHandler request)
        {
            UserAdvanceMeetingSettings settings;
            using (MeetingOptionsForm form = MeetingOptionsFormFor(apptItem, true, out settings))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    SaveAdvancedSettings(apptItem, form.PersonalMeeting, settings);
                }
            }
        }

        /// <summary>
        /// The meeting options dialog over the options stored on the appointment.
        /// </summary>
        private static MeetingOptionsForm MeetingOptionsFormFor(Outlook.AppointmentItem apptItem, bool ownAccount, out UserAdvanceMeetingSettings settings)
        {
            settings = new UserAdvanceMeetingSettings();
            Outlook.UserProperties userProps = apptItem.UserProperties;
            Outlook.UserProperty optionsProperty = userProps.Find(Properties.Resources.identifier_RALSATIX_AdvncMtngOpt);
            if (optionsProperty != null)
            {
                settings = JsonDataHelper.Deserialize<UserAdvanceMeetingSettings>(optionsProperty.Value);
                ComObjects.Release(optionsProperty);
            }
            ComObjects.Release(userProps);
            bool personalMeeting = GetApptItemPropertyValue(apptItem, Properties.Resources.identifier_pm_tag);
            return new MeetingOptionsForm(Properties.Resources.edit_meeting, settings, personalMeeting, ownAccount);
        }

        public static void ShowAboutDialog()
        {
            Show(Properties.Resources.caption_defaultbjn + " " + Globals.RALSATIXSettings.AssemblyVersion, Properties.Resources.ribbon_btn_mail_about_label, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Opens the help page in the browser.
        /// </summary>
        public static void ShowHelp()
        {
            try
            {
                Process.Start(Resources.InfoMsg.help_page_url);
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to open the help page.", ex);
            }
        }

        /// <summary>
        /// The signed-in user's name as "First Middle Last", three words even with no middle name,
        /// from which FetchUserLoginInfo keeps the first and third; "" when the service does not
        /// answer.
        /// </summary>
        public static string GetJoinName()
        {
            UserAggregateInfo info = Globals.MeetingScheduler.GetUserMeetingInformation();
            if (info.StatusCode != 200 || info.User == null || info.User.UserInfo == null)
            {
                return "";
            }
            UserInfo user = info.User.UserInfo;
            return user.FirstName + " " + user.MiddleName + " " + user.LastName;
        }

        /// <summary>
        /// Refreshes the scheduling defaults (Globals.DefaultPersonalMeetingSettings and
        /// DefaultScheduledMeetingSettings) from the service; false when any call fails.
        /// </summary>
        public static bool InitSchedulingSettings(MeetingRequestHandler.MeetingRequestHandler request)
        {
            try
            {
                UserRoomSettings roomSettings = MeetingRequestHandler.MeetingDataComposer.GetUserRoomSettings(request);
                ScheduledMeeting personalMeeting = new ScheduledMeeting();
                if (roomSettings == null || !request.FetchPersonalRoomSettings(ref personalMeeting))
                {
                    return false;
                }
                UserAggregateInfo info = Globals.MeetingScheduler.GetUserMeetingInformation();
                if (info.StatusCode != 200)
                {
                    return false;
                }
                Globals.UserAggregateMeetingInfo = info;
                MeetingRequestHandler.MeetingDataComposer.InitPersonalMeetingSettings(personalMeeting, roomSettings);
                MeetingRequestHandler.MeetingDataComposer.InitScheduledMeetingSettings(info, roomSettings);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error("Failed to fetch the scheduling defaults.", ex);
                return false;
            }
        }
    }
}
