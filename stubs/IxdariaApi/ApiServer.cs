// Stand-in for the Ixdaria API (cerberus, copernic, scenarios/v1, addin/v1, recco/v2 and the sign-in endpoints):
// one HttpListener server on 127.0.0.1 answering from the request and the small tables under data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace IxdariaApi
{
    /// <summary>
    /// The routes live in partial files: ApiServer.Routes.cs (cerberus, copernic, scenarios, addin),
    /// ApiServer.SignIn.cs (authorize, oauth/token, userinfo, logout), ApiServer.Recco.cs (recco/v2).
    /// </summary>
    public partial class ApiServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<Route> _routes = new List<Route>();
        private readonly object _lock = new object();
        private readonly string _apiKey;
        private readonly string _jwt;

        public string Url { get; }

        /// <summary>data/assets.json.</summary>
        internal AssetTable Assets { get; }

        /// <summary>data/scenarios.json "scenarios": id, name, type, shocks (relative price change per assetClass).</summary>
        internal IReadOnlyList<JObject> Scenarios { get; }

        /// <summary>data/scenarios.json "stressDrivers": id, description, assetClass (the class it moves), shockTypes.</summary>
        internal IReadOnlyList<JObject> StressDrivers { get; }

        /// <summary>data/addin.json: user (username, fullClient), hasAutoSync, categories, templates.</summary>
        internal JObject AddinData { get; }

        internal string DefaultUser => (string)AddinData["user"]["username"];

        /// <summary>The user's synchronization mode answered at /addin/v1/synchronization/mode (addin.json "hasAutoSync" at start).</summary>
        public bool HasAutoSync
        {
            get => (bool)AddinData["hasAutoSync"];
            set => AddinData["hasAutoSync"] = value;
        }

        public ApiServer(int port, string apiKey, string jwt = null)
        {
            Url = "http://127.0.0.1:" + port;
            _apiKey = apiKey;
            _jwt = jwt;
            var dataDirectory = Path.Combine(Path.GetDirectoryName(typeof(ApiServer).Assembly.Location), "data");
            Assets = new AssetTable(Path.Combine(dataDirectory, "assets.json"));
            var scenarios = JObject.Parse(File.ReadAllText(Path.Combine(dataDirectory, "scenarios.json")));
            Scenarios = scenarios["scenarios"].Cast<JObject>().ToList();
            StressDrivers = scenarios["stressDrivers"].Cast<JObject>().ToList();
            AddinData = JObject.Parse(File.ReadAllText(Path.Combine(dataDirectory, "addin.json")));
            AddSignInRoutes();
            AddDataRoutes();
            AddReccoRoutes();
            _listener.Prefixes.Add(Url + "/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            _listener.Close();
        }

        /// <summary>Serves <paramref name="method"/> requests whose path matches <paramref name="pattern"/> (anchored regex; groups via ApiRequest.Param).</summary>
        internal void Add(string method, string pattern, Func<ApiRequest, ApiResponse> handler, bool anonymous = false)
        {
            _routes.Add(new Route { Method = method, Pattern = new Regex("^" + pattern + "$"), Handler = handler, Anonymous = anonymous });
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            ApiResponse response;
            try
            {
                response = Dispatch(new ApiRequest(context.Request));
            }
            catch (Exception e)
            {
                response = ApiResponse.Message(500, e.Message);
            }

            response.WriteTo(context.Response);
        }

        private ApiResponse Dispatch(ApiRequest request)
        {
            foreach (var route in _routes)
            {
                var match = route.Pattern.Match(request.Path);
                if (route.Method != request.Method || !match.Success)
                {
                    continue;
                }

                request.Route = match;
                if (!route.Anonymous)
                {
                    request.User = Authenticate(request);
                    if (request.User == null)
                    {
                        return ApiResponse.Message(401, "Unauthorized");
                    }
                }

                return route.Handler(request);
            }

            return ApiResponse.Message(404, "Route not served by the stand-in");
        }

        /// <summary>The user of an `apikey` equal to the start key, or of a valid bearer token; null otherwise.</summary>
        private string Authenticate(ApiRequest request)
        {
            if (_apiKey != null && request.Headers["apikey"] == _apiKey)
            {
                return DefaultUser;
            }

            return BearerUser(request);
        }
    }
}
