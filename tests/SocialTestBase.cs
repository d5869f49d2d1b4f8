using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using com.syvefen.core.network.json;
using com.syvefen.core.network.socket;
using com.syvefen.fra.ads;
using com.syvefen.fra.config;
using com.syvefen.fra.globals;
using com.syvefen.fra.model;
using com.syvefen.fra.network.entrypoint;
using com.syvefen.fra.network.message;
using com.syvefen.fra.scenes;
using Servers;
using UnityEngine;
using Xunit;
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
        }

        public void Dispose()
        {
            SocialServer.Instance.SetShouldReconnect(false);
            SocialServer.Instance.Disconnect();
            Object.DestroyImmediate(_globals);
            _server.Stop();
        }

        protected static void Until(Func<bool> done)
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
            SocialServer.Instance.PostSecureRequest(new RegisterRequest(name, "device-" + name, "English", "cpu", "model", "LinuxPlayer", "1.0", null, null));
            RegisterResponse registered = Reply<RegisterResponse>();
            Assert.Equal(registered.playerId, Storage.Instance.PlayerAccount.PlayerId);
            SocialServer.Instance.SetShouldReconnect(true);
            SocialServer.Instance.Connect();
            Reply<AuthenticationResponse>();
            Assert.True(SocialServer.Instance.Authenticated);
            return _store.Find(registered.playerId);
        }

    }
}
