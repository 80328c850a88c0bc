using GalbeNex.SecurePerimeter.Models;
using GalbeNex.SecurePerimeter.Models.OAuth;

namespace GalbeNex.SecurePerimeter
{
    /// <summary>
    /// Usage events, posted with an app token (client credentials) to the analytics base URL.
    /// </summary>
    public partial class SecurePerimeterRestApi
    {
        private static readonly string POST_ANALYTICS_DATA_URI = "/seamapi/v1/indigostats/app/arrow?access_token={0}&sid={1}";

        private AppAccessTokenResponse appAccessToken;

        public SecurePerimeterResponse PostAnalyticsEvent(Analytics analyticsEvent)
        {
            if (appAccessToken == null)
            {
                AppAccessTokenRequest request = new AppAccessTokenRequest { ClientId = "<client-id>", ClientSecret = "<client-secret>" };
                appAccessToken = Send<AppAccessTokenResponse>(HttpMethodType.POST, _apiServerUri + OAUTH2_TOKEN_URL, request);
            }
            SecurePerimeterResponse response = Send<SecurePerimeterResponse>(HttpMethodType.POST, Globals.analyticsBaseURL + string.Format(POST_ANALYTICS_DATA_URI, appAccessToken.AccessToken, analyticsEvent.SessionId), analyticsEvent);
            if (response.StatusCode == 401)
            {
                // A refused app token is fetched anew for the next event.
                appAccessToken = null;
            }
            return response;
        }
    }
}
