using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace GalbeNex.Resources
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class ErrorMsg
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
                    resourceMan = new ResourceManager("GalbeNex.Resources.ErrorMsg", typeof(ErrorMsg).Assembly);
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

        internal static string bad_gateway_error => ResourceManager.GetString("bad_gateway_error", resourceCulture);

        internal static string error_launch_browser => ResourceManager.GetString("error_launch_browser", resourceCulture);

        internal static string generic_api_error => ResourceManager.GetString("generic_api_error", resourceCulture);

        internal static string internalserver_error => ResourceManager.GetString("internalserver_error", resourceCulture);

        internal static string invalid_cred => ResourceManager.GetString("invalid_cred", resourceCulture);

        internal static string launch_error => ResourceManager.GetString("launch_error", resourceCulture);

        internal static string mtng_notfound => ResourceManager.GetString("mtng_notfound", resourceCulture);

        internal static string not_authorised => ResourceManager.GetString("not_authorised", resourceCulture);

        internal static string notify_addin_update_fail => ResourceManager.GetString("notify_addin_update_fail", resourceCulture);

        internal static string notify_invalid_creds => ResourceManager.GetString("notify_invalid_creds", resourceCulture);

        internal static string notify_invalid_url => ResourceManager.GetString("notify_invalid_url", resourceCulture);

        internal static string notify_invalid_username => ResourceManager.GetString("notify_invalid_username", resourceCulture);

        internal static string notify_no_credentials => ResourceManager.GetString("notify_no_credentials", resourceCulture);

        internal static string notify_no_creds => ResourceManager.GetString("notify_no_creds", resourceCulture);

        internal static string notify_no_passwrd => ResourceManager.GetString("notify_no_passwrd", resourceCulture);

        internal static string notify_no_url => ResourceManager.GetString("notify_no_url", resourceCulture);

        internal static string oncancelmtg_invalid_cred => ResourceManager.GetString("oncancelmtg_invalid_cred", resourceCulture);

        internal static string onread_invalid_cred => ResourceManager.GetString("onread_invalid_cred", resourceCulture);

        internal static string onschedulemtg_invalid_cred => ResourceManager.GetString("onschedulemtg_invalid_cred", resourceCulture);

        internal static string onupdatemtg_invalid_cred => ResourceManager.GetString("onupdatemtg_invalid_cred", resourceCulture);

        internal static string proxy_Auth_Error => ResourceManager.GetString("proxy_Auth_Error", resourceCulture);

        internal static string whiledelmtg_error => ResourceManager.GetString("whiledelmtg_error", resourceCulture);

        internal ErrorMsg()
        {
        }
    }
}
