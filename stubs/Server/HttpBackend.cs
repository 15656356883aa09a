// A plain stand-in for the game's HTTP back-end at GameConfig.HttpBackstageUrlSnakeAPI ("/snake/"
// on HttpServer): the phone accounts of LoginProcess, RegistPanel and SystemSettingsProcess, kept
// in memory on GameServer's accounts (GameServer.Register/SignIn). Each request is a form POST;
// each answer is the JSON that HttpClient's HttpResult classes read: "status" ("0" when done, else
// one of Status below, which the client shows as its "Error.StatusCode.<status>" string) and, for
// a login, "data" with the game account, the session handle (handleId, checked by the Sc server's
// login) and mcKey, the key that a later "signIn" (the client's quick login) presents in place of
// the password. "sendSms" sends no message: the server makes a code, keeps it for the phone and
// logs it (SmsCode reads it). Under "/point/", the points web page that the client opens (Page).
namespace StubServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text;
    using Newtonsoft.Json.Linq;

    public class HttpBackend
    {
        public const string ApiPath = "/snake/";
        public const string PointPath = "/point/";

        /// <summary>The status values this back-end answers besides "0".</summary>
        public static class Status
        {
            public const string Ok = "0";
            public const string WrongPassword = "1";
            public const string PhoneTaken = "2";
            public const string WrongCode = "3";
            public const string LoginExpired = "4";
            public const string MissingField = "5";
        }

        private readonly GameServer m_server;
        private readonly object m_lock = new object();
        private readonly Random m_random = new Random();
        /// <summary>Phone to the code sendSms made for it.</summary>
        private readonly Dictionary<string, string> m_codes = new Dictionary<string, string>();
        /// <summary>A bound phone to the game account it logs in to (a tourist keeps its account); any other phone's account is the phone.</summary>
        private readonly Dictionary<string, string> m_phones = new Dictionary<string, string>();
        /// <summary>Game account to the mcKey of its last login.</summary>
        private readonly Dictionary<string, string> m_keys = new Dictionary<string, string>();
        private int m_lastVisitor;

        public HttpBackend(GameServer server)
        {
            m_server = server;
        }

        public Action<string> Log { get; set; } = Console.WriteLine;

        /// <summary>The code the last sendSms made for phone, or null.</summary>
        public string SmsCode(string phone)
        {
            lock (m_lock)
            {
                string code;
                return m_codes.TryGetValue(phone, out code) ? code : null;
            }
        }

        /// <summary>Gives an account made on GameServer (by a test) a phone to log in with.</summary>
        public void AddPhone(string phone, string account)
        {
            lock (m_lock) m_phones[phone] = account;
        }

        /// <summary>
        /// The points pages under PointPath (GameConfig.HttpBackstageUrlPointAPI), null when there is
        /// no such page. "goSignIn": the player's name and points when mcKey is the account's login
        /// key (userId is the account), else a refusal.
        /// </summary>
        public byte[] Page(string name, string query)
        {
            if (name != "goSignIn") return null;
            var q = Parse(query);
            string account = Field(q, "userId"), key = Field(q, "mcKey"), known = null, body;
            lock (m_lock) if (account == null || !m_keys.TryGetValue(account, out known) || known != key) known = null;
            if (known == null) body = "<p>Sign in refused: log in to the game again.</p>";
            else
            {
                string player = null;
                int points = 0;
                m_server.Alter(account, e => { player = e.PlayerName; points = e.Points; });
                body = "<h1>" + WebUtility.HtmlEncode(player) + "</h1><p>Points: " + points + "</p>";
            }
            return Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in</title></head><body>" + body + "</body></html>");
        }

        /// <summary>The answer to request name of the API, null when there is no such request.</summary>
        public byte[] Serve(string name, string form)
        {
            var q = Parse(form);
            JObject r;
            lock (m_lock)
            {
                switch (name)
                {
                    case "sendSms": r = SendSms(q); break;
                    case "signUp": r = SignUp(q); break;
                    case "signUpVisitor": r = SignUpVisitor(q); break;
                    case "signInCheck": r = SignInCheck(q); break;
                    case "signIn": r = SignIn(q); break;
                    case "bindPhone": r = BindPhone(q); break;
                    default: return null;
                }
            }
            return Encoding.UTF8.GetBytes(r.ToString(Newtonsoft.Json.Formatting.None));
        }

        private JObject SendSms(Dictionary<string, string> q)
        {
            var phone = Field(q, "phone");
            if (phone == null) return Result(Status.MissingField);
            var code = m_random.Next(100000, 1000000).ToString();
            m_codes[phone] = code;
            Log("[http] sms code for " + phone + ": " + code);
            return Result(Status.Ok);
        }

        private JObject SignUp(Dictionary<string, string> q)
        {
            string phone = Field(q, "phone"), password = Field(q, "password"), code = Field(q, "code");
            if (phone == null || password == null || code == null) return Result(Status.MissingField);
            if (!TakeCode(phone, code)) return Result(Status.WrongCode);
            if (m_phones.ContainsKey(phone)) return Result(Status.PhoneTaken);
            var handle = m_server.Register(phone, password);
            return handle == null ? Result(Status.PhoneTaken) : LoggedIn(phone, handle);
        }

        /// <summary>A tourist: a new account of its own, with a password no one knows.</summary>
        private JObject SignUpVisitor(Dictionary<string, string> q)
        {
            string account, handle;
            do
            {
                account = "visitor" + ++m_lastVisitor;
                handle = m_server.Register(account, Guid.NewGuid().ToString("N"));
            }
            while (handle == null);
            return LoggedIn(account, handle);
        }

        private JObject SignInCheck(Dictionary<string, string> q)
        {
            string phone = Field(q, "phone"), password = Field(q, "password"), account;
            if (phone == null || password == null) return Result(Status.MissingField);
            if (!m_phones.TryGetValue(phone, out account)) account = phone;
            var handle = m_server.SignIn(account, password);
            return handle == null ? Result(Status.WrongPassword) : LoggedIn(account, handle);
        }

        /// <summary>The quick login: the account's mcKey stands for its password.</summary>
        private JObject SignIn(Dictionary<string, string> q)
        {
            string account = Field(q, "userId"), key = Field(q, "mcKey"), known;
            if (account == null || key == null) return Result(Status.MissingField);
            if (!m_keys.TryGetValue(account, out known) || known != key) return Result(Status.LoginExpired);
            var r = Result(Status.Ok);
            r["data"] = new JObject { ["handleId"] = m_server.NewHandle(account) };
            return r;
        }

        /// <summary>Gives the (tourist) account userId a phone and a password to log in with.</summary>
        private JObject BindPhone(Dictionary<string, string> q)
        {
            string account = Field(q, "userId"), phone = Field(q, "phone"), password = Field(q, "password"), code = Field(q, "code");
            if (account == null || phone == null || password == null || code == null) return Result(Status.MissingField);
            if (!TakeCode(phone, code)) return Result(Status.WrongCode);
            if (m_phones.ContainsKey(phone) || m_server.HasAccount(phone)) return Result(Status.PhoneTaken);
            if (!m_server.SetPassword(account, password)) return Result(Status.LoginExpired);
            m_phones.Add(phone, account);
            return LoggedIn(account, m_server.NewHandle(account));
        }

        private bool TakeCode(string phone, string code)
        {
            string sent;
            if (!m_codes.TryGetValue(phone, out sent) || sent != code) return false;
            m_codes.Remove(phone);
            return true;
        }

        private JObject LoggedIn(string account, string handle)
        {
            var key = m_keys[account] = Guid.NewGuid().ToString("N");
            var r = Result(Status.Ok);
            r["data"] = new JObject { ["account"] = account, ["handleId"] = handle, ["mcKey"] = key };
            return r;
        }

        private static JObject Result(string status)
        {
            return new JObject { ["status"] = status, ["msg"] = status == Status.Ok ? "ok" : "refused" };
        }

        private static string Field(Dictionary<string, string> q, string name)
        {
            string v;
            return q.TryGetValue(name, out v) && v.Length > 0 ? v : null;
        }

        /// <summary>The fields of an application/x-www-form-urlencoded body or query.</summary>
        private static Dictionary<string, string> Parse(string form)
        {
            return (form ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split(new[] { '=' }, 2))
                .GroupBy(f => Unescape(f[0]))
                .ToDictionary(g => g.Key, g => Unescape(g.Last().Length > 1 ? g.Last()[1] : string.Empty));
        }

        private static string Unescape(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }
    }

    public partial class GameServer
    {
        /// <summary>A new session handle for an account, null when there is no such account.</summary>
        public string NewHandle(string account)
        {
            lock (m_lock)
            {
                Player p;
                return m_accounts.TryGetValue(account, out p) ? NewHandle(p) : null;
            }
        }

        public bool HasAccount(string account)
        {
            lock (m_lock) return m_accounts.ContainsKey(account);
        }

        /// <summary>Sets an account's password; false when there is no such account.</summary>
        public bool SetPassword(string account, string password)
        {
            lock (m_lock)
            {
                Player p;
                if (!m_accounts.TryGetValue(account, out p)) return false;
                p.Password = password;
                return true;
            }
        }
    }
}
