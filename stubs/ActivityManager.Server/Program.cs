// Stand-in for the ActivityManager backend (not to be had here): a small working server with the
// endpoints APIService, LogReaderService and the translation service call. Its state is seeded from
// seed.json and keeps what the app posts for the rest of the run. Every request must carry a valid
// BranolinAPIKey (FenmeDor.Authentication); user endpoints also need the bearer token given at login.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FenmeDor.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ActivityManager.Server
{
    public static class BackendServer
    {
        public static async Task Main(string[] args)
        {
            var app = Build(args);
            await app.RunAsync();
        }

        /// <summary>The server, listening where --urls says (default http://127.0.0.1:5080).</summary>
        public static WebApplication Build(string[] args, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            if (!args.Contains("--urls"))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var state = new ServerState(JObject.Parse(File.ReadAllText(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"))));
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            app.Use((ctx, next) => CheckApiKey(ctx, next));
            Map(app, state);
            return app;
        }

        /// <summary>The address the server listens on, once started.</summary>
        public static string Address(WebApplication app) =>
            app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        static async Task CheckApiKey(HttpContext ctx, Func<Task> next)
        {
            if (ctx.Request.Path.Value.EndsWith(".html"))
            {
                await next();
                return;
            }
            bool valid;
            try
            {
                var key = ctx.Request.Headers[Settings.BranolinAPIKeyHeaderName].ToString();
                valid = !string.IsNullOrEmpty(key) && EncryptionService.ValidateKey(key);
            }
            catch (Exception)
            {
                valid = false;
            }
            if (!valid)
            {
                ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        }

        static void Map(WebApplication app, ServerState state)
        {
            app.MapGet("/api/v3/client/getall", ctx => Json(ctx, state.Clients(Base(ctx))));

            var client = app.MapGroup("/{clientId}");

            client.MapGet("/api/v3/client/getconfig", ctx => Json(ctx, state.Configuration(ClientId(ctx), Base(ctx)), Encoding.Unicode));
            client.MapGet("/Content/ClientConfiguration/v2/{file}", ctx =>
                Zip(ctx, new[] { ("ClientConfiguration.json", Encoding.UTF8.GetBytes(state.Configuration(ClientId(ctx), Base(ctx)).ToString())) }));
            client.MapGet("/api/v3/translation/getstatic", ctx => Json(ctx, Translation(state.Translations("Static"))));
            client.MapGet("/api/v3/translation/get", ctx => Json(ctx, Translation(state.Translations("Content"))));
            client.MapGet("/sso/{page}", ctx => Page(ctx, (string)ctx.Request.RouteValues["page"]));

            client.MapPost("/api/v3/auth/login", async ctx =>
            {
                var request = await Body(ctx);
                await Json(ctx, state.Login((string)request["ClientId"], (string)request["Username"], (string)request["Password"], false, ApiUrl(ctx)));
            });
            client.MapPost("/api/v3/auth/ExternalLogin", async ctx =>
            {
                var request = await Body(ctx);
                await Json(ctx, state.Login((string)request["ClientId"], (string)request["Username"], null, true, ApiUrl(ctx)));
            });
            client.MapPost("/api/v3/auth/register", async ctx =>
            {
                var registered = state.Register(ClientId(ctx), await Body(ctx));
                ctx.Response.StatusCode = registered ? StatusCodes.Status200OK : StatusCodes.Status400BadRequest;
            });
            client.MapPost("/api/v3/logs/post", async ctx => state.Logs.Add(await Body(ctx)));

            client.MapGet("/api/v3/server/poll", ctx => WithUser(ctx, state, user => Task.CompletedTask));
            client.MapGet("/api/v3/versioncontrol/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["VersionControl"])));

            client.MapPost("/api/v3/jobs/foruserid", ctx => WithUser(ctx, state, user =>
                Json(ctx, new JArray(state.JobsOf(user).Select(j => new JObject { ["JobId"] = j["JobId"], ["IsComplete"] = j["IsComplete"], ["AppointmentDate"] = j["AppointmentDate"] })))));
            client.MapPost("/api/v3/jobs/GetByIds", ctx => WithUser(ctx, state, async user =>
            {
                var request = await Body(ctx);
                var ids = request["JobIds"]?.Values<int>().ToList() ?? new List<int>();
                var entries = new List<(string, byte[])>();
                foreach (var job in state.JobsOf(user).Where(j => ids.Contains((int)j["JobId"])))
                {
                    entries.Add(($"{job["JobId"]}.json", Encoding.Unicode.GetBytes(job.ToString(Formatting.None))));
                    if ((bool?)request["IncludeAttachments"] == true)
                        entries.AddRange(state.FilesOf((string)job["JobId"]).Select(f => ($"{job["JobId"]}/{f.Key}", f.Value)));
                }
                await Zip(ctx, entries);
            }));
            client.MapPost("/api/v3/jobs/get", ctx => WithUser(ctx, state, user => Json(ctx, new JArray(state.JobsOf(user)))));
            client.MapPost("/api/v3/jobs/post/{id}", ctx => WithUser(ctx, state, async user =>
            {
                var request = await Body(ctx);
                state.SaveJob(user, (string)ctx.Request.RouteValues["id"], (JObject)request["Data"], (bool?)request["PartialSave"] ?? false);
            }));
            client.MapPost("/api/v3/jobs/imageupload/{id}", ctx => WithUser(ctx, state, async user =>
            {
                var form = await ctx.Request.ReadFormAsync();
                var file = form.Files["file"];
                if (file == null)
                {
                    ctx.Response.StatusCode = StatusCodes.Status400BadRequest;
                    return;
                }
                using var memory = new MemoryStream();
                await file.CopyToAsync(memory);
                var name = state.AddFile((string)ctx.Request.RouteValues["id"], memory.ToArray());
                await Json(ctx, new JObject { ["Filename"] = name });
            }));
            client.MapGet("/api/v3/jobs/attachments/{jobId}", ctx => WithUser(ctx, state, user =>
            {
                var files = state.FilesOf((string)ctx.Request.RouteValues["jobId"]);
                return files.Count == 0 ? Task.CompletedTask : Zip(ctx, files.Select(f => (f.Key, f.Value)));
            }));

            client.MapPost("/api/v3/activity/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["Activities"])));
            client.MapPost("/api/v3/dealership/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["Dealers"])));
            client.MapPost("/api/v3/customer/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["Customers"])));
            client.MapGet("/api/v3/brand/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["Brands"])));
            client.MapGet("/api/v3/opportunitycalculator/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Seed["OpportunityCalculators"])));
            client.MapGet("/api/v3/opportunitycalculator/rollingsales", ctx => WithUser(ctx, state, user => Json(ctx, ForCustomer(ctx, state.Seed["RollingSales"]))));
            client.MapGet("/api/v3/purchasereport/sales", ctx => WithUser(ctx, state, user => Json(ctx, ForCustomer(ctx, state.Seed["PurchaseReportSales"]))));

            client.MapPost("/api/v3/note/get", ctx => WithUser(ctx, state, user => Json(ctx, state.Of("Notes", user))));
            client.MapPost("/api/v3/note/post", ctx => WithUser(ctx, state, async user =>
                state.ReplaceNotes(user, JArray.Parse((string)(await Body(ctx))["Json"]))));
            client.MapPost("/api/v3/notification/get", ctx => WithUser(ctx, state, user =>
                Json(ctx, new JArray(state.Of("Notifications", user).Where(n => !(bool)n["Read"])))));
            client.MapPost("/api/v3/notification/dismiss", ctx => WithUser(ctx, state, async user =>
                state.Dismiss(user, JObject.Parse((string)(await Body(ctx))["Json"]))));
        }

        static string Base(HttpContext ctx) => $"{ctx.Request.Scheme}://{ctx.Request.Host}";

        static string ClientId(HttpContext ctx) => (string)ctx.Request.RouteValues["clientId"];

        static string ApiUrl(HttpContext ctx) => $"{Base(ctx)}/{ClientId(ctx)}";

        static JObject Translation(JToken model) => new JObject
        {
            ["Success"] = model != null,
            ["ErrorMessage"] = model == null ? "No translations" : null,
            ["StatusCode"] = 200,
            ["TranslationJson"] = model?.ToString(Formatting.None)
        };

        static JToken ForCustomer(HttpContext ctx, JToken items)
        {
            int.TryParse(ctx.Request.Query["dealershipid"], out var dealershipId);
            int.TryParse(ctx.Request.Query["customerid"], out var customerId);
            return new JArray(items.Where(i => (int)i["DealershipId"] == dealershipId && (int)i["CustomerId"] == customerId));
        }

        static async Task WithUser(HttpContext ctx, ServerState state, Func<JObject, Task> action)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            var user = header.StartsWith("Bearer ") ? state.UserOfToken(header.Substring(7)) : null;
            if (user == null)
            {
                ctx.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await action(user);
        }

        /// <summary>The request's JSON body, in the encoding its Content-Type names (the app sends UTF-16).</summary>
        static async Task<JObject> Body(HttpContext ctx)
        {
            var charset = ctx.Request.ContentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("charset="))?.Substring(8);
            var encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            using var reader = new StreamReader(ctx.Request.Body, encoding);
            return JObject.Parse(await reader.ReadToEndAsync());
        }

        static Task Json(HttpContext ctx, JToken body, Encoding encoding = null)
        {
            encoding ??= Encoding.UTF8;
            ctx.Response.ContentType = $"application/json; charset={encoding.WebName}";
            var bytes = encoding.GetBytes(body?.ToString(Formatting.None) ?? "null");
            ctx.Response.ContentLength = bytes.Length;
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        static Task Zip(HttpContext ctx, IEnumerable<(string Name, byte[] Data)> entries)
        {
            using var memory = new MemoryStream();
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                foreach (var (name, data) in entries)
                {
                    using var stream = zip.CreateEntry(name).Open();
                    stream.Write(data, 0, data.Length);
                }
            var bytes = memory.ToArray();
            ctx.Response.ContentType = "application/zip";
            ctx.Response.ContentLength = bytes.Length;
            return ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>The sign-in service's plain pages: the web view's script bridge hands back what the user confirms.</summary>
        static Task Page(HttpContext ctx, string page)
        {
            var text = page == "logout.html" ? "<p>Signed out.</p><button>Done</button>" : "<form><input name=\"username\"/><button>Sign in</button></form>";
            ctx.Response.ContentType = "text/html";
            return ctx.Response.WriteAsync($"<html><body>{text}</body></html>");
        }
    }
}
