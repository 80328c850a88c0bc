/*
 * Wraps the meeting and email calls a delegate makes on a delegator's behalf through the REST
 * client in Globals, and turns failures into integer status codes instead of exceptions. Each
 * public operation puts its API call in a closure and usually adds a retry action that requests a
 * fresh delegator OAuth token. It passes both to the generic Execute, with TokenExpiredException
 * as the exception type to watch. Execute gets a result or an exception back from TryExecute and
 * rethrows the exception. The calling operation catches it, and HandleException maps it to a code.
 * Operations that return objects put that code in the StatusCode of an otherwise empty object.
 */
using System;
using System.Windows.Forms;
using GalbeNex.SecurePerimeter.Models;
using log4net;
using GalbeNex.SecurePerimeter;
using System.Net;


namespace GalbeNex
{
    partial class DelegateScheduler
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(DelegateScheduler));

        private readonly string _apiServerUri;
        /// <summary>
        /// Every operation passes this attempt count to Execute except GetDelegateScheduledMeeting,
        /// which passes one less.
        /// </summary>
        private static readonly short SECURE_API_MAX_ATTEMPTS = 1;

        /// <summary>
        /// Stored as text and converted to a long only when a token is requested, so a non-numeric
        /// value surfaces later as a logged token-fetch failure.
        /// </summary>
        private string delegatorId;
        public DelegateScheduler(string delegatorId)
        {
            this.delegatorId = delegatorId;
            _apiServerUri = Globals.RALSATIXSettings.RALSATIXUrl;
        }

        public DelegateScheduledMeeting CreateScheduledMeeting(DelegateScheduledMeeting meeting)
        {
            _logger.Info("Calling SEAM API to schedule a meeting for delegator with new meeting ID.");
            // The closure captures the caller's meeting object and only runs when Execute invokes
            // it.
            Func<DelegateScheduledMeeting> func = () => Globals.restApi.CreateDelegateScheduledMeeting(meeting);

            // Re-authentication action handed to Execute alongside the TokenExpiredException type.
            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                return Execute<DelegateScheduledMeeting, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS);
            }
            catch (Exception e)
            {
                // On failure the caller gets an empty meeting carrying only the mapped StatusCode,
                // never null, so callers must check StatusCode.
                return new DelegateScheduledMeeting { StatusCode = HandleException(e) };
            }
        }
        public DelegateScheduledMeeting CreatePersonalMeeting(DelegateScheduledMeeting meeting)
        {
            _logger.Info("Calling SEAM API to schedule a meeting for delegator with personal meeting ID.");
            // Same flow as CreateScheduledMeeting, but uses the delegator's personal meeting ID
            // endpoint.
            Func<DelegateScheduledMeeting> func = () => Globals.restApi.CreateDelegatorPersonalMeeting(meeting);

            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                return Execute<DelegateScheduledMeeting, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS);
            }
            catch (Exception e)
            {
                return new DelegateScheduledMeeting { StatusCode = HandleException(e) };
            }
        }

        public int UpdateScheduledMeeting(DelegateScheduledMeeting meeting)
        {
            _logger.Info("Updating a delegate scheduled meeting.");
            int httpStatusCode = 200;

            Func<SecurePerimeterResponse> func = () => Globals.restApi.UpdateDelegateScheduledMeeting(meeting);

            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                // On success the response's own StatusCode is returned unchanged. Exceptions skip
                // this assignment and return the mapped code instead.
                httpStatusCode = Execute<SecurePerimeterResponse, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS).StatusCode;
            }
            catch (Exception e)
            {
                return HandleException(e);
            }

            return httpStatusCode;
        }

        public int DeleteDelegateScheduledMeeting(long meetingId)
        {
            _logger.Info("Deleting a delegate scheduled meeting.");
            int httpStatusCode = 200;

            Func<SecurePerimeterResponse> func = () => Globals.restApi.DeleteDelegatorScheduledMeeting(meetingId);

            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                // Same flow as UpdateScheduledMeeting: the code is either the response's
                // StatusCode or the value from HandleException.
                httpStatusCode = Execute<SecurePerimeterResponse, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS).StatusCode;
            }
            catch (Exception e)
            {
                return HandleException(e);
            }

            return httpStatusCode;
        }

        public ScheduledMeetingEmail GetDelegatorScheduledMeetingEmail(long meetingId, string locale)
        {
            _logger.Info("Firing API to get scheduled meeting email.");
            Func<ScheduledMeetingEmail> func = () => Globals.restApi.GetDelegatorScheduledMeetingEmail(meetingId, locale);

            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                return Execute<ScheduledMeetingEmail, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS);
            }
            catch (Exception e)
            {
                // An email fetch that fails yields an empty email object whose StatusCode holds
                // the mapped code.
                return new ScheduledMeetingEmail { StatusCode = HandleException(e) };
            }
        }

        public ScheduledMeetingEmail GetDelegatorPersonalMeetingEmail(string locale)
        {
            _logger.Info("Firing API to get personal meeting email.");
            Func<ScheduledMeetingEmail> func = () => Globals.restApi.GetDelegatorPersonalMeetingEmail(locale);

            Action DoDelegateAuthentication = () =>
            {
                DoAuthentication();
            };

            try
            {
                return Execute<ScheduledMeetingEmail, TokenExpiredException>(func, DoDelegateAuthentication, SECURE_API_MAX_ATTEMPTS);
            }
            catch (Exception e)
            {
                return new ScheduledMeetingEmail { StatusCode = HandleException(e) };
            }
        }
        
        public DelegateScheduledMeeting GetDelegateScheduledMeeting(long MeetingID)
        {
            _logger.Info("Firing API to fetch scheduled meeting.");
            Func<DelegateScheduledMeeting> func = () => Globals.restApi.GetDelegateScheduledMeeting(MeetingID);

            try
            {
                // Unlike the other operations, this one passes no re-authentication action and an
                // attempt count of SECURE_API_MAX_ATTEMPTS - 1, which is 0 with the current
                // constant.
                return Execute<DelegateScheduledMeeting, TokenExpiredException>(func, null, SECURE_API_MAX_ATTEMPTS - 1);
            }
            catch (Exception e)
            {
                // Only this operation logs the raw message here, in addition to the logging inside
                // HandleException.
                _logger.Error(e.Message, e);
                return new DelegateScheduledMeeting { StatusCode = HandleException(e) };
            }
        }

        /// <summary>
        /// Swallows every failure after logging it, so a retry continues even if no new token was
        /// obtained.
        /// </summary>
        public void DoAuthentication()
        {
            _logger.Info("Trying fetching delegator token.");
            try
            {
                // Convert.ToInt64 throws FormatException or OverflowException for bad IDs. The
                // catch below absorbs both.
                Globals.restApi.GetDelegatorOAuthToken(Convert.ToInt64(delegatorId));
            }
            catch (Exception e)
            {
                _logger.Error("Exception in fetching delegate token.", e);
            }
        }

        /// <summary>
        /// Turns TryExecute's out-parameter pair into a normal return or a thrown exception, so
        /// callers can use a plain try/catch.
        /// </summary>
        public static T Execute<T, TException>(Func<T> func, Action retryMethod, int maxAttempts) where TException : Exception
        {
            T result;
            Exception executeException;
            TryExecute<T, TException>(func, retryMethod, maxAttempts, out result, out executeException);

            if (executeException != null)
            {
                // The exception reported by TryExecute propagates to the calling operation's catch
                // block, where HandleException maps it.
                throw executeException;
            }
            return result;
        }

        /// <summary>
        /// Overload for calls with no result; it follows the same rethrow rule.
        /// </summary>
        public static void Execute<TException>(Action func, Action retryMethod, int maxAttempts) where TException : Exception
        {

            Exception executeException;
            TryExecute<TException>(func, retryMethod, maxAttempts, out executeException);

            if (executeException != null)
            {
                throw executeException;
            }
        }

        /// <summary>
        /// Maps an exception to a status code. TokenExpiredException gives 401, and WebException
        /// takes its code from InspectWebException. Anything else stays 0, which callers see as an
        /// unknown failure.
        /// </summary>
        private int HandleException(Exception ex)
        {
            int httpStatusCode = 0;

            if (ex is TokenExpiredException)
            {
                _logger.Error("TokenExpiredException: {}", ex);
                httpStatusCode = 401;
            }
            else if (ex is WebException)
            {
                _logger.Error("Web Exception: {}", ex);
                httpStatusCode = InspectWebException((WebException)ex);
                _logger.Info("Web exception status:" + httpStatusCode);
            }
            else
            {
                _logger.Error("Unknown Exception: {}", ex);
            }

            // A 401 from either branch is rewritten, so callers never receive 401. Both an expired
            // token and an HTTP 401 response return 1000.
            if (httpStatusCode == 401)
            {
                _logger.Info("Unauthorized.");
                httpStatusCode = 1000;
            }
            _logger.Error("Status Returned: " + httpStatusCode);

            return httpStatusCode;
        }

        /// <summary>
        /// Reads the HTTP status from the error response if there is one. Otherwise the code stays
        /// 0.
        /// </summary>
        internal static int InspectWebException(WebException wex)
        {
            int httpStatusCode = 0;
            if (wex.Response != null)
            {
                // Disposing the response here releases the connection. The response is not
                // readable after this method returns.
                using (HttpWebResponse webResponse = (HttpWebResponse)wex.Response)
                {
                    try
                    {
                        // Example: a server reply of 404 Not Found yields 404, and 401
                        // Unauthorized yields 401, which HandleException then turns into 1000.
                        httpStatusCode = (int)webResponse.StatusCode;
                    }
                    catch (Exception e)
                    {
                        _logger.Error("Error while decoding web exception", e);
                    }
                }
            }

            //Check for connection failure with seam server.
            if (wex.Status == WebExceptionStatus.ConnectFailure ||
                wex.Status == WebExceptionStatus.NameResolutionFailure ||
                wex.Status == WebExceptionStatus.Timeout)
            {
                // Connection-level failures override any HTTP code. A timeout with no response,
                // for instance, goes from 0 to 601.
                httpStatusCode = 601;
            }

            return httpStatusCode;
        }
    }
}
