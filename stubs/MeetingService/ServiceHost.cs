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

        private readonly object sync = new object();
        private readonly JObject data;
        private readonly Random random = new Random();
        private readonly Dictionary<string, Token> tokens = new Dictionary<string, Token>();
        private readonly Dictionary<string, long> refreshTokens = new Dictionary<string, long>();
        private readonly List<JObject> events = new List<JObject>();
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
            return HandleUser(method, User(uid), parts.Skip(5).ToArray(), query, body, out reply);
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
                    reply = new JObject(
                        new JProperty("access_token", access),
                        new JProperty("expires_in", lifetime),
                        new JProperty("scope", new JObject(new JProperty("app", token.App))));
                    return 200;
                default:
                    return 400;
            }
            string newRefresh = NewToken();
            tokens[access] = token;
            refreshTokens[newRefresh] = token.User;
            reply = new JObject(
                new JProperty("access_token", access),
                new JProperty("expires_in", lifetime),
                new JProperty("refresh_token", newRefresh),
                new JProperty("scope", new JObject(new JProperty("user", token.User.ToString()))));
            return 200;
        }

        private int HandleUser(string method, JObject user, string[] rest, System.Collections.Specialized.NameValueCollection query, string body, out JToken reply)
        {
            reply = null;
            return 404;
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

        private string NewToken()
        {
            var bytes = new byte[20];
            random.NextBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }
}
