using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using com.syvefen.core.network.json;
using com.syvefen.core.network.socket;
using com.syvefen.fra.ads;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using com.syvefen.fra.ui;
using com.syvefen.fra.utils;
using Newtonsoft.Json.Linq;
using Servers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Normal = com.syvefen.fra.network.entrypoint.FraRequestTypes.Normal;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// Shared setup of the social tests: the client's SocialServer (pumped by its SocialServerModule), with its
    /// EntryPointSocket and DirtyHTTPSocket, against the entry-point stand-in on 127.0.0.1.
    /// </summary>
    public abstract class SocialTestBase : IDisposable
    {
        protected readonly ServerSettings _settings = new ServerSettings { EntryPointPort = 0, HttpsPort = 0 };
        protected readonly AccountStore _store = new AccountStore();
        protected readonly EntryPointServer _server;
        protected readonly GameObject _globals = new GameObject("Globals");
        protected readonly List<Response> _replies = new List<Response>();

        class Recorder : BaseScene
        {
            public List<Response> Replies;

            public override void SuccessCallback(Response response)
            {
                Replies.Add(response);
            }

            public override void ErrorCallback(Response response)
            {
                Replies.Add(response);
            }
        }

        protected SocialTestBase()
        {
            _server = new EntryPointServer(_settings, _store);
            _server.Start();
            // The components of the Globals object that the authentication reply reaches.
            _globals.AddComponent<DirtyHTTPSocket>();
            _globals.AddComponent<FyberHandler>();
            // Its Awake points SocialServer at the fixed host, and its Update pumps it every frame.
            _globals.AddComponent<SocialServerModule>();
            SocialServer social = SocialServer.Instance;
            social.TargetAddress = _settings.Host;
            social.TargetPort = _settings.EntryPointPort;
            social.TargetPOSTAddress = "https://" + _settings.Host + ":" + _settings.HttpsPort;
            _globals.AddComponent<Recorder>().Replies = _replies;
            DialoguePrefab();
        }

        /// <summary>The dialogue prefab as its file would hold it: the dialogue and its parts, on the object Resources hands out.</summary>
        internal static void DialoguePrefab()
        {
            var prefab = (GameObject)Resources.Load("Prefab/UI/ModalDialogue");
            if (prefab.GetComponent<ModalDialogue>() == null)
            {
                Fill(prefab.AddComponent<ModalDialogue>()).yesButton.gameObject.AddComponent<Text>();
            }
        }

        /// <summary>
        /// Gives every unset UI part of a serialized component an object of its own, under the component (the game's
        /// own parts filled the same way, scenes left out), its sprite mapper one blank entry per list, and its arrays
        /// (palettes) 16 blank entries (of UI parts: none).
        /// </summary>
        internal static T Fill<T>(T component) where T : Component
        {
            foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = f.FieldType;
                bool isObject = type == typeof(GameObject), isPart = typeof(Component).IsAssignableFrom(type);
                if (f.GetValue(component) != null || typeof(BaseScene).IsAssignableFrom(type)) continue;
                if (type.IsArray) f.SetValue(component, Array.CreateInstance(type.GetElementType(), typeof(Component).IsAssignableFrom(type.GetElementType()) ? 0 : 16));
                if (type == typeof(SpriteMapper)) f.SetValue(component, Mapper());
                if (!isObject && !isPart) continue;
                var part = new GameObject(f.Name, typeof(RectTransform));
                part.transform.SetParent(component.transform, false);
                Component added = isPart && !typeof(Transform).IsAssignableFrom(type) ? part.AddComponent(type) : part.transform;
                f.SetValue(component, isObject ? (object)part : added);
                if (type.Namespace.StartsWith("com.syvefen")) Fill(added);
            }
            return component;
        }

        /// <summary>A sprite mapper with one blank entry in each of its lists.</summary>
        internal static SpriteMapper Mapper()
        {
            var mapper = ScriptableObject.CreateInstance<SpriteMapper>();
            foreach (FieldInfo f in typeof(SpriteMapper).GetFields().Where(f => f.FieldType.IsGenericType))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(f.FieldType);
                list.Add(f.FieldType == typeof(List<Color>) ? Color.white : null);
                f.SetValue(mapper, list);
            }
            return mapper;
        }

        public void Dispose()
        {
            SocialServer.Instance.SetShouldReconnect(false);
            SocialServer.Instance.Disconnect();
            Object.DestroyImmediate(_globals);
            _server.Stop();
        }

        internal static void Until(Func<bool> done)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                UnityHost.RunFrame();
                Thread.Sleep(10);
            }
        }

        protected T Reply<T>() where T : Response
        {
            T reply = null;
            Until(() => (reply = _replies.OfType<T>().FirstOrDefault()) != null);
            _replies.Remove(reply);
            return reply;
        }

        /// <summary>Registers a new player over HTTPS, then connects and authenticates over TCP.</summary>
        protected Account SignIn(string name)
        {
            SocialServer.Instance.PostSecureRequest(new RegisterRequest(name, "device-" + name, "English", "cpu", "model", "Android", "1.0", null, null));
            RegisterResponse registered = Reply<RegisterResponse>();
            Assert.Equal(registered.playerId, Storage.Instance.PlayerAccount.PlayerId);
            SocialServer.Instance.SetShouldReconnect(true);
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
            Assert.True(SocialServer.Instance.Authenticated);
            return _store.Find(registered.playerId);
        }
    }

    /// <summary>
    /// A second player on the entry point. The client's singletons hold one signed-in player, so this one is a raw socket
    /// with the wire framing (4-byte big-endian length, then UTF-8 JSON) that authenticates with the client's own request.
    /// </summary>
    sealed class RawSocial : IDisposable
    {
        readonly TcpClient _tcp;
        readonly BlockingCollection<JObject> _received = new BlockingCollection<JObject>();

        public RawSocial(ServerSettings settings, Account account)
        {
            _tcp = new TcpClient(settings.Host, settings.EntryPointPort);
            new Thread(Read) { IsBackground = true }.Start();
            Send(new AuthenticationRequest { PlayerId = account.PlayerId, AuthToken = account.AuthToken });
            Assert.Equal(0, (int)Next(Normal.Autentication)["r"]);
        }

        void Read()
        {
            var header = new byte[4];
            try
            {
                Stream stream = _tcp.GetStream();
                while (true)
                {
                    stream.ReadExactly(header);
                    var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                    stream.ReadExactly(body);
                    _received.Add(JObject.Parse(Encoding.UTF8.GetString(body)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException) { }
        }

        public void Send(Request request)
        {
            byte[] body = Encoding.UTF8.GetBytes(request.Serialize());
            var frame = new byte[4 + body.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
            body.CopyTo(frame, 4);
            _tcp.GetStream().Write(frame);
        }

        /// <summary>The next message with this code, skipping others; the client's frames keep running meanwhile.</summary>
        public JObject Next(Normal code)
        {
            JObject found = null;
            SocialTestBase.Until(() => _received.TryTake(out JObject m) && (int)m["m"] == (int)code && (found = m) != null);
            return found;
        }

        public void Dispose()
        {
            _tcp.Close();
        }
    }
}
