// Stand-in for the game's server: answers getchar, createchar, adddata and sendhelp on this machine,
// keeping accounts (and help messages) in a JSON data file so a second run finds them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    public class Server
    {
        public class Account
        {
            public int AccID;
            public string Hash, GPlayID, Character_Name, Character_Gender, Character_Recipe, Version;
            public string Param = "{}";
            public string Achievements = string.Empty;
            public string Last_Active = NeverSaved;
            public int isAchievements;
        }

        public class HelpMessage
        {
            public string Hash, Message, Time;
        }

        public class Data
        {
            public int LastAccID;
            public List<Account> Accounts = new List<Account>();
            public List<HelpMessage> Help = new List<HelpMessage>();
        }

        const string NeverSaved = "0001-01-01 00:00:00", TimeFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public string Url { get; private set; }
        public Data Store { get; private set; }
        readonly string dataFile;
        readonly HttpListener listener = new HttpListener();

        Server(int port, string file)
        {
            dataFile = file;
            Store = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file), Options) : new Data();
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = $"http://127.0.0.1:{port}/api/server/";
            listener.Prefixes.Add(Url);
        }

        /// <summary>Starts serving on 127.0.0.1 (port 0 = a free one); dataFile null = memory only.</summary>
        public static Server Start(int port, string dataFile)
        {
            Server s = new Server(port, dataFile);
            s.listener.Start();
            new Thread(s.Loop) { IsBackground = true }.Start();
            return s;
        }

        public void Stop()
        {
            listener.Close();
        }

        void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(c); }
                catch (Exception e) { Console.Error.WriteLine(e); c.Response.Abort(); }
            }
        }

        void Handle(HttpListenerContext c)
        {
            string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string s = body.Split('&').Select(p => p.Split('=', 2)).Where(p => p[0] == "s" && p.Length == 2)
                .Select(p => Uri.UnescapeDataString(p[1].Replace('+', ' '))).FirstOrDefault();
            string endpoint = c.Request.Url.AbsolutePath.Substring(c.Request.Url.AbsolutePath.LastIndexOf('/') + 1);
            object reply;
            if (s == null || c.Request.HttpMethod != "POST")
                reply = null;
            else
            {
                using JsonDocument doc = JsonDocument.Parse(s);
                lock (Store)
                    reply = endpoint switch
                    {
                        "getchar" => GetChar(doc.RootElement),
                        "createchar" => CreateChar(doc.RootElement),
                        "adddata" => AddData(doc.RootElement),
                        "sendhelp" => SendHelp(doc.RootElement),
                        _ => null
                    };
            }
            if (reply == null)
                c.Response.StatusCode = 404;
            else
            {
                byte[] bytes = Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, reply.GetType(), Options))).ToArray();
                c.Response.ContentType = "application/json; charset=utf-8";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            c.Response.Close();
        }

        static string Str(JsonElement e, string name)
        {
            return e.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        }

        Account ByHash(string hash)
        {
            return string.IsNullOrEmpty(hash) ? null : Store.Accounts.Find(a => a.Hash == hash);
        }

        void Save()
        {
            if (dataFile != null)
                File.WriteAllText(dataFile, JsonSerializer.Serialize(Store, Options));
        }

        // RequestCharacter -> StartSceneMain.ResponseClass; 1 = no such hero.
        object GetChar(JsonElement r)
        {
            string social = Str(r, "SocialID");
            bool bySocial = r.TryGetProperty("BySocialID", out JsonElement b) && b.ValueKind == JsonValueKind.True;
            Account a = bySocial ? (string.IsNullOrEmpty(social) ? null : Store.Accounts.Find(x => x.GPlayID == social)) : ByHash(Str(r, "ServerHashCode"));
            if (a == null)
                return new Dictionary<string, object> { ["ResponseCode"] = 1 };
            return new Dictionary<string, object>
            {
                ["ResponseCode"] = 0, ["AccID"] = a.AccID, ["param"] = a.Param, ["Character_Name"] = a.Character_Name,
                ["Character_Gender"] = a.Character_Gender, ["Character_Recipe"] = a.Character_Recipe, ["hash"] = a.Hash,
                ["Last_Active"] = a.Last_Active, ["isAchievements"] = a.isAchievements, ["Achievements"] = a.Achievements
            };
        }

        // CreatCharacterClass -> CreateCharacterScript.ReturnClass; 1 = name too short, 2 = Play Games id already has a hero.
        object CreateChar(JsonElement r)
        {
            string name = Str(r, "Character_Name"), gplay = Str(r, "GPlayID");
            bool connect = r.TryGetProperty("GPlayConnect", out JsonElement b) && b.ValueKind == JsonValueKind.True;
            if (name == null || name.Length < 3)
                return new Dictionary<string, object> { ["ReturnCode"] = 1 };
            if (connect && Store.Accounts.Exists(x => x.GPlayID == gplay))
                return new Dictionary<string, object> { ["ReturnCode"] = 2 };
            Account a = new Account
            {
                AccID = ++Store.LastAccID, Hash = Guid.NewGuid().ToString("N"), GPlayID = connect ? gplay : null,
                Character_Name = name, Character_Gender = Str(r, "Character_Gender"), Character_Recipe = Str(r, "Character_Recipe")
            };
            Store.Accounts.Add(a);
            Save();
            return new Dictionary<string, object>
            {
                ["ReturnCode"] = 0, ["Character_Name"] = a.Character_Name, ["Character_Gender"] = a.Character_Gender,
                ["Character_Recipe"] = a.Character_Recipe, ["hash"] = a.Hash
            };
        }

        // CharactersStorage.SendDataClass: keeps the parameters and achievements with the server time.
        object AddData(JsonElement r)
        {
            Account a = ByHash(Str(r, "ServerHashCode"));
            if (a == null)
                return new Dictionary<string, object> { ["ResponseCode"] = 1 };
            if (r.TryGetProperty("param", out JsonElement p) && p.ValueKind == JsonValueKind.Object)
                a.Param = p.GetRawText();
            if (r.TryGetProperty("Achievements", out JsonElement ach) && ach.ValueKind == JsonValueKind.Object)
                a.Achievements = ach.GetRawText();
            string recipe = Str(r, "Character_Recipe");
            if (!string.IsNullOrEmpty(recipe))
                a.Character_Recipe = recipe;
            a.Version = Str(r, "Version");
            a.Last_Active = DateTime.UtcNow.ToString(TimeFormat);
            Save();
            return new Dictionary<string, object> { ["ResponseCode"] = 0 };
        }

        // OptionsUI.HelpMessageSend
        object SendHelp(JsonElement r)
        {
            Store.Help.Add(new HelpMessage { Hash = Str(r, "ServerHashCode"), Message = Str(r, "Message"), Time = DateTime.UtcNow.ToString(TimeFormat) });
            Save();
            return new Dictionary<string, object> { ["ResponseCode"] = 0 };
        }
    }
}
