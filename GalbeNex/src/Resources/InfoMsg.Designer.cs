using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace GalbeNex.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class InfoMsg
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
                    resourceMan = new ResourceManager("GalbeNex.Resources.InfoMsg", typeof(InfoMsg).Assembly);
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

        internal static string add_bjnmtg_msg => ResourceManager.GetString("add_bjnmtg_msg", resourceCulture);

        internal static string ADDIN_LOCALE => ResourceManager.GetString("ADDIN_LOCALE", resourceCulture);

        internal static string addin_upgrade_url => ResourceManager.GetString("addin_upgrade_url", resourceCulture);

        internal static string advmopt_ralsatix_add_pcode => ResourceManager.GetString("advmopt_ralsatix_add_pcode", resourceCulture);

        internal static string advmopt_ralsatix_encrypt_meeting => ResourceManager.GetString("advmopt_ralsatix_encrypt_meeting", resourceCulture);

        internal static string advmopt_ralsatix_mak_default => ResourceManager.GetString("advmopt_ralsatix_mak_default", resourceCulture);

        internal static string advmopt_ralsatix_meet_now => ResourceManager.GetString("advmopt_ralsatix_meet_now", resourceCulture);

        internal static string advmopt_ralsatix_moderator_less => ResourceManager.GetString("advmopt_ralsatix_moderator_less", resourceCulture);

        internal static string advmopt_ralsatix_publish_meeting => ResourceManager.GetString("advmopt_ralsatix_publish_meeting", resourceCulture);

        internal static string advmopt_ralsatix_video_best_fit => ResourceManager.GetString("advmopt_ralsatix_video_best_fit", resourceCulture);

        internal static string ralsatix_defaultbdy => ResourceManager.GetString("ralsatix_defaultbdy", resourceCulture);

        internal static string caption_defaultbjn => ResourceManager.GetString("caption_defaultbjn", resourceCulture);

        internal static string caption_errbjn => ResourceManager.GetString("caption_errbjn", resourceCulture);

        internal static string caption_meetbjn => ResourceManager.GetString("caption_meetbjn", resourceCulture);

        internal static string caption_updatebjn => ResourceManager.GetString("caption_updatebjn", resourceCulture);

        internal static string CONFIG_PATH => ResourceManager.GetString("CONFIG_PATH", resourceCulture);

        internal static string default_location => ResourceManager.GetString("default_location", resourceCulture);

        internal static string default_subject => ResourceManager.GetString("default_subject", resourceCulture);

        internal static string dropdown_about_caption => ResourceManager.GetString("dropdown_about_caption", resourceCulture);

        internal static string dropdown_about_descriptiontext => ResourceManager.GetString("dropdown_about_descriptiontext", resourceCulture);

        internal static string dropdown_about_tag => ResourceManager.GetString("dropdown_about_tag", resourceCulture);

        internal static string dropdown_about_tooltip => ResourceManager.GetString("dropdown_about_tooltip", resourceCulture);

        internal static string dropdown_help_caption => ResourceManager.GetString("dropdown_help_caption", resourceCulture);

        internal static string dropdown_help_descriptiontext => ResourceManager.GetString("dropdown_help_descriptiontext", resourceCulture);

        internal static string dropdown_help_tag => ResourceManager.GetString("dropdown_help_tag", resourceCulture);

        internal static string dropdown_help_tooltip => ResourceManager.GetString("dropdown_help_tooltip", resourceCulture);

        internal static string dropdown_schedule_meeting_caption => ResourceManager.GetString("dropdown_schedule_meeting_caption", resourceCulture);

        internal static string dropdown_schedule_meeting_descriptiontext => ResourceManager.GetString("dropdown_schedule_meeting_descriptiontext", resourceCulture);

        internal static string dropdown_schedule_meeting_tag => ResourceManager.GetString("dropdown_schedule_meeting_tag", resourceCulture);

        internal static string dropdown_schedule_meeting_tooltip => ResourceManager.GetString("dropdown_schedule_meeting_tooltip", resourceCulture);

        internal static string dropdown_settings_caption => ResourceManager.GetString("dropdown_settings_caption", resourceCulture);

        internal static string dropdown_settings_descriptiontext => ResourceManager.GetString("dropdown_settings_descriptiontext", resourceCulture);

        internal static string dropdown_settings_tag => ResourceManager.GetString("dropdown_settings_tag", resourceCulture);

        internal static string dropdown_settings_tooltip => ResourceManager.GetString("dropdown_settings_tooltip", resourceCulture);

        internal static string dropdown_update_caption => ResourceManager.GetString("dropdown_update_caption", resourceCulture);

        internal static string dropdown_update_descriptiontext => ResourceManager.GetString("dropdown_update_descriptiontext", resourceCulture);

        internal static string dropdown_update_tag => ResourceManager.GetString("dropdown_update_tag", resourceCulture);

        internal static string dropdown_update_tooltip => ResourceManager.GetString("dropdown_update_tooltip", resourceCulture);

        internal static string email_body_bkmrk_end => ResourceManager.GetString("email_body_bkmrk_end", resourceCulture);

        internal static string email_body_bkmrk_start => ResourceManager.GetString("email_body_bkmrk_start", resourceCulture);

        internal static string help_page_url => ResourceManager.GetString("help_page_url", resourceCulture);

        internal static string identifier_RALSATIX_AdvncMtngOpt => ResourceManager.GetString("identifier_RALSATIX_AdvncMtngOpt", resourceCulture);

        internal static string identifier_RALSATIX_Mid => ResourceManager.GetString("identifier_RALSATIX_Mid", resourceCulture);

        internal static string identifier_RALSATIX_updated => ResourceManager.GetString("identifier_RALSATIX_updated", resourceCulture);

        internal static string identifier_meeting_version => ResourceManager.GetString("identifier_meeting_version", resourceCulture);

        internal static string identifier_pm_tag => ResourceManager.GetString("identifier_pm_tag", resourceCulture);

        internal static string identifier_tag => ResourceManager.GetString("identifier_tag", resourceCulture);

        internal static string mail_subject => ResourceManager.GetString("mail_subject", resourceCulture);

        internal static string menubar_tooltip => ResourceManager.GetString("menubar_tooltip", resourceCulture);

        internal static string nofity_addin_update_success => ResourceManager.GetString("nofity_addin_update_success", resourceCulture);

        internal static string notify_addin_disable => ResourceManager.GetString("notify_addin_disable", resourceCulture);

        internal static string notify_addin_isupdating => ResourceManager.GetString("notify_addin_isupdating", resourceCulture);

        internal static string notify_addin_update => ResourceManager.GetString("notify_addin_update", resourceCulture);

        internal static string notify_addin_upgrade => ResourceManager.GetString("notify_addin_upgrade", resourceCulture);

        internal static string notify_addin_uptodate => ResourceManager.GetString("notify_addin_uptodate", resourceCulture);

        internal static string notify_expired => ResourceManager.GetString("notify_expired", resourceCulture);

        internal static string notify_mtgcancel => ResourceManager.GetString("notify_mtgcancel", resourceCulture);

        internal static string notify_mtgschedule => ResourceManager.GetString("notify_mtgschedule", resourceCulture);

        internal static string notify_mtgupdate => ResourceManager.GetString("notify_mtgupdate", resourceCulture);

        internal static string notify_non_activated => ResourceManager.GetString("notify_non_activated", resourceCulture);

        internal static string notify_nonSSOAccount => ResourceManager.GetString("notify_nonSSOAccount", resourceCulture);

        internal static string notify_operation_incomplete => ResourceManager.GetString("notify_operation_incomplete", resourceCulture);

        internal static string PATH => ResourceManager.GetString("PATH", resourceCulture);

        internal static string sccm_addin_upgrade_url => ResourceManager.GetString("sccm_addin_upgrade_url", resourceCulture);

        internal static string send_error_report_body => ResourceManager.GetString("send_error_report_body", resourceCulture);

        internal static string support_mail_id => ResourceManager.GetString("support_mail_id", resourceCulture);

        internal static string taggged_ralsatix => ResourceManager.GetString("taggged_ralsatix", resourceCulture);

        internal static Bitmap ToolbarIcon => (Bitmap)ResourceManager.GetObject("ToolbarIcon", resourceCulture);

        internal InfoMsg()
        {
        }
    }
}
