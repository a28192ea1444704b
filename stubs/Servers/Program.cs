// Stand-in for the school portal and the app's backend: start-up. One ASP.NET Core program on
// 127.0.0.1 serves the portal's /user/... pages (scraped by CMS.cs) and the backend's /today/...
// and /endpoint/verify calls (HttpManager.cs).
using System.Text.Encodings.Web;
using System.Text.Json;

namespace VelleVan.Servers
{
    public static class ServerHost
    {
        /// Starts portal + backend on url (e.g. "http://127.0.0.1:0" = a free port); returns the started app.
        /// With a stateFile, what the servers are told is kept in it across restarts.
        public static async Task<WebApplication> StartAsync(string url, string stateFile = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            // Logs go to stderr, so stdout carries only the "Listening on" line.
            builder.Logging.ClearProviders();
            builder.Logging.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls(url);

            var app = builder.Build();
            var data = SchoolData.Load();
            var state = new State(data, stateFile);
            new Portal(data, state).Map(app);
            new Backend(data, state).Map(app);
            await app.StartAsync();
            return app;
        }

        /// The base address the app reached after start, e.g. "http://127.0.0.1:41234" (no trailing slash).
        public static string Address(WebApplication app) => app.Urls.First().TrimEnd('/');
    }

    public static class Routes
    {
        // A handler that takes only an HttpContext would be bound as a RequestDelegate, which drops
        // the IResult it returns; passed as a Func it is a route handler and its result is written.
        public static void Get(WebApplication app, string path, Func<HttpContext, Task<IResult>> handler) => app.MapGet(path, handler);
        public static void Post(WebApplication app, string path, Func<HttpContext, Task<IResult>> handler) => app.MapPost(path, handler);

        static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// JSON with the member names as written (the app's names), and HTML left readable.
        public static IResult Json(object value) => Results.Text(JsonSerializer.Serialize(value, JsonOptions), "application/json");
    }

    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var url = "http://127.0.0.1:0";
            string stateFile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) url = args[i + 1];
                else if (args[i].StartsWith("--urls=")) url = args[i].Substring("--urls=".Length);
                else if (args[i] == "--state" && i + 1 < args.Length) stateFile = args[i + 1];
            }
            var app = await ServerHost.StartAsync(url, stateFile);
            Console.WriteLine("Listening on " + ServerHost.Address(app));
            Console.Out.Flush();
            await app.WaitForShutdownAsync();
        }
    }
}
