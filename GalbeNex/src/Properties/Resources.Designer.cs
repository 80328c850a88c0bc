using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GalbeNex.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("GalbeNex.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string add_meeting => ResourceManager.GetString("add_meeting", resourceCulture);

        internal static string caption_defaultbjn => ResourceManager.GetString("caption_defaultbjn", resourceCulture);

        internal static string context_menu_add_ralsatix_meeting => ResourceManager.GetString("context_menu_add_ralsatix_meeting", resourceCulture);

        internal static string context_menu_new_ralsatix_meeting => ResourceManager.GetString("context_menu_new_ralsatix_meeting", resourceCulture);

        internal static Bitmap contextMenuImage => (Bitmap)ResourceManager.GetObject("contextMenuImage", resourceCulture);

        internal static string could_not_update_meeting => ResourceManager.GetString("could_not_update_meeting", resourceCulture);

        internal static string default_location => ResourceManager.GetString("default_location", resourceCulture);

        internal static string default_subject => ResourceManager.GetString("default_subject", resourceCulture);

        internal static string edit_meeting => ResourceManager.GetString("edit_meeting", resourceCulture);

        internal static string edit_ralsatix_delegate_ribbon_label => ResourceManager.GetString("edit_ralsatix_delegate_ribbon_label", resourceCulture);

        internal static string email_body_bkmrk_end => ResourceManager.GetString("email_body_bkmrk_end", resourceCulture);

        internal static string email_body_bkmrk_start => ResourceManager.GetString("email_body_bkmrk_start", resourceCulture);

        internal static string email_body_bkmrk_user => ResourceManager.GetString("email_body_bkmrk_user", resourceCulture);

        internal static string email_body_moderator_header => ResourceManager.GetString("email_body_moderator_header", resourceCulture);

        internal static string email_body_participant_header => ResourceManager.GetString("email_body_participant_header", resourceCulture);

        internal static string email_body_separator => ResourceManager.GetString("email_body_separator", resourceCulture);

        internal static string enabled_large_meeting_warning => ResourceManager.GetString("enabled_large_meeting_warning", resourceCulture);

        internal static string ExplorerRibbon => ResourceManager.GetString("ExplorerRibbon", resourceCulture);

        internal static string failed_save_user_adv_settings => ResourceManager.GetString("failed_save_user_adv_settings", resourceCulture);

        internal static string folder_delegator_name_tip => ResourceManager.GetString("folder_delegator_name_tip", resourceCulture);

        internal static string generic_api_error => ResourceManager.GetString("generic_api_error", resourceCulture);

        internal static string identifier_meeting_version => ResourceManager.GetString("identifier_meeting_version", resourceCulture);

        internal static string identifier_pm_tag => ResourceManager.GetString("identifier_pm_tag", resourceCulture);

        internal static string identifier_RALSATIX_AdvncMtngOpt => ResourceManager.GetString("identifier_RALSATIX_AdvncMtngOpt", resourceCulture);

        internal static string identifier_ralsatix_globalID => ResourceManager.GetString("identifier_ralsatix_globalID", resourceCulture);

        internal static string identifier_RALSATIX_Mid => ResourceManager.GetString("identifier_RALSATIX_Mid", resourceCulture);

        internal static string identifier_RALSATIX_moderator_content => ResourceManager.GetString("identifier_RALSATIX_moderator_content", resourceCulture);

        internal static string identifier_RALSATIX_participant_content => ResourceManager.GetString("identifier_RALSATIX_participant_content", resourceCulture);

        internal static string identifier_RALSATIX_updated => ResourceManager.GetString("identifier_RALSATIX_updated", resourceCulture);

        internal static string identifier_tag => ResourceManager.GetString("identifier_tag", resourceCulture);

        internal static string Inspector2010Ribbon => ResourceManager.GetString("Inspector2010Ribbon", resourceCulture);

        internal static string InspectorRibbon => ResourceManager.GetString("InspectorRibbon", resourceCulture);

        internal static string internalserver_error => ResourceManager.GetString("internalserver_error", resourceCulture);

        internal static string launch_error => ResourceManager.GetString("launch_error", resourceCulture);

        internal static string mtng_notfound => ResourceManager.GetString("mtng_notfound", resourceCulture);

        internal static string no_internet_connection => ResourceManager.GetString("no_internet_connection", resourceCulture);

        internal static string no_subject => ResourceManager.GetString("no_subject", resourceCulture);

        internal static string not_authorised => ResourceManager.GetString("not_authorised", resourceCulture);

        internal static string notify_addin_update => ResourceManager.GetString("notify_addin_update", resourceCulture);

        internal static string notify_expired => ResourceManager.GetString("notify_expired", resourceCulture);

        internal static string notify_invalid_creds => ResourceManager.GetString("notify_invalid_creds", resourceCulture);

        internal static string notify_mtgcancel => ResourceManager.GetString("notify_mtgcancel", resourceCulture);

        internal static string notify_non_activated => ResourceManager.GetString("notify_non_activated", resourceCulture);

        internal static string notify_operation_firstTime => ResourceManager.GetString("notify_operation_firstTime", resourceCulture);

        internal static string notify_operation_incomplete => ResourceManager.GetString("notify_operation_incomplete", resourceCulture);

        internal static string oncancelmtg_invalid_cred => ResourceManager.GetString("oncancelmtg_invalid_cred", resourceCulture);

        internal static string onread_invalid_cred => ResourceManager.GetString("onread_invalid_cred", resourceCulture);

        internal static string onschedulemtg_invalid_cred => ResourceManager.GetString("onschedulemtg_invalid_cred", resourceCulture);

        internal static string onupdatemtg_invalid_cred => ResourceManager.GetString("onupdatemtg_invalid_cred", resourceCulture);

        internal static string proxy_Auth_Error => ResourceManager.GetString("proxy_Auth_Error", resourceCulture);

        internal static string ribbon_btn_appt_about_tip => ResourceManager.GetString("ribbon_btn_appt_about_tip", resourceCulture);

        internal static string ribbon_btn_appt_add_mtng_description => ResourceManager.GetString("ribbon_btn_appt_add_mtng_description", resourceCulture);

        internal static string ribbon_btn_appt_add_mtng_tip => ResourceManager.GetString("ribbon_btn_appt_add_mtng_tip", resourceCulture);

        internal static string ribbon_btn_appt_advanced_settings_tip => ResourceManager.GetString("ribbon_btn_appt_advanced_settings_tip", resourceCulture);

        internal static string ribbon_btn_appt_help_label => ResourceManager.GetString("ribbon_btn_appt_help_label", resourceCulture);

        internal static string ribbon_btn_appt_help_tip => ResourceManager.GetString("ribbon_btn_appt_help_tip", resourceCulture);

        internal static string ribbon_btn_appt_join_mtng_label => ResourceManager.GetString("ribbon_btn_appt_join_mtng_label", resourceCulture);

        internal static string ribbon_btn_appt_join_mtng_tip => ResourceManager.GetString("ribbon_btn_appt_join_mtng_tip", resourceCulture);

        internal static string ribbon_btn_appt_remove_mtng_tip => ResourceManager.GetString("ribbon_btn_appt_remove_mtng_tip", resourceCulture);

        internal static string ribbon_btn_cal_about_label => ResourceManager.GetString("ribbon_btn_cal_about_label", resourceCulture);

        internal static string ribbon_btn_cal_help_label => ResourceManager.GetString("ribbon_btn_cal_help_label", resourceCulture);

        internal static string ribbon_btn_cal_schedule_mtng_tip => ResourceManager.GetString("ribbon_btn_cal_schedule_mtng_tip", resourceCulture);

        internal static string ribbon_btn_cal_scheduling_defaults_label => ResourceManager.GetString("ribbon_btn_cal_scheduling_defaults_label", resourceCulture);

        internal static string ribbon_btn_cal_scheduling_defaults_tip => ResourceManager.GetString("ribbon_btn_cal_scheduling_defaults_tip", resourceCulture);

        internal static string ribbon_btn_cal_settings_label => ResourceManager.GetString("ribbon_btn_cal_settings_label", resourceCulture);

        internal static string ribbon_btn_cal_settings_tip => ResourceManager.GetString("ribbon_btn_cal_settings_tip", resourceCulture);

        internal static string ribbon_btn_cal_sign_in_label => ResourceManager.GetString("ribbon_btn_cal_sign_in_label", resourceCulture);

        internal static string ribbon_btn_mail_about_label => ResourceManager.GetString("ribbon_btn_mail_about_label", resourceCulture);

        internal static string ribbon_btn_mail_cal_acc_holder_name_tip => ResourceManager.GetString("ribbon_btn_mail_cal_acc_holder_name_tip", resourceCulture);

        internal static string ribbon_btn_mail_help_label => ResourceManager.GetString("ribbon_btn_mail_help_label", resourceCulture);

        internal static string ribbon_btn_mail_scheduling_defaults_label => ResourceManager.GetString("ribbon_btn_mail_scheduling_defaults_label", resourceCulture);

        internal static string ribbon_btn_mail_settings_label => ResourceManager.GetString("ribbon_btn_mail_settings_label", resourceCulture);

        internal static string ribbon_btn_mail_settings_tip => ResourceManager.GetString("ribbon_btn_mail_settings_tip", resourceCulture);

        internal static string ribbon_btn_mail_sign_in_label => ResourceManager.GetString("ribbon_btn_mail_sign_in_label", resourceCulture);

        internal static string ribbon_btn_remove_ralsatix_meeting => ResourceManager.GetString("ribbon_btn_remove_ralsatix_meeting", resourceCulture);

        internal static string ribbon_button_cal_meet_now_label => ResourceManager.GetString("ribbon_button_cal_meet_now_label", resourceCulture);

        internal static string ribbon_button_cal_meet_now_tip => ResourceManager.GetString("ribbon_button_cal_meet_now_tip", resourceCulture);

        internal static string ribbon_button_mail_meet_now_label => ResourceManager.GetString("ribbon_button_mail_meet_now_label", resourceCulture);

        internal static string ribbon_button_mail_meet_now_tip => ResourceManager.GetString("ribbon_button_mail_meet_now_tip", resourceCulture);

        internal static string ribbon_group_appt_label => ResourceManager.GetString("ribbon_group_appt_label", resourceCulture);

        internal static string ribbon_group_cal_label => ResourceManager.GetString("ribbon_group_cal_label", resourceCulture);

        internal static string ribbon_group_mail_label => ResourceManager.GetString("ribbon_group_mail_label", resourceCulture);

        internal static string ribbon_split_btn_cal_schedule_meeting_label => ResourceManager.GetString("ribbon_split_btn_cal_schedule_meeting_label", resourceCulture);

        internal static string ribbon_split_btn_cal_schedule_meeting_tip => ResourceManager.GetString("ribbon_split_btn_cal_schedule_meeting_tip", resourceCulture);

        internal static string ribbon_split_btn_mail_schedule_meeting_label => ResourceManager.GetString("ribbon_split_btn_mail_schedule_meeting_label", resourceCulture);

        internal static Bitmap ribbonAddMeetingImage => (Bitmap)ResourceManager.GetObject("ribbonAddMeetingImage", resourceCulture);

        internal static Bitmap ribbonButtonRemoveMeetingImage => (Bitmap)ResourceManager.GetObject("ribbonButtonRemoveMeetingImage", resourceCulture);

        internal static Bitmap ribbonEditImage => (Bitmap)ResourceManager.GetObject("ribbonEditImage", resourceCulture);

        internal static Bitmap ribbonSchedulingImage => (Bitmap)ResourceManager.GetObject("ribbonSchedulingImage", resourceCulture);

        internal static string saved_user_adv_settings => ResourceManager.GetString("saved_user_adv_settings", resourceCulture);

        internal static string schedule_on_behalf_ribbon_label => ResourceManager.GetString("schedule_on_behalf_ribbon_label", resourceCulture);

        internal static string schedule_on_behalf_ribbon_tip => ResourceManager.GetString("schedule_on_behalf_ribbon_tip", resourceCulture);

        internal static string scheduling_on_behalf_of_ribbon_label => ResourceManager.GetString("scheduling_on_behalf_of_ribbon_label", resourceCulture);

        internal static string select_folder_delegator_tip => ResourceManager.GetString("select_folder_delegator_tip", resourceCulture);

        internal static string version_info_dump => ResourceManager.GetString("version_info_dump", resourceCulture);

        internal static string whiledelmtg_error => ResourceManager.GetString("whiledelmtg_error", resourceCulture);
    }
}
