/*
 * Builds each service call from one URI template filled with a user id, a resource path and an
 * access token, then runs it through two Send layers: the string one performs the HTTP exchange
 * and reports the status, and the generic one turns the reply into a typed response that is never
 * null. UserRequest and DelegateRequest differ in which token supplies the user and access token,
 * and only the delegate path checks token age before sending. Sign-in, refresh and the delegator
 * token request post to one token URL and keep a token only on 200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.SecurePerimeter.Models.Oauth;
using GalbeNex.SecurePerimeter.Models.OAuth;
using GalbeNex.Utils;
using log4net;

namespace GalbeNex.SecurePerimeter
{
    /// <summary>
    /// REST client of the meeting service. JSON bodies, the token in the access_token query
    /// parameter, the HTTP status in StatusCode. User calls run under OAuthToken for its scope's
    /// user; delegate calls under dOAuthToken for the delegator, and raise TokenExpiredException
    /// when that token has run out or is refused. Only a failed connection throws a WebException.
    /// </summary>
    public partial class SecurePerimeterRestApi
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SecurePerimeterRestApi));

        private static readonly string JSON_CONTENT_TYPE = "application/json; charset=utf-8";
        /// <summary>
        /// Milliseconds, as HttpWebRequest.Timeout takes them: 30 seconds.
        /// </summary>
        private static readonly int HTTP_TIMEOUT = 30000;

        //URI definitions
        private static readonly string OAUTH2_TOKEN_URL = "/oauth2/token";
        /// <summary>
        /// {0} is the user from a token's scope, {1} the resource path and {2} the access token.
        /// Because the template already opens the query with ?, callers append further parameters
        /// as &amp;name=value.
        /// </summary>
        private static readonly string USER_URI = "/seamapi/v1/user/{0}/{1}?access_token={2}";

        private readonly string _apiServerUri;

        public OAuthResponse OAuthToken { get; set; }

        public DelegateOAuthResponse dOAuthToken { get; set; }

        /// <summary>
        /// When dOAuthToken was issued; a new client starts at its own creation time.
        /// </summary>
        public DateTime delegatorTokenCreationTime { get; set; }

        public SecurePerimeterRestApi(string apiServerUri)
        {
            _apiServerUri = apiServerUri;
            // The delegate expiry check counts from this time if dOAuthToken is ever assigned
            // through its setter rather than by GetDelegatorOAuthToken.
            delegatorTokenCreationTime = DateTime.Now;
        }

        /// <summary>
        /// Password sign-in; on 200 the token becomes OAuthToken.
        /// </summary>
        public OAuthResponse GetOAuthToken(string userName, string password)
        {
            OAuthRequest request = new OAuthRequest { UserName = userName, Password = password };
            // A failed sign-in is still returned with its StatusCode, but leaves the held token as
            // it was.
            return KeepToken(Send<OAuthResponse>(HttpMethodType.POST, _apiServerUri + OAUTH2_TOKEN_URL, request));
        }

        /// <summary>
        /// Renews OAuthToken with its refresh token.
        /// </summary>
        public OAuthResponse RefreshOAuthToken()
        {
            // Reads the refresh token from OAuthToken, so a token must already be held; a refused
            // refresh keeps the old token.
            OauthRequestRT request = new OauthRequestRT { grant_type = "refresh_token", refresh_token = OAuthToken.refresh_token };
            return KeepToken(Send<OAuthResponse>(HttpMethodType.POST, _apiServerUri + OAUTH2_TOKEN_URL, request));
        }

        /// <summary>
        /// Fetches a token for acting on the delegator's behalf with the user's token; on 200 it
        /// becomes dOAuthToken and delegatorTokenCreationTime is now.
        /// </summary>
        public DelegateOAuthResponse GetDelegatorOAuthToken(long delegatorId)
        {
            DelegateOAuthRequest request = new DelegateOAuthRequest { DelegatorID = delegatorId, DelegateToken = OAuthToken.AccessToken };
            DelegateOAuthResponse token = Send<DelegateOAuthResponse>(HttpMethodType.POST, _apiServerUri + OAUTH2_TOKEN_URL, request);
            if (token.StatusCode == 200)
            {
                dOAuthToken = token;
                // Taken on the local clock when the reply arrives; DelegateRequest adds ExpiresIn
                // seconds to it to decide expiry.
                delegatorTokenCreationTime = DateTime.Now;
            }
            return token;
        }

        public ScheduledMeeting CreateScheduledMeeting(ScheduledMeeting meeting)
        {
            return UserRequest<ScheduledMeeting>(HttpMethodType.POST, "scheduled_meeting", meeting);
        }

        public ScheduledMeeting CreatePersonalMeeting(ScheduledMeeting meeting)
        {
            return UserRequest<ScheduledMeeting>(HttpMethodType.POST, "personal_meeting", meeting);
        }

        public SecurePerimeterResponse UpdateScheduledMeeting(ScheduledMeeting meeting)
        {
            return UserRequest<SecurePerimeterResponse>(HttpMethodType.PUT, "scheduled_meeting/" + meeting.Id, meeting);
        }

        public SecurePerimeterResponse DeleteScheduledMeeting(long meetingId)
        {
            return UserRequest<SecurePerimeterResponse>(HttpMethodType.DELETE, "scheduled_meeting/" + meetingId, null);
        }

        public ScheduledMeeting GetScheduledMeeting(long meetingId)
        {
            return UserRequest<ScheduledMeeting>(HttpMethodType.GET, "scheduled_meeting/" + meetingId, null);
        }

        public ScheduledMeeting GetPersonalMeeting()
        {
            return UserRequest<ScheduledMeeting>(HttpMethodType.GET, "personal_meeting", null);
        }

        public ScheduledMeetingEmail GetScheduledMeetingEmail(long meetingId, string locale)
        {
            // The locale is appended after the token, e.g. meeting 42 and "en" give
            // …/scheduled_meeting/42/emails?access_token=T&locale=en.
            return UserRequest<ScheduledMeetingEmail>(HttpMethodType.GET, "scheduled_meeting/" + meetingId + "/emails", null, "&locale=" + locale);
        }

        public ScheduledMeetingEmail GetPersonalMeetingEmail(string locale)
        {
            return UserRequest<ScheduledMeetingEmail>(HttpMethodType.GET, "personal_meeting/emails", null, "&locale=" + locale);
        }

        public UserRoomSettings GetUserRoomSettings()
        {
            return UserRequest<UserRoomSettings>(HttpMethodType.GET, "room", null);
        }

        public SecurePerimeterResponse UpdatePersonalMeetingSettings(UserAdvanceMeetingSettings settings)
        {
            return UserRequest<SecurePerimeterResponse>(HttpMethodType.PUT, "room", settings);
        }

        public UserRecordingInfo GetUserRecordingSetting()
        {
            return UserRequest<UserRecordingInfo>(HttpMethodType.GET, "recording", null);
        }

        public UserBillingInfo GetUserBillingInfo()
        {
            return UserRequest<UserBillingInfo>(HttpMethodType.GET, "billing", null);
        }

        public UserAggregateInfo GetUserMeetingInformation()
        {
            return UserRequest<UserAggregateInfo>(HttpMethodType.GET, "aggregate", null);
        }

        public Feature GetFeatureInfo(string featureName)
        {
            return UserRequest<Feature>(HttpMethodType.GET, "features/" + featureName, null);
        }

        /// <summary>
        /// The users who delegated scheduling to the signed-in user, or null when the service
        /// refuses. With promptForLogin, a refused token opens the sign-in dialog and, once signed
        /// in, the list is asked for again with the new token.
        /// </summary>
        public List<DelegatorInfo> GetListOfDelegators(bool promptForLogin)
        {
            int statusCode;
            // Calls the string Send directly because the reply is a JSON array, which cannot be a
            // SecurePerimeterResponse; the status comes back through the out parameter.
            string reply = Send(HttpMethodType.GET, _apiServerUri + string.Format(USER_URI, OAuthToken.Scope.User, "delegators", OAuthToken.AccessToken), null, out statusCode);
            // Sign-in is offered only on a 401 with promptForLogin set, and the retry happens only
            // when ValidateCredentials reports 200. Every other case falls through to the return
            // below.
            if (statusCode == 401 && promptForLogin && Globals.MeetingRequestHandler.ValidateCredentials() == 200)
            {
                // The token is copied from Globals.restApi, which need not be this instance,
                // before the retry.
                OAuthToken = Globals.restApi.OAuthToken;
                // The retry passes false, so a second 401 returns null instead of prompting again;
                // the recursion never goes deeper than one level.
                return GetListOfDelegators(false);
            }
            // Any status but 200, including other 2xx codes, yields null.
            return statusCode == 200 ? JsonDataHelper.Deserialize<List<DelegatorInfo>>(reply) : null;
        }

        public DelegateScheduledMeeting CreateDelegateScheduledMeeting(DelegateScheduledMeeting meeting)
        {
            return DelegateRequest<DelegateScheduledMeeting>(HttpMethodType.POST, "scheduled_meeting", meeting);
        }

        public DelegateScheduledMeeting CreateDelegatorPersonalMeeting(DelegateScheduledMeeting meeting)
        {
            return DelegateRequest<DelegateScheduledMeeting>(HttpMethodType.POST, "personal_meeting", meeting);
        }

        public SecurePerimeterResponse UpdateDelegateScheduledMeeting(DelegateScheduledMeeting meeting)
        {
            return DelegateRequest<SecurePerimeterResponse>(HttpMethodType.PUT, "scheduled_meeting/" + meeting.Id, meeting);
        }

        public SecurePerimeterResponse DeleteDelegatorScheduledMeeting(long meetingId)
        {
            return DelegateRequest<SecurePerimeterResponse>(HttpMethodType.DELETE, "scheduled_meeting/" + meetingId, null);
        }

        public DelegateScheduledMeeting GetDelegateScheduledMeeting(long meetingId)
        {
            return DelegateRequest<DelegateScheduledMeeting>(HttpMethodType.GET, "scheduled_meeting/" + meetingId, null);
        }

        public ScheduledMeetingEmail GetDelegatorScheduledMeetingEmail(long meetingId, string locale)
        {
            return DelegateRequest<ScheduledMeetingEmail>(HttpMethodType.GET, "scheduled_meeting/" + meetingId + "/emails", null, "&locale=" + locale);
        }

        public ScheduledMeetingEmail GetDelegatorPersonalMeetingEmail(string locale)
        {
            return DelegateRequest<ScheduledMeetingEmail>(HttpMethodType.GET, "personal_meeting/emails", null, "&locale=" + locale);
        }

        /// <summary>
        /// Shared by sign-in and refresh: only a 200 reply is stored, and every reply is passed
        /// back so the caller can read StatusCode.
        /// </summary>
        private OAuthResponse KeepToken(OAuthResponse token)
        {
            if (token.StatusCode == 200)
            {
                OAuthToken = token;
            }
            return token;
        }

        private T UserRequest<T>(HttpMethodType method, string resource, object body, string query = "") where T : SecurePerimeterResponse, new()
        {
            // OAuthToken is read on each call, so a token replaced by sign-in or refresh applies
            // to the next request. For example, user 7, resource room and token abc give base +
            // /seamapi/v1/user/7/room?access_token=abc.
            return Send<T>(method, _apiServerUri + string.Format(USER_URI, OAuthToken.Scope.User, resource, OAuthToken.AccessToken) + query, body);
        }

        private T DelegateRequest<T>(HttpMethodType method, string resource, object body, string query = "") where T : SecurePerimeterResponse, new()
        {
            // Expiry is checked locally, before any traffic: a token stored at 10:00 with
            // ExpiresIn 3600 is used until 11:00 and throws after it. A missing token throws the
            // same way.
            if (dOAuthToken == null || DateTime.Now > delegatorTokenCreationTime.AddSeconds(dOAuthToken.ExpiresIn))
            {
                throw new TokenExpiredException("Delegator token expired.");
            }
            T response = Send<T>(method, _apiServerUri + string.Format(USER_URI, dOAuthToken.Scope.User, resource, dOAuthToken.AccessToken) + query, body);
            // A 401 despite the local check means the service refused the token anyway; it is
            // raised like expiry so callers have one recovery path.
            if (response.StatusCode == 401)
            {
                throw new TokenExpiredException("Delegator token refused.");
            }
            return response;
        }

        private T Send<T>(HttpMethodType method, string uri, object body) where T : SecurePerimeterResponse, new()
        {
            int statusCode;
            string reply = Send(method, uri, body, out statusCode);
            // Only bodies below status 300 are parsed. For an error status, or when parsing gives
            // null, a new T is returned instead, so callers always get an object and must check
            // StatusCode.
            T response = (statusCode < 300 ? JsonDataHelper.Deserialize<T>(reply) : null) ?? new T();
            // Set after parsing, so any StatusCode carried in the body is overwritten with the
            // HTTP status.
            response.StatusCode = statusCode;
            return response;
        }

        /// <summary>
        /// Sends the request through the system proxy and returns the reply body; an HTTP error
        /// status is returned like any other, and the response is always closed.
        /// </summary>
        private string Send(HttpMethodType method, string uri, object body, out int statusCode)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = method.ToString();
            request.ContentType = JSON_CONTENT_TYPE;
            request.Timeout = HTTP_TIMEOUT;
            request.Proxy = WebRequest.GetSystemWebProxy();
            request.Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            // GET sends no body and no Content-Length; every other method sets Content-Length, 0
            // when body is null.
            if (method != HttpMethodType.GET)
            {
                byte[] requestBody = body == null ? new byte[0] : Encoding.UTF8.GetBytes(JsonDataHelper.Serialize(body));
                request.ContentLength = requestBody.Length;
                if (requestBody.Length > 0)
                {
                    // ContentLength is set before the stream is opened, as HttpWebRequest
                    // requires; disposing the stream finishes the upload before GetResponse.
                    using (Stream upLoadStream = request.GetRequestStream())
                    {
                        upLoadStream.Write(requestBody, 0, requestBody.Length);
                    }
                }
            }

            HttpWebResponse response;
            try
            {
                // An HTTP error status arrives as a WebException carrying the response, which is
                // then read like a success. A WebException with no response is not caught and
                // propagates.
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException webEx) when (webEx.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)webEx.Response;
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                statusCode = (int)response.StatusCode;
                // GetLeftPart(UriPartial.Path) keeps only scheme, host and path, so the access
                // token in the query never reaches the log.
                _logger.InfoFormat("{0} {1}: {2}", method, request.RequestUri.GetLeftPart(UriPartial.Path), statusCode);
                return reader.ReadToEnd();
            }
        }
    }
}
