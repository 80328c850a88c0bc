// Stand-in for the meeting service: HTTP on 127.0.0.1, sign-in tokens, meetings, user settings, delegations, usage events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public class ServiceHost
    {
        private class Token
        {
            public long User;
            public long Delegator;
            public string App;
            public DateTime Expires;
        }

        private class Meeting
        {
            public long Owner;
            public string ModeratorPasscode;
            public JObject Body;
        }

        // Advanced-settings names sent by the add-in, and the room settings they are kept under.
        private static readonly Dictionary<string, string> RoomOptions = new Dictionary<string, string>
        {
            { "publishMeeting", "publishMeeting" }, { "encryptionType", "encryptionType" }, { "moderatorLess", "isModeratorLess" },
            { "videoBestFit", "videoBestFit" }, { "disallowChat", "disallowChat" }, { "muteParticipantsOnEntry", "muteParticipantsOnEntry" },
            { "autoRecord", "autoRecord" }, { "makeDefault", "makeDefault" }, { "showAllAttendeesInMeetingInvite", "showAllParticipantsInIcs" },
            { "isLargeMeeting", "isLargeMeeting" }
        };

        private readonly object sync = new object();
        private readonly JObject data;
        private readonly Random random = new Random();
        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        private readonly Dictionary<string, long> refreshTokens = new Dictionary<string, long>();
        private readonly List<JObject> events = new List<JObject>();
        private readonly List<Meeting> meetings = new List<Meeting>();
        private readonly Dictionary<long, JObject> billing = new Dictionary<long, JObject>();
        private HttpListener listener;
        private Thread thread;
        private string baseUrl;

        public ServiceHost(string dataFile)
        {
            data = JObject.Parse(File.ReadAllText(dataFile));
        }

        /// <summary>The usage events received, in arrival order.</summary>
        public IList<JObject> Events
        {
            get { lock (sync) { return events.ToList().AsReadOnly(); } }
        }

        /// <summary>The stored meetings, each with its owner's id under "owner".</summary>
        public IList<JObject> Meetings
        {
            get
            {
                lock (sync)
                {
                    return meetings.Select(m =>
                    {
                        var copy = (JObject)m.Body.DeepClone();
                        copy["owner"] = m.Owner;
                        return copy;
                    }).ToList().AsReadOnly();
                }
            }
        }

        /// <summary>Starts listening on 127.0.0.1 (port 0 picks a free one) and returns the base URL.</summary>
        public string Start(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            baseUrl = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
            return baseUrl;
        }

        public void Stop()
        {
            listener.Close();
            thread.Join(5000);
        }

        /// <summary>Sets the user's billing answer, for tests; every other account answers unpaid.</summary>
        public void SetBilling(long user, string status, bool largeMeetingsEnabled)
        {
            lock (sync)
            {
                billing[user] = Billing(status, largeMeetingsEnabled);
            }
        }

        private static JObject Billing(string status, bool largeMeetingsEnabled)
        {
            return new JObject(new JProperty("billingStatus", status), new JProperty("largeMeetingsEnabled", largeMeetingsEnabled));
        }

        /// <summary>Makes an access or refresh token expire at once.</summary>
        public void ExpireToken(string token)
        {
            lock (sync)
            {
                Token t;
                if (tokens.TryGetValue(token, out t)) t.Expires = DateTime.UtcNow.AddSeconds(-1);
                refreshTokens.Remove(token);
            }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                JToken reply;
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (sync)
                    {
                        status = Handle(context.Request.HttpMethod, context.Request.Url, body, out reply);
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                    status = 400;
                    reply = null;
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    status = 500;
                    reply = null;
                }
                Write(context.Response, status, reply ?? new JObject(new JProperty("status", status)));
            }
        }

        private static void Write(HttpListenerResponse response, int status, JToken reply)
        {
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None));
                response.StatusCode = status;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
            }
        }

        private int Handle(string method, Uri url, string body, out JToken reply)
        {
            reply = null;
            string path = url.AbsolutePath.TrimEnd('/');
            var query = System.Web.HttpUtility.ParseQueryString(url.Query);
            if (method == "POST" && path == "/oauth2/token")
            {
                return GrantToken(JObject.Parse(body), out reply);
            }
            Token token = Valid(query["access_token"]);
            if (token == null)
            {
                return 401;
            }
            if (method == "POST" && path == "/seamapi/v1/indigostats/app/arrow")
            {
                var evt = JObject.Parse(body);
                events.Add(evt);
                Console.WriteLine("event {0} sid={1}", (string)evt["event"], query["sid"]);
                return 200;
            }
            string[] parts = path.Split('/');
            long uid;
            if (parts.Length < 6 || parts[1] != "seamapi" || parts[3] != "user" || !long.TryParse(parts[4], out uid))
            {
                return 404;
            }
            if (token.App != null || uid != (token.Delegator != 0 ? token.Delegator : token.User))
            {
                return 403;
            }
            return HandleUser(method, User(uid), string.Join("/", parts.Skip(5)), body, out reply);
        }

        private int GrantToken(JObject request, out JToken reply)
        {
            reply = null;
            int lifetime = (int)data["tokenLifetime"];
            string access = NewToken();
            var token = new Token { Expires = DateTime.UtcNow.AddSeconds(lifetime) };
            switch ((string)request["grant_type"])
            {
                case "password":
                    JObject user = data["users"].Cast<JObject>().FirstOrDefault(u =>
                        string.Equals((string)u["emailId"], (string)request["username"], StringComparison.OrdinalIgnoreCase)
                        || (string)u["username"] == (string)request["username"]);
                    if (user == null || (string)user["password"] != (string)request["password"])
                    {
                        return 401;
                    }
                    token.User = (long)user["id"];
                    break;
                case "refresh_token":
                    string refresh = (string)request["refresh_token"] ?? "";
                    if (!refreshTokens.TryGetValue(refresh, out token.User))
                    {
                        return 401;
                    }
                    refreshTokens.Remove(refresh);
                    break;
                case "user_delegation":
                    Token delegateToken = Valid((string)request["delegate_token"]);
                    if (delegateToken == null || delegateToken.User == 0 || delegateToken.Delegator != 0)
                    {
                        return 401;
                    }
                    long delegator = (long?)request["delegator_id"] ?? 0;
                    if (!data["delegations"].Any(d => (long)d["delegator"] == delegator && (long)d["delegate"] == delegateToken.User))
                    {
                        return 403;
                    }
                    token.User = delegateToken.User;
                    token.Delegator = delegator;
                    JToken enterprise = User(delegator)["enterprise"];
                    tokens[access] = token;
                    reply = new JObject(
                        new JProperty("access_token", access),
                        new JProperty("expires_in", lifetime),
                        new JProperty("scope", new JObject(
                            new JProperty("user", delegator.ToString()),
                            new JProperty("partitionName", enterprise["name"]),
                            new JProperty("partition", new JObject(new JProperty("id", (string)enterprise["id"]), new JProperty("name", enterprise["name"]))),
                            new JProperty("delegate", new JObject(new JProperty("id", token.User.ToString()))))));
                    return 200;
                case "client_credentials":
                    if (!data["clients"].Any(c => (string)c["client_id"] == (string)request["client_id"]
                        && (string)c["client_secret"] == (string)request["client_secret"]))
                    {
                        return 401;
                    }
                    token.App = (string)request["client_id"];
                    tokens[access] = token;
                    reply = new JObject(new JProperty("access_token", access), new JProperty("expires_in", lifetime));
                    return 200;
                default:
                    return 400;
            }
            tokens[access] = token;
            JToken partition = User(token.User)["enterprise"];
            reply = new JObject(
                new JProperty("access_token", access),
                new JProperty("expires_in", lifetime),
                new JProperty("scope", new JObject(
                    new JProperty("user", token.User.ToString()),
                    new JProperty("partitionName", partition["name"]),
                    new JProperty("partition", partition.DeepClone()))));
            // A password grant gets a refresh token only when it asks for one.
            if ((string)request["grant_type"] == "refresh_token" || (string)request["access_type"] == "get_refresh_token")
            {
                string newRefresh = NewToken();
                refreshTokens[newRefresh] = token.User;
                reply["refresh_token"] = newRefresh;
            }
            return 200;
        }

        private int HandleUser(string method, JObject user, string resource, string body, out JToken reply)
        {
            reply = null;
            long uid = (long)user["id"];
            switch (method + " " + resource)
            {
                case "GET personal_meeting":
                    reply = Personal(user).Body;
                    return 200;
                case "POST personal_meeting":
                    reply = Apply(Personal(user), JObject.Parse(body)).Body;
                    return 200;
                case "GET personal_meeting/emails":
                    reply = Emails(Personal(user));
                    return 200;
                case "POST scheduled_meeting":
                    reply = Create(uid, JObject.Parse(body), false).Body;
                    return 200;
                case "GET room":
                    reply = Room(user);
                    return 200;
                case "PUT room":
                    foreach (JProperty option in JObject.Parse(body).Properties().Where(p => RoomOptions.ContainsKey(p.Name)))
                    {
                        user["room"][RoomOptions[option.Name]] = option.Value.DeepClone();
                    }
                    // These are the personal meeting's options as well.
                    Personal(user).Body["advancedMeetingOptions"] = new JObject(RoomOptions.Select(o => new JProperty(o.Key, user["room"][o.Value])));
                    return 200;
                case "GET recording":
                    reply = user["recording"];
                    return 200;
                case "GET billing":
                    reply = billing.ContainsKey(uid) ? billing[uid] : Billing("INACTIVE", false);
                    return 200;
                case "GET aggregate":
                    reply = JObject.FromObject(new
                    {
                        user = new { status = 200, body = new { firstName = user["firstName"], lastName = user["lastName"] } },
                        room = new { status = 200, body = Room(user) }
                    });
                    return 200;
                case "GET delegators":
                    reply = new JArray(data["delegations"].Where(d => (long)d["delegate"] == uid).Select(d =>
                    {
                        JObject u = User((long)d["delegator"]);
                        return JObject.FromObject(new { active = d["active"], delegator = new { id = u["id"], firstName = u["firstName"], lastName = u["lastName"], emailId = u["emailId"] } });
                    }));
                    return 200;
            }
            string[] parts = resource.Split('/');
            if (method == "GET" && parts.Length == 2 && parts[0] == "features")
            {
                JToken feature = user["features"][parts[1]];
                if (feature == null)
                {
                    return 404;
                }
                reply = new JObject(new JProperty("name", parts[1]), new JProperty("editable", feature["editable"]), new JProperty("available", feature["available"]));
                return 200;
            }
            if (parts.Length < 2 || parts.Length > 3 || parts[0] != "scheduled_meeting" || (parts.Length == 3 && parts[2] != "emails"))
            {
                return 404;
            }
            Meeting meeting = meetings.FirstOrDefault(m => (string)m.Body["id"] == parts[1]);
            if (meeting == null)
            {
                return 404;
            }
            if (meeting.Owner != uid)
            {
                return 403;
            }
            switch (method + (parts.Length == 3 ? " emails" : ""))
            {
                case "GET":
                    reply = meeting.Body;
                    return 200;
                case "PUT":
                    reply = Apply(meeting, JObject.Parse(body)).Body;
                    return 200;
                case "DELETE":
                    meetings.Remove(meeting);
                    return 200;
                case "GET emails":
                    reply = Emails(meeting);
                    return 200;
            }
            return 404;
        }

        private Meeting Create(long owner, JObject request, bool personal)
        {
            long numericId;
            do
            {
                numericId = 1000000000L + (long)(random.NextDouble() * 8999999999L);
            }
            while (meetings.Any(m => (long)m.Body["numericMeetingId"] == numericId));
            var meeting = new Meeting { Owner = owner, ModeratorPasscode = Digits(6), Body = new JObject() };
            // The add-in keeps the id on the appointment and passes it back as a long.
            meeting.Body["id"] = numericId.ToString();
            meeting.Body["numericMeetingId"] = numericId;
            Apply(meeting, request);
            if (meeting.Body["advancedMeetingOptions"] == null)
            {
                // A meeting asked for without options (as a delegate does) takes its owner's room settings.
                JToken room = User(owner)["room"];
                meeting.Body["advancedMeetingOptions"] = new JObject(RoomOptions.Select(o => new JProperty(o.Key, room[o.Value])));
            }
            if (personal)
            {
                meeting.Body["isPersonalMeeting"] = true;
            }
            meetings.Add(meeting);
            return meeting;
        }

        /// <summary>Takes the request's fields, except those the service makes.</summary>
        private Meeting Apply(Meeting meeting, JObject request)
        {
            foreach (JProperty field in request.Properties())
            {
                if (field.Name != "id" && field.Name != "numericMeetingId" && field.Name != "attendeePasscode" && field.Name != "isPersonalMeeting")
                {
                    meeting.Body[field.Name] = field.Value.DeepClone();
                }
            }
            if ((bool?)meeting.Body["addAttendeePasscode"] == true)
            {
                meeting.Body["attendeePasscode"] = (string)meeting.Body["attendeePasscode"] ?? Digits(6);
            }
            else
            {
                meeting.Body.Remove("attendeePasscode");
            }
            return meeting;
        }

        private Meeting Personal(JObject user)
        {
            long uid = (long)user["id"];
            return meetings.FirstOrDefault(m => m.Owner == uid && (bool?)m.Body["isPersonalMeeting"] == true)
                ?? Create(uid, new JObject(new JProperty("title", user["room"]["name"]), new JProperty("addAttendeePasscode", false)), true);
        }

        private JObject Room(JObject user)
        {
            Meeting personal = Personal(user);
            var room = (JObject)user["room"].DeepClone();
            room["numericId"] = room["personalMeetingId"] = personal.Body["numericMeetingId"];
            room["moderatorPasscode"] = personal.ModeratorPasscode;
            return room;
        }

        private string JoinAddress(Meeting meeting, string passcode)
        {
            return baseUrl + "/" + meeting.Body["numericMeetingId"] + "/" + (passcode == null ? "" : passcode + "/");
        }

        /// <summary>The invitation texts for moderator and participants, built from the stored meeting.</summary>
        private JObject Emails(Meeting meeting)
        {
            JObject m = meeting.Body;
            Func<bool, bool, JObject> text = (moderator, update) =>
            {
                var ics = new StringBuilder();
                ics.AppendLine((update ? "Updated meeting: " : "Meeting: ") + (string)m["title"]);
                if ((long?)m["start"] > 0)
                {
                    DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    ics.AppendLine(string.Format("When: {0:yyyy-MM-dd HH:mm} - {1:yyyy-MM-dd HH:mm} UTC ({2})",
                        epoch.AddMilliseconds((long)m["start"]), epoch.AddMilliseconds((long?)m["end"] ?? 0), (string)m["timezone"]));
                }
                ics.AppendLine("Join: " + JoinAddress(meeting, moderator ? meeting.ModeratorPasscode : (string)m["attendeePasscode"]));
                ics.AppendLine("Meeting ID: " + m["numericMeetingId"]);
                if (m["attendeePasscode"] != null)
                {
                    ics.AppendLine("Participant passcode: " + m["attendeePasscode"]);
                }
                if (moderator)
                {
                    ics.AppendLine("Moderator passcode: " + meeting.ModeratorPasscode);
                }
                return new JObject(new JProperty("ICS", ics.ToString()));
            };
            return new JObject(
                new JProperty("moderator", new JObject(new JProperty("create", text(true, false)), new JProperty("update", text(true, true)))),
                new JProperty("participant", new JObject(new JProperty("create", text(false, false)), new JProperty("update", text(false, true)))));
        }

        private Token Valid(string access)
        {
            Token token;
            return access != null && tokens.TryGetValue(access, out token) && token.Expires > DateTime.UtcNow ? token : null;
        }

        private JObject User(long id)
        {
            return data["users"].Cast<JObject>().First(u => (long)u["id"] == id);
        }

        private string Digits(int count)
        {
            return string.Concat(Enumerable.Range(0, count).Select(i => random.Next(10)));
        }

        private string NewToken()
        {
            var bytes = new byte[20];
            random.NextBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
