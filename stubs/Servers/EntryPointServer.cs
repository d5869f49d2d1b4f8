// Stand-in for the game's social server (the "entry point"): the client's JSON protocol over TCP (each
// message a 4-byte big-endian length, then UTF-8 JSON) and its secure requests over HTTPS POST (always
// HTTP 200, the error code in "r"), answered from the shared in-memory account store and the bundled config
// files. Only an Android gem receipt signed by the billing stand-in's store key is taken as paid, and a game-service
// log-in finds only accounts linked here; a Google id counts only as proved by a server auth code (GoogleIdOf). Over
// HTTPS GET it serves the bundled config files as the config version it names, for the client's config download.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.syvefen.core.network.json;
using com.syvefen.fra.config;
using com.syvefen.fra.map;
using com.syvefen.fra.model;
using com.syvefen.fra.network.message;
using com.syvefen.fra.network.message.iap;
using com.syvefen.fra.network.message.secure;
using com.syvefen.fra.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Normal = com.syvefen.fra.network.entrypoint.FraRequestTypes.Normal;
using Secure = com.syvefen.fra.network.entrypoint.FraRequestTypes.Secure;

namespace Servers
{
    public partial class EntryPointServer
    {
        /// <summary>One client socket; Account is set once it has authenticated.</summary>
        sealed class Connection
        {
            public Stream Stream;
            public Account Account;
            public readonly object WriteLock = new object();
        }

        /// <summary>Only the members the client's classes mark with [JsonProperty], under their short keys.</summary>
        sealed class ShortKeysResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization)
                    .Where(p => p.AttributeProvider.GetAttributes(typeof(JsonPropertyAttribute), true).Count > 0).ToList();
            }
        }

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new ShortKeysResolver(), NullValueHandling = NullValueHandling.Ignore
        };
        static readonly JsonSerializer Json = JsonSerializer.Create(JsonSettings);

        readonly ServerSettings _settings;
        readonly AccountStore _store;
        readonly Dictionary<string, Connection> _online = new Dictionary<string, Connection>();
        readonly HashSet<TcpClient> _clients = new HashSet<TcpClient>();
        readonly Dictionary<int, Func<Connection, JObject, object>> _normal;
        readonly Dictionary<int, Func<JObject, object>> _secure;
        readonly Random _random = new Random();
        readonly Dictionary<string, KeyValuePair<string, DateTime>> _linkCodes = new Dictionary<string, KeyValuePair<string, DateTime>>();
        readonly HashSet<string> _paidOrders = new HashSet<string>();
        readonly StoreConfiguration _shop;
        readonly AwardConfiguration _awards;
        readonly List<Theme> _themes;
        TcpListener _tcp, _https;
        X509Certificate2 _certificate;

        public EntryPointServer(ServerSettings settings, AccountStore store)
        {
            _settings = settings;
            _store = store;
            // The client's own config classes over the same bundled files, prepared in the order Config uses.
            _shop = ReadConfig<StoreConfiguration>(StoreConfiguration.Path);
            var powerups = ReadConfig<PowerupConfiguration>(PowerupConfiguration.Path);
            _awards = ReadConfig<AwardConfiguration>(AwardConfiguration.Path);
            _shop.Init();
            powerups.Init();
            powerups.InitStore(_shop);
            _awards.Init();
            _awards.GenerateDailyChallengesForPowerUps(powerups.powerups);
            _themes = ReadConfig<MapConfiguration>(MapConfiguration.Path).maps.Values.Select(m => (Theme)m.theme).Distinct().ToList();
            _normal = NormalHandlers();
            _secure = new Dictionary<int, Func<JObject, object>>
            {
                { (int)Secure.Register, Register },
                { (int)Secure.LoginGameCenter, j => LoginLinked(a => a.AppleId, (string)j["p"]) },
                { (int)Secure.LoginGooglePlayGames, j => LoginLinked(a => a.GoogleId, GoogleIdOf((string)j["t"])) },
                { (int)Secure.RegisterGameServices, LinkGameService },
                { (int)Secure.RegisterGameServicesResponse, LinkGameService },
                { (int)Secure.RemoveGameCenter, j => Unlink(j, a => a.AppleId = null) },
                { (int)Secure.RemovePlayServices, j => Unlink(j, a => a.GoogleId = null) },
                { (int)Secure.BuyGemsAndroid, BuyGemsAndroid },
                { (int)Secure.IapItemAndroid, j => RefuseReceipt(j, 3, 4) },
                { (int)Secure.BuyGemsIos, j => RefuseReceipt(j, 7, 8) },
                { (int)Secure.IapItemIos, j => RefuseReceipt(j, 7, 8) },
                { (int)Secure.StartDeviceLink, StartDeviceLink },
                { (int)Secure.CompleteDeviceLink, CompleteDeviceLink },
            };
        }

        internal static T ReadConfig<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config", name + ".json")));
        }

        /// <summary>Listens on the settings' host and ports; a port of 0 takes a free one and writes it back into the settings.</summary>
        public void Start()
        {
            IPAddress host = IPAddress.Parse(_settings.Host);
            _certificate = MakeCertificate(_settings.Host);
            _tcp = new TcpListener(host, _settings.EntryPointPort);
            _https = new TcpListener(host, _settings.HttpsPort);
            _tcp.Start();
            _https.Start();
            _settings.EntryPointPort = ((IPEndPoint)_tcp.LocalEndpoint).Port;
            _settings.HttpsPort = ((IPEndPoint)_https.LocalEndpoint).Port;
            Accept(_tcp, ServeTcp);
            Accept(_https, ServeHttps);
        }

        public void Stop()
        {
            _tcp?.Stop();
            _https?.Stop();
            lock (_clients)
            {
                foreach (TcpClient c in _clients) c.Close();
                _clients.Clear();
            }
        }

        /// <summary>True while the player has an authenticated connection.</summary>
        public bool IsConnected(string playerId)
        {
            lock (_online) return playerId != null && _online.ContainsKey(playerId);
        }

        /// <summary>
        /// Sends a message (one of the client's Response classes or a JObject with "m") to the player's
        /// connection; "r" is 0 unless set. False when the player is not connected.
        /// </summary>
        public bool Push(string playerId, object message)
        {
            Connection c;
            lock (_online)
            {
                if (playerId == null || !_online.TryGetValue(playerId, out c)) return false;
            }
            return Send(c, message);
        }

        void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            GameServer.Accept(listener, client =>
            {
                lock (_clients) _clients.Add(client);
                try { serve(client); }
                finally { lock (_clients) _clients.Remove(client); }
            });
        }

        void ServeTcp(TcpClient client)
        {
            var c = new Connection { Stream = client.GetStream() };
            var header = new byte[4];
            try
            {
                while (ReadFully(c.Stream, header))
                {
                    int length = BinaryPrimitives.ReadInt32BigEndian(header);
                    if (length < 0) break;
                    var body = new byte[length];
                    if (!ReadFully(c.Stream, body)) break;
                    Handle(c, Encoding.UTF8.GetString(body));
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                if (c.Account != null) GoOffline(c);
            }
        }

        static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0) return false;
            }
            return true;
        }

        void Handle(Connection c, string json)
        {
            int code = 0;
            object reply;
            try
            {
                JObject request = JObject.Parse(json);
                code = (int)request["m"];
                Func<Connection, JObject, object> handler;
                if (c.Account == null && code != (int)Normal.Autentication)
                    reply = Error(1);
                else if (!_normal.TryGetValue(code, out handler))
                    reply = Error(48);
                else
                    lock (_store.Lock) reply = handler(c, request);
            }
            catch (Exception e) when (!(e is IOException))
            {
                // A request the handler can't read (a key missing or of the wrong type) is an invalid message.
                Console.Error.WriteLine("EntryPoint: request " + code + " failed: " + e.Message);
                reply = Error(1);
            }
            if (reply != null) Send(c, reply, code);
        }

        bool Send(Connection c, object message, int code = 0)
        {
            var response = message as Response;
            if (response != null && response.RequestType == 0) response.RequestType = code;
            var obj = message as JObject;
            if (obj != null && obj["m"] == null) obj["m"] = code;
            if (obj != null && obj["r"] == null) obj["r"] = 0;
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message, JsonSettings));
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            try
            {
                lock (c.WriteLock) c.Stream.Write(frame, 0, frame.Length);
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return false;
            }
        }

        static JObject Error(int code)
        {
            return new JObject { ["r"] = code };
        }

        static T Read<T>(JObject request)
        {
            var value = (T)RuntimeHelpers.GetUninitializedObject(typeof(T));
            using (var reader = request.CreateReader()) Json.Populate(reader, value);
            return value;
        }

        static JObject ToJson(object value)
        {
            return JObject.FromObject(value, Json);
        }

        // ---- HTTPS: one POST per connection, the JSON body answered with HTTP 200 ----

        static X509Certificate2 MakeCertificate(string host)
        {
            using (RSA rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + host, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddIpAddress(IPAddress.Parse(host));
                request.CertificateExtensions.Add(names.Build());
                using (X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1)))
                    return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
            }
        }

        void ServeHttps(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream(), false))
                {
                    ssl.AuthenticateAsServer(_certificate);
                    var head = new List<byte>();
                    for (int b; !EndsWithBlankLine(head) && (b = ssl.ReadByte()) >= 0;) head.Add((byte)b);
                    string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
                    string contentLength = lines
                        .Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        .Select(l => l.Substring(15).Trim()).FirstOrDefault();
                    var body = new byte[contentLength == null ? 0 : int.Parse(contentLength)];
                    if (!ReadFully(ssl, body)) return;
                    // A GET is the news feed page or ConfigUpdate fetching a config file; a POST is a secure request.
                    string[] requestLine = lines[0].Split(' ');
                    bool news = requestLine[0] == "GET" && requestLine[1] == NewsPath;
                    byte[] reply = news ? Encoding.UTF8.GetBytes(NewsPage()) : requestLine[0] == "GET" ? ConfigFile(requestLine[1]) : Encoding.UTF8.GetBytes(HandleSecure(Encoding.UTF8.GetString(body)));
                    byte[] header = Encoding.ASCII.GetBytes("HTTP/1.1 " + (reply == null ? "404 Not Found" : "200 OK") + "\r\nContent-Type: " + (news ? "text/html" : "application/json") +
                        "\r\nContent-Length: " + (reply?.Length ?? 0) + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(header);
                    if (reply != null) ssl.Write(reply);
                }
            }
            catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException || e is FormatException || e is ObjectDisposedException)
            {
                Console.Error.WriteLine("EntryPoint: https request dropped: " + e.Message);
            }
        }

        /// <summary>The bundled config file at /&lt;version&gt;/&lt;file&gt;.json, only under the served version; null (a 404) for any other path.</summary>
        byte[] ConfigFile(string path)
        {
            string prefix = "/" + (_settings.ConfigFilesVersion ?? _settings.ConfigVersion) + "/";
            string name = path.StartsWith(prefix, StringComparison.Ordinal) ? path.Substring(prefix.Length) : null;
            string file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "config"), "*.json")
                .FirstOrDefault(f => Path.GetFileName(f) == name);
            return file == null ? null : File.ReadAllBytes(file);
        }

        const string NewsPath = "/news";

        /// <summary>The news feed: a plain page of today's and the coming map themes and the time left to the league reset.</summary>
        string NewsPage()
        {
            int day = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
            return "<html><body><h1>News</h1><p>Today's themes: " + _themes[day % _themes.Count] + " and " + _themes[(day + 1) % _themes.Count] +
                ". Next: " + _themes[(day + 2) % _themes.Count] + ".</p><p>The leagues reset in " + TimeSpan.FromSeconds(SecondsUntil(NextWeek())) + ".</p></body></html>";
        }

        static bool EndsWithBlankLine(List<byte> head)
        {
            int n = head.Count;
            return n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n';
        }

        string HandleSecure(string json)
        {
            JObject request;
            try { request = JObject.Parse(json); }
            catch (JsonReaderException) { return "{\"m\":0,\"r\":1}"; }
            int code = (int?)request["m"] ?? 0;
            Func<JObject, object> handler;
            object reply;
            try
            {
                if (!_secure.TryGetValue(code, out handler)) reply = Error(48);
                else lock (_store.Lock) reply = handler(request);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("EntryPoint: secure request " + code + " failed: " + e.Message);
                reply = Error(1);
            }
            var response = reply as Response;
            if (response != null) response.RequestType = code;
            else ((JObject)reply)["m"] = code;
            return JsonConvert.SerializeObject(reply, JsonSettings);
        }

        // ---- Secure requests ----

        /// <summary>A new account: fresh id and token, the name with the next free code, the pre-owned items.</summary>
        object Register(JObject j)
        {
            var q = Read<RegisterRequest>(j);
            string name = string.IsNullOrWhiteSpace(q.Username) ? "Player" : q.Username.Trim();
            var a = new Account
            {
                PlayerId = NewId(), AuthToken = NewId() + NewId(), DeviceId = q.DeviceId, Username = name,
                UsernameCode = NextFreeCode(name, null), AppleId = q.ApplePlayerId, GoogleId = GoogleIdOf(q.GooglePlayServerAuthToken),
                ReportsLeft = ReportsPerDay
            };
            foreach (ShopProduct p in _shop.All.Values.Concat(_shop.outfitSlots.Values))
                if (p.IsPreOwned()) a.Items.Add(p.ItemId);
            var parts = new List<int>(new int[(int)AccessoriesIndecies.Invalid]);
            parts[(int)AccessoriesIndecies.Avatar] = _shop.avatars.Keys.Where(a.Items.Contains).DefaultIfEmpty().Min();
            var powerups = _shop.All.Values.Where(p => p.GetProductType() == ShopProduct.EProductType.POWERUP && a.Items.Contains(p.ItemId))
                .GroupBy(p => p.GetSlot()).OrderBy(g => g.Key).Select(g => g.Min(p => p.ItemId)).ToList();
            a.OutfitParts.Add(parts);
            a.OutfitPowerups.Add(powerups);
            _store.Accounts[a.PlayerId] = a;
            return new RegisterResponse { playerId = a.PlayerId, username = a.Username, usernameCode = a.UsernameCode, authToken = a.AuthToken };
        }

        string NewId()
        {
            var bytes = new byte[12];
            RandomNumberGenerator.Fill(bytes);
            return Convert.ToHexString(bytes).ToLowerInvariant();
        }

        /// <summary>The lowest four-digit code no other account uses with this name.</summary>
        int NextFreeCode(string name, Account except)
        {
            var used = new HashSet<int>(_store.Accounts.Values
                .Where(o => o != except && string.Equals(o.Username, name, StringComparison.OrdinalIgnoreCase)).Select(o => o.UsernameCode));
            int code = 1000;
            while (used.Contains(code)) code++;
            return code;
        }

        /// <summary>Log-in with a game-service id: only an account linked to that id answers, else the client registers.</summary>
        object LoginLinked(Func<Account, string> link, string id)
        {
            Account a = id == null ? null : _store.Accounts.Values.FirstOrDefault(o => link(o) == id);
            if (a == null) return Error(17);
            return new JObject { ["p"] = a.PlayerId, ["a"] = a.AuthToken };
        }

        object LinkGameService(JObject j)
        {
            var q = Read<RegisterGameServiceRequest>(j);
            Account a = _store.Authenticate(q.PlayerId, q.AuthToken);
            if (a == null) return Error(43);
            // The client sends Google's server auth code; the link is the id it proves.
            string google = GoogleIdOf(q.GooglePlayServicesId);
            if (q.GooglePlayServicesId != null && google == null) return Error(1);
            Account other = _store.Accounts.Values.FirstOrDefault(o => o != a &&
                ((q.AppleGameCenterId != null && o.AppleId == q.AppleGameCenterId) || (google != null && o.GoogleId == google)));
            if (other != null)
                return new RegisterGameServiceResponse
                {
                    Success = false, ErrorString = other.Username + "#" + other.UsernameCode,
                    ExistingAccountId = other.PlayerId, ExistingAccountToken = other.AuthToken
                };
            a.AppleId = q.AppleGameCenterId ?? a.AppleId;
            a.GoogleId = google ?? a.GoogleId;
            return new RegisterGameServiceResponse { Success = true };
        }

        object Unlink(JObject j, Action<Account> clear)
        {
            Account a = _store.Authenticate((string)j["p"], (string)j["a"]);
            if (a == null) return Error(43);
            clear(a);
            return new JObject();
        }

        /// <summary>
        /// The id a Google Play Games server auth code proves, or null: the code is "publicKey.issuedAt.signature"
        /// (base64 key, Unix seconds, base64 ECDSA/SHA-256 signature of the issued-at digits), made within the last
        /// AuthCodeSeconds by the key's holder; the id is "g" and the first 8 bytes of the key's SHA-256 in hex.
        /// </summary>
        static string GoogleIdOf(string code)
        {
            string[] parts = code?.Split('.');
            if (parts == null || parts.Length != 3 || !long.TryParse(parts[1], out long issued)
                || Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - issued) > AuthCodeSeconds) return null;
            try
            {
                byte[] key = Convert.FromBase64String(parts[0]);
                using (ECDsa player = ECDsa.Create())
                {
                    player.ImportSubjectPublicKeyInfo(key, out _);
                    if (!player.VerifyData(Encoding.ASCII.GetBytes(parts[1]), Convert.FromBase64String(parts[2]), HashAlgorithmName.SHA256)) return null;
                }
                return "g" + Convert.ToHexString(SHA256.HashData(key), 0, 8).ToLowerInvariant();
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                return null;
            }
        }

        /// <summary>The public half of the billing stand-in's store key, as a game server holds its store's licence key.</summary>
        const string StoreKey = "MFkwEwYHKoZIzj0CAQYIKoZIzj0DAQcDQgAEpEgmC+5Js9t/u/fEeYMNQgueqafVjWbtd0kQAieZhFdcLweql9bOOF0EiwefM0XQL1bU7/T3lAVLeFjI0Xm33g==";

        /// <summary>
        /// A gem pack bought on Google Play: the purchase data must carry the store's signature (sent base64-encoded
        /// once more), name a gem pack ("...t" and its number) and an order not paid before; the pack's gems are credited.
        /// </summary>
        object BuyGemsAndroid(JObject j)
        {
            var q = Read<BuyGemsAndroidRequest>(j);
            Account a = _store.Authenticate(q.PlayerId, q.AuthToken);
            JObject purchase = null;
            ShopProduct pack = null;
            int error = a == null ? 3 : 0;
            try
            {
                using (ECDsa store = ECDsa.Create())
                {
                    store.ImportSubjectPublicKeyInfo(Convert.FromBase64String(StoreKey), out _);
                    byte[] signature = Convert.FromBase64String(Encoding.UTF8.GetString(Convert.FromBase64String(q.EncodedSignature)));
                    if (error == 0 && store.VerifyData(Encoding.UTF8.GetBytes(q.Receipt), signature, HashAlgorithmName.SHA256)) purchase = JObject.Parse(q.Receipt);
                }
            }
            catch (FormatException) { }
            string product = (string)purchase?["productId"] ?? "";
            if (error == 0 && purchase == null) error = 4;
            else if (error == 0 && !(int.TryParse(product.Substring(product.LastIndexOf('.') + 1).TrimStart('t'), out int number) && _shop.gems.TryGetValue(number, out pack))) error = 5;
            else if (error == 0 && !_paidOrders.Add((string)purchase["orderId"])) error = 6;
            if (error != 0)
            {
                JObject refused = Error(error);
                refused["e"] = q.Receipt;
                return refused;
            }
            a.Gems += pack.GetGems();
            return new BuyGemsAndroidResponse { CurrentHardCurrency = a.Gems, Receipt = q.Receipt };
        }

        /// <summary>
        /// No store vouches for these receipts here, so none is taken as paid: a wrong player answers the
        /// retry code, any receipt the final refusal, and nothing is credited.
        /// </summary>
        object RefuseReceipt(JObject j, int authCode, int invalidCode)
        {
            var reply = Error(_store.Authenticate((string)j["p"], (string)j["a"]) == null ? authCode : invalidCode);
            reply["e"] = j["r"];
            return reply;
        }

        object StartDeviceLink(JObject j)
        {
            var q = Read<StartLinkDeviceRequest>(j);
            Account a = _store.Authenticate(q.PlayerId, q.AuthToken);
            if (a == null) return Error(1);
            if (a.GoogleId == null && a.AppleId == null) return Error(2);
            // Twelve characters: the new device takes only a code of that length, shown in groups of four.
            string code = NewId().Substring(0, 12).ToUpperInvariant();
            _linkCodes[code] = new KeyValuePair<string, DateTime>(a.PlayerId, DateTime.UtcNow.AddSeconds(LinkCodeSeconds));
            return new StartLinkDeviceResponse { TokenToDisplay = code, SecondsRemaining = LinkCodeSeconds };
        }

        /// <summary>The new device moves its game-service id to the account that showed the code.</summary>
        object CompleteDeviceLink(JObject j)
        {
            var q = Read<CompleteLinkDeviceRequest>(j);
            Account a = _store.Authenticate(q.PlayerId, q.AuthToken);
            if (a == null) return Error(1);
            string google = GoogleIdOf(q.GoogleRefreshToken);
            if (q.GoogleRefreshToken != null && google == null) return Error(6);
            KeyValuePair<string, DateTime> entry;
            if (q.Token == null || !_linkCodes.TryGetValue(q.Token, out entry) || entry.Value < DateTime.UtcNow) return Error(2);
            if (entry.Key == a.PlayerId) return Error(3);
            Account owner = _store.Find(entry.Key);
            if ((q.AppleGameCenterPlayerId != null && owner.AppleId != null) || (q.GoogleRefreshToken != null && owner.GoogleId != null)) return Error(7);
            _linkCodes.Remove(q.Token);
            foreach (Account o in _store.Accounts.Values)
            {
                if (google != null && o.GoogleId == google) o.GoogleId = null;
                if (q.AppleGameCenterPlayerId != null && o.AppleId == q.AppleGameCenterPlayerId) o.AppleId = null;
            }
            owner.AppleId = q.AppleGameCenterPlayerId ?? owner.AppleId;
            owner.GoogleId = google ?? owner.GoogleId;
            return new CompleteLinkDeviceResponse();
        }

        const int LinkCodeSeconds = 300;
        const int AuthCodeSeconds = 600;
        const int ReportsPerDay = 3;

        // ---- Authentication and presence ----

        object Authenticate(Connection c, JObject j)
        {
            var q = Read<AuthenticationRequest>(j);
            Account a = _store.Authenticate(q.PlayerId, q.AuthToken);
            if (a == null) return Error(43);
            c.Account = a;
            a.DeviceId = q.DeviceId ?? a.DeviceId;
            lock (_online) _online[a.PlayerId] = c;
            a.State = PlayerState.Online;
            RollDay(a);
            Send(c, AuthenticationReply(a), (int)Normal.Autentication);
            var states = new JArray(a.Friends.Select(_store.Find).Where(f => f != null && IsConnected(f.PlayerId))
                .Select(f => new JObject { ["p"] = f.PlayerId, ["s"] = (int)f.State }));
            Send(c, new JObject { ["m"] = (int)Normal.GetOnlineFriends, ["f"] = states });
            TellFriends(a);
            return null;
        }

        void GoOffline(Connection c)
        {
            lock (_online)
            {
                Connection current;
                if (!_online.TryGetValue(c.Account.PlayerId, out current) || current != c) return;
                _online.Remove(c.Account.PlayerId);
            }
            lock (_store.Lock)
            {
                c.Account.State = PlayerState.Offline;
                c.Account.LastOnline = DateTime.UtcNow;
                TellFriends(c.Account);
            }
        }

        /// <summary>Pushes the player's presence to every connected friend.</summary>
        void TellFriends(Account a)
        {
            foreach (string id in a.Friends)
                Push(id, new JObject { ["m"] = (int)Normal.SetPlayerState, ["f"] = new JObject { ["p"] = a.PlayerId, ["s"] = (int)a.State } });
        }

        AuthenticationResponse AuthenticationReply(Account a)
        {
            Clan clan = _store.FindClan(a.ClanId);
            DateTime now = DateTime.UtcNow;
            int day = (int)(now - DateTime.UnixEpoch).TotalDays;
            return new AuthenticationResponse
            {
                Username = a.Username, UsernameCode = a.UsernameCode, SoftCurrency = a.Coins, HardCurrency = a.Gems, Spins = a.Spins,
                Friends = a.Friends.Select(FriendOf).Where(f => f != null).ToList(),
                FriendRequests = a.FriendRequests.Select(FriendOf).Where(f => f != null).ToList(),
                ApplePlayerId = a.AppleId, GooglePlayerId = a.GoogleId,
                DailyChallenges = ChallengesOf(a), SecondsToNextDailyChallengeUnlock = SecondsUntil(a.ChallengeUnlockAt),
                ActiveArenaRun = RunOf(a), TimeToArenaCloses = SecondsUntil(NextWeek()), NumberOfArenaRuns = a.ArenaRunsStarted,
                NumberOfRemainingFreeArenaRunsThisCycle = a.FreeArenaRuns,
                ServerVersion = _settings.MinBuild, ServerMinVersion = _settings.MinBuild,
                CurrentLeague = a.League, Level = a.Level, Experience = a.Xp, gamesPlayed = a.GamesPlayed, Rating = a.Rating, Prestige = a.Prestige,
                ClanState = clan == null ? null : ClanStateOf(clan),
                ClanMembers = clan?.Members.Keys.Select(FriendOf).Where(f => f != null).ToList(),
                ClanRank = clan == null ? ClanRank.Member : clan.Members[a.PlayerId],
                ClanInvites = a.ClanInvites.Select(_store.FindClan).Where(k => k != null).Select(k => InviteOf(k, a)).ToList(),
                KickedMessage = a.KickedMessage,
                UnreadClanChatMessages = clan == null ? 0 : clan.Messages.Count(m => m.Timestamp > Unix(a.LastOnline)),
                ActiveSales = new List<SaleModel>(),
                ItemsOwned = new HashSet<int>(a.Items), Outfits = OutfitsOf(a), SelectedOutfitIndex = a.SelectedOutfit, UsingRandomOutfit = a.RandomOutfit,
                RemainingDailyRewards = a.DailyRewards,
                ActiveConsecutiveLogin = new ConsecutiveLogin { Claimed = a.LoginClaimedDay == now.Date ? 1 : 0 },
                ConsecutiveLoginCount = StreakDay(a), TopConsecutiveLoginCount = a.TopLoginDay,
                MinutesBeforeNewConsecutiveLogin = (int)Math.Ceiling((now.Date.AddDays(1) - now).TotalMinutes),
                PrimaryTheme = _themes[day % _themes.Count], SecondaryTheme = _themes[(day + 1) % _themes.Count],
                NextTheme = _themes[(day + 2) % _themes.Count], ThemeChangeTimer = SecondsUntil(now.Date.AddDays(1)),
                OnboardingState = a.OnboardingState, OnboardingChallengesClaimed = new List<int>(a.OnboardingClaimed),
                XpBonusTimeRemaining = (int)SecondsUntil(a.XpBonusEnd), XpClanSelfBonusTimeRemaining = (int)SecondsUntil(a.ClanBoostEnd),
                XpClanOtherBonusTimeRemaining = clan == null ? 0 : (int)clan.Members.Keys.Where(id => id != a.PlayerId)
                    .Select(id => SecondsUntil(_store.Find(id).ClanBoostEnd)).DefaultIfEmpty().Max(),
                XpPotionBonusTimeRemaining = a.PotionEnd > now ? SecondsUntil(a.PotionEnd) : (long?)null,
                Country = a.Country, RemainingAccessoryGiftsToSend = a.AccessoryGiftsToSend, RemainingAvatarGiftsToSend = a.AvatarGiftsToSend,
                AccessoryGiftsReceived = a.Gifts.Where(g => _shop.IsAccessoryGift(g.GiftId)).ToList(),
                AvatarGiftsReceived = a.Gifts.Where(g => _shop.IsAvatarGift(g.GiftId)).ToList(),
                cratesReceived = a.Gifts.Where(g => !_shop.IsGift(g.GiftId)).ToList(),
                IconsManuallyUnlocked = new List<int>(a.IconsUnlocked), ActiveIcon = a.Icon, FreeNameChange = a.FreeNameChange,
                configVersion = _settings.ConfigVersion,
                // The news feed page this server serves on its HTTPS port.
                HideNewsFeed = false, NewsFeedUrl = "https://" + _settings.Host + ":" + _settings.HttpsPort + NewsPath,
            };
        }

        /// <summary>A new UTC day refills the daily rewards and reports.</summary>
        void RollDay(Account a)
        {
            DateTime today = DateTime.UtcNow.Date;
            if (a.DailyRewards == null || a.DailyRewardsDay != today)
            {
                a.DailyRewardsDay = today;
                a.DailyRewards = new DailyRewards
                {
                    RemainingDailyCoinChests = _awards.DailyCoinChests.Max, RemainingDailyGemChests = _awards.DailyGemChests.Max,
                    RemainingDailyXpBoostChests = _awards.DailyXpBoostChests.Max, RemainingDailyXpBonusVideos = _awards.DailyXpBonusVideos.Max,
                    RemainingDailyCoinVideos = _awards.DailyCoinVideos.Max, RemainingDailyGemVideos = _awards.DailyGemVideos.Max,
                };
                a.ReportsLeft = ReportsPerDay;
                a.ReportsRefillAt = today.AddDays(1);
            }
            FillChallenges(a);
        }

        /// <summary>Today's day of the login streak: the last claimed day, one more if that was yesterday, else a new streak.</summary>
        static int StreakDay(Account a)
        {
            DateTime today = DateTime.UtcNow.Date;
            return a.LoginClaimedDay == today ? a.LoginDay : a.LoginClaimedDay == today.AddDays(-1) ? a.LoginDay + 1 : 1;
        }

        static long SecondsUntil(DateTime at)
        {
            return Math.Max(0, (long)(at - DateTime.UtcNow).TotalSeconds);
        }

        static long Unix(DateTime at)
        {
            return (long)(at - DateTime.UnixEpoch).TotalSeconds;
        }

        static DateTime NextWeek()
        {
            DateTime today = DateTime.UtcNow.Date;
            return today.AddDays(7 - ((int)today.DayOfWeek + 6) % 7);
        }

        Friend FriendOf(string playerId)
        {
            Account o = _store.Find(playerId);
            if (o == null) return null;
            Clan clan = _store.FindClan(o.ClanId);
            return new Friend
            {
                PlayerId = o.PlayerId, Username = o.Username, UsernameCode = o.UsernameCode, Picture = o.Icon,
                // The client counts this in minutes since the player was last seen.
                LastOnline = (long)(DateTime.UtcNow - o.LastOnline).TotalMinutes, ClanState = clan == null ? null : ClanStateOf(clan),
                ClanSupporter = o.ClanBoostEnd > DateTime.UtcNow ? SecondsUntil(o.ClanBoostEnd) : (long?)null
            };
        }

        static List<Outfit> OutfitsOf(Account a)
        {
            var outfits = new List<Outfit>();
            for (int i = 0; i < a.OutfitParts.Count; i++) outfits.Add(OutfitOf(a, i));
            return outfits;
        }

        static Outfit OutfitOf(Account a, int index)
        {
            var outfit = new Outfit();
            outfit.AvatarComponentList.AddRange(a.OutfitParts[index]);
            outfit.PowerUpsList.AddRange(a.OutfitPowerups[index]);
            return outfit;
        }

        static ArenaRunModel RunOf(Account a)
        {
            if (!a.HasArenaRun) return null;
            var run = new ArenaRunModel();
            run.SetWinsAndLosses(a.ArenaWins, a.ArenaLosses);
            return run;
        }
    }
}
