using System;
using System.Net;
using GalbeNex.SecurePerimeter.Models;
using GalbeNex.SecurePerimeter.Models.OAuth;
using log4net;

namespace GalbeNex
{
    /// <summary>
    /// The signed-in user's calls on Globals.restApi, twin of DelegateScheduler. A refused token is
    /// renewed once with the refresh token and the call repeated; a call still refused returns 401
    /// (not 1000), which MeetingRequestHandler answers with the sign-in dialog and one more try.
    /// </summary>
    internal class MeetingScheduler
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(MeetingScheduler));

        private static readonly short SECURE_API_MAX_ATTEMPTS = 1;

        private string _userName;
        private string _password;

        public void SetUsernamePassword(string userName, string password)
        {
            _userName = userName;
            _password = password;
        }

        /// <summary>
        /// Signs in with the name and password set before; on 200 the token is kept on
        /// Globals.restApi and stored for the clients made later.
        /// </summary>
        public OAuthResponse GetOAuthToken()
        {
            _logger.Info("Signing in to SEAM API.");
            try
            {
                OAuthResponse token = Globals.restApi.GetOAuthToken(_userName, _password);
                if (token.StatusCode == 200)
                {
                    Globals.RALSATIXSettings.SaveAccessToken(token);
                }
                return token;
            }
            catch (Exception e)
            {
                return new OAuthResponse { StatusCode = HandleException(e) };
            }
        }

        public ScheduledMeeting CreateScheduledMeeting(ScheduledMeeting meeting)
        {
            return Call(() => Globals.restApi.CreateScheduledMeeting(meeting));
        }

        public ScheduledMeeting CreatePersonalMeeting(ScheduledMeeting meeting)
        {
            return Call(() => Globals.restApi.CreatePersonalMeeting(meeting));
        }

        public int UpdateScheduledMeeting(ScheduledMeeting meeting)
        {
            return Call(() => Globals.restApi.UpdateScheduledMeeting(meeting)).StatusCode;
        }

        public int DeleteScheduledMeeting(long meetingId)
        {
            return Call(() => Globals.restApi.DeleteScheduledMeeting(meetingId)).StatusCode;
        }

        public ScheduledMeeting GetScheduledMeeting(long meetingId)
        {
            return Call(() => Globals.restApi.GetScheduledMeeting(meetingId));
        }

        public ScheduledMeeting GetPersonalMeeting()
        {
            return Call(() => Globals.restApi.GetPersonalMeeting());
        }

        public ScheduledMeetingEmail GetScheduledMeetingEmail(long meetingId, string locale)
        {
            return Call(() => Globals.restApi.GetScheduledMeetingEmail(meetingId, locale));
        }

        public ScheduledMeetingEmail GetPersonalMeetingEmail(string locale)
        {
            return Call(() => Globals.restApi.GetPersonalMeetingEmail(locale));
        }

        public UserRoomSettings GetUserRoomSettings()
        {
            return Call(() => Globals.restApi.GetUserRoomSettings());
        }

        public UserRecordingInfo GetUserRecordingSetting()
        {
            return Call(() => Globals.restApi.GetUserRecordingSetting());
        }

        public UserBillingInfo GetUserBillingInfo()
        {
            return Call(() => Globals.restApi.GetUserBillingInfo());
        }

        public UserAggregateInfo GetUserMeetingInformation()
        {
            return Call(() => Globals.restApi.GetUserMeetingInformation());
        }

        public int UpdatePersonalMeetingSettings(UserAdvanceMeetingSettings settings)
        {
            return Call(() => Globals.restApi.UpdatePersonalMeetingSettings(settings)).StatusCode;
        }

        /// <summary>
        /// Renews the access token with the refresh token; failures are logged and the repeated
        /// call then reports the refusal.
        /// </summary>
        public void DoAuthentication()
        {
            _logger.Info("Trying refreshing access token.");
            try
            {
                OAuthResponse token = Globals.restApi.RefreshOAuthToken();
                if (token.StatusCode == 200)
                {
                    Globals.RALSATIXSettings.SaveAccessToken(token);
                }
            }
            catch (Exception e)
            {
                _logger.Error("Exception in refreshing access token.", e);
            }
        }

        /// <summary>
        /// Runs the call through DelegateScheduler.Execute with a 401 turned into
        /// TokenExpiredException; failures come back as an empty T carrying the status code.
        /// </summary>
        private T Call<T>(Func<T> call) where T : SecurePerimeterResponse, new()
        {
            Func<T> func = () =>
            {
                T response = call();
                if (response.StatusCode == 401)
                {
                    throw new TokenExpiredException("Access token refused.");
                }
                return response;
            };

            try
            {
                return DelegateScheduler.Execute<T, TokenExpiredException>(func, DoAuthentication, SECURE_API_MAX_ATTEMPTS);
            }
            catch (Exception e)
            {
                return new T { StatusCode = HandleException(e) };
            }
        }

        /// <summary>
        /// 401 for a refused token, the HTTP status of a web error or 601 when the service cannot
        /// be reached, 0 otherwise.
        /// </summary>
        private int HandleException(Exception ex)
        {
            int httpStatusCode = 0;
            if (ex is TokenExpiredException)
            {
                httpStatusCode = 401;
            }
            else if (ex is WebException)
            {
                httpStatusCode = DelegateScheduler.InspectWebException((WebException)ex);
            }
            _logger.Error("Status Returned: " + httpStatusCode, ex);
            return httpStatusCode;
        }
    }
}
