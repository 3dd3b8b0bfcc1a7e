/*
 * Provides an in-process test platform for Core. It has an in-memory key-value store that also
 * serializes with DataContractSerializer, a loopback HTTP listener that records each API call and
 * answers with per-API bodies, and device stubs for the environment and sign-in. Platform builds
 * one storage and one server, points GARDARIA_API_URL at the server, and registers the stubs in
 * TinyIoC's current container before wiring BaseConnect. Those registrations are static, so tests
 * share them and run one at a time. Tests call Reset to drop stored values, replies, recorded
 * calls and any signed-in player.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Gardaria.Commons;
using Gardaria.Commons.Storage;
using Gardaria.Connect;
using Gardaria.Core;
using Gardaria.Games.WordHub.Connect.Connect;
using TinyIoC;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gardaria.Tests
{
    /// <summary>Storage kept in memory, with the DataContract text format the apps store.</summary>
    public class MemoryStorage : SimpleStorage, ISerializer
    {
        public readonly ConcurrentDictionary<string, string> Values = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Hands itself to the inherited _serializer field, so the same object both stores strings
        /// and turns objects into them.
        /// </summary>
        public MemoryStorage() : base("test") { _serializer = this; }

        /// <summary>
        /// A null value removes the key instead of storing null, so Get then reports the key as
        /// missing.
        /// </summary>
        public override void Put(string key, string value) { if (value == null) Delete(key); else Values[key] = value; }
        /// <summary>
        /// Returns null for an absent key.
        /// </summary>
        public override string Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
        public override void Delete(string key) => Values.TryRemove(key, out _);

        public string Serialize<T>(T obj) => Serialize(obj, typeof(T));
        public string Serialize(object obj, Type type)
        {
            using (var stream = new MemoryStream())
            {
                // Writes the object as DataContract XML, and its UTF-8 bytes become the stored
                // string; Deserialize reads them back with its own T, so a round trip needs the
                // same type on both sides.
                new DataContractSerializer(type).WriteObject(stream, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
        public T Deserialize<T>(string str)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(str)))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
        }
    }

    /// <summary>A local HTTP listener standing for the game server: each api name gets the body a test sets.</summary>
    public class FakeServer : IDisposable
    {
        /// <summary>
        /// One recorded request: the API name cut from the path, the decoded form fields and the
        /// Gardaria-UA header.
        /// </summary>
        public class Call { public string Api; public Dictionary<string, string> Form; public string UserAgent; }

        private readonly HttpListener _listener = new HttpListener();
        public readonly ConcurrentQueue<Call> Calls = new ConcurrentQueue<Call>();
        /// <summary>
        /// Reply builders keyed by the name in Call.Api; each builder receives the call, so a reply
        /// can depend on the form sent.
        /// </summary>
        public readonly ConcurrentDictionary<string, Func<Call, string>> Replies = new ConcurrentDictionary<string, Func<Call, string>>();
        public string Url { get; }

        public FakeServer()
        {
            // Binding to port 0 lets the OS pick a free loopback port; the port is read and
            // released for HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The loop runs in the background for the listener's lifetime; the constructor returns
            // once listening has started.
            Task.Run(Serve);
        }

        /// <summary>
        /// Sets a fixed body for an API, replacing any earlier builder for that name.
        /// </summary>
        public void Reply(string api, string body) => Replies[api] = c => body;

        /// <summary>
        /// Most recent call for the API, or null when none was recorded.
        /// </summary>
        public Call Last(string api) => Calls.LastOrDefault(c => c.Api == api);

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                // GetContextAsync throws once Dispose closes the listener, which ends the loop.
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // Splits a url-encoded body into fields; a pair without "=" gets an empty value,
                // and an empty body gives an empty dictionary.
                var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='))
                    .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => WebUtility.UrlDecode(p.Length > 1 ? p[1] : ""));
                var path = ctx.Request.Url.AbsolutePath;
                // Drops 5 characters from each end of the path, e.g. "/api/login.ashx" (15
                // characters) gives Substring(5, 5) = "login".
                var call = new Call { Api = path.Substring(5, path.Length - 10), Form = form, UserAgent = ctx.Request.Headers["Gardaria-UA"] };
                Calls.Enqueue(call);
                // An API with no reply builder gets an empty body.
                var reply = Replies.TryGetValue(call.Api, out var f) ? f(call) : "";
                var bytes = Encoding.UTF8.GetBytes(reply);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }

    public class TestEnvironment : AppEnvironment
    {
        protected override string GetAppVersion() => "1.0";
        /// <summary>
        /// Fixed values, so results do not depend on the real app version or the clock.
        /// </summary>
        protected override DateTime GetFirstAppStart() => new DateTime(2020, 1, 1);
    }

    public class TestAuthorizationManager : AuthorizationManager
    {
        /// <summary>
        /// Token handed to sign-in for each network; tests replace it, and the default null means
        /// no token.
        /// </summary>
        public Func<SocialNetworks, string> SocialToken = n => null;
        protected override void GetTokenForPushNotificationOnDevice(Action<string> onComplete) => onComplete(null);
        /// <summary>
        /// Calls the handler at once with the network and SocialToken's result; the Task it returns
        /// is not awaited.
        /// </summary>
        public override void SignInOnDevice(SocialNetworks socialNetwork, Func<SocialNetworks, string, Task> onCompleteHandler = null, bool forceReconnect = true)
            => onCompleteHandler?.Invoke(socialNetwork, SocialToken(socialNetwork));
        protected override void SignOutOnDevice(SocialNetworks socialNetwork) { }
        protected override void RestoreSocialSessionOnDevice(SocialNetworks socialNetwork, bool silentMode = false) { }
        protected override void RemovePushNotifications() { }
        public override bool CanRegisterPushNotificationOnDevice => false;
    }

    /// <summary>
    /// Joins Core as the apps' Initializer does: platform singletons in the container, the user agent
    /// handed to BaseConnect, and GARDARIA_API_URL pointing at a local server. Core keeps its services
    /// in statics, so one platform serves every test; Reset clears what a test left behind.
    /// </summary>
    public static class Platform
    {
        public static readonly MemoryStorage Storage = new MemoryStorage();
        /// <summary>
        /// Static field initializers run before the static constructor, so Server.Url is ready when
        /// the environment variable is set.
        /// </summary>
        public static readonly FakeServer Server = new FakeServer();

        static Platform()
        {
            System.Environment.SetEnvironmentVariable("GARDARIA_API_URL", Server.Url);
            TinyIoCContainer.Current.Register<SimpleStorage>(Storage);
            TinyIoCContainer.Current.Register<AppEnvironment, TestEnvironment>().AsSingleton();
            TinyIoCContainer.Current.Register<AuthorizationManager, TestAuthorizationManager>().AsSingleton();
            TinyIoCContainer.Current.Register<WordHubGaming>().AsSingleton();
            // The user agent is passed as a delegate, so AppEnvironment.Current is read each time
            // BaseConnect invokes it rather than here.
            BaseConnect.Initialize(() => AppEnvironment.Current.GetUserAgent());
        }

        /// <summary>
        /// Throws InvalidCastException if the container's authorization manager is not the test
        /// stub.
        /// </summary>
        public static TestAuthorizationManager Auth => (TestAuthorizationManager)Infrastructure.AuthorizationManager;

        public static async Task Reset()
        {
            // Signs out only when a player is signed in, and does so before the storage is wiped.
            if (Auth.CurrentPlayerInfo != null)
                await Auth.SignOut();
            Storage.Values.Clear();
            Server.Replies.Clear();
            // Drains the queue so that the next test's Last sees only its own calls.
            while (Server.Calls.TryDequeue(out _)) { }
        }

        /// <summary>Waits for a condition that the code under test reaches on another thread.</summary>
        public static async Task Until(Func<bool> condition, int ms = 30000)
        {
            // Counts only delay time, so the real wait can be longer; with the default 30000 ms
            // that is at most 1500 polls, 20 ms apart.
            for (var waited = 0; !condition() && waited < ms; waited += 20)
                await Task.Delay(20);
            // Checks once more, so a condition reached during the last delay still passes.
            Assert.True(condition(), "condition not reached in time");
        }

        /// <summary>
        /// Builds a player JSON body for Reply; the token gets the id appended, so Player(7, "x")
        /// carries Token "tok7".
        /// </summary>
        public static string Player(int id, string name, int coins = 50, int premium = 0, string token = "tok") =>
            "{\"Id\":" + id + ",\"Name\":\"" + name + "\",\"Token\":\"" + token + id + "\",\"Coins\":" + coins + ",\"Prm\":" + premium + ",\"CurrentLevel\":1,\"AvailableLevel\":1}";
    }
}
