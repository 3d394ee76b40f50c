// Stand-in backend's state: seeded from seed.json, changed by what the app posts, kept for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ActivityManager.Server
{
    public class ServerState
    {
        readonly object _lock = new object();
        readonly Dictionary<string, JObject> _tokens = new Dictionary<string, JObject>();
        readonly Dictionary<string, Dictionary<string, byte[]>> _files = new Dictionary<string, Dictionary<string, byte[]>>();

        public JObject Seed { get; }
        public List<JObject> Logs { get; } = new List<JObject>();

        public ServerState(JObject seed)
        {
            Seed = seed;
            // Jobs are seeded a number of days from today
            foreach (JObject job in Seed["Jobs"])
            {
                var date = DateTime.UtcNow.Date.AddDays((int)job["AppointmentDayOffset"]);
                job.Remove("AppointmentDayOffset");
                job["AppointmentDate"] = date;
                job["DueDate"] = date;
            }
        }

        static string WithServer(string text, string server) => text.Replace("{server}", server);

        public JToken Clients(string server) => JArray.Parse(WithServer(Seed["Clients"].ToString(), server));

        JObject Client(string clientIdOrName) =>
            Seed["Clients"].Cast<JObject>().FirstOrDefault(c => (string)c["ClientId"] == clientIdOrName || (string)c["ClientName"] == clientIdOrName);

        public JToken Configuration(string clientId, string server)
        {
            var configuration = Seed["Configurations"][clientId];
            if (configuration == null)
                return new JObject { ["Success"] = false, ["ErrorMessage"] = "Unknown client" };
            var result = JObject.Parse(WithServer(configuration.ToString(), server));
            result["Success"] = true;
            result["ClientId"] = clientId;
            return result;
        }

        public JToken Translations(string kind) => Seed["Translations"][kind];

        public JObject Login(string clientName, string username, string password, bool external, string apiUrl)
        {
            var client = Client(clientName);
            JObject user;
            lock (_lock)
                user = Seed["Users"].Cast<JObject>().FirstOrDefault(u => (string)u["Client"] == (string)client?["ClientName"]
                    && string.Equals((string)u["Username"], username, StringComparison.OrdinalIgnoreCase));
            if (client == null || user == null || (!external && (string)user["Password"] != password))
                return new JObject { ["Success"] = false, ["ErrorMessage"] = "invalid_grant", ["StatusCode"] = 400 };

            var token = Guid.NewGuid().ToString("N");
            lock (_lock)
                _tokens[token] = user;
            var clientName2 = (string)client["ClientName"];
            return new JObject
            {
                ["Success"] = true,
                ["StatusCode"] = 200,
                ["AccessToken"] = token,
                ["UserName"] = user["Username"],
                ["UserId"] = user["UserId"].ToString(),
                ["Forename"] = user["Forename"],
                ["Surname"] = user["Surname"],
                ["Roles"] = new JArray(user["Roles"].Values<string>().Select(r => $"{clientName2}_{r}")),
                ["Claims"] = new JArray(user["Roles"].Values<string>().Select(r => new JObject { ["Type"] = $"{clientName2}_{r}", ["Value"] = "true" })),
                ["ClientBaseUrl"] = apiUrl,
                ["ClientConfigurationUrl"] = $"{apiUrl}/Content/ClientConfiguration/v2/{client["ClientId"]}.zip"
            };
        }

        public bool Register(string clientId, JObject request)
        {
            var email = (string)request["EmailAddress"];
            lock (_lock)
            {
                var users = (JArray)Seed["Users"];
                if (string.IsNullOrEmpty(email) || users.Any(u => string.Equals((string)u["Username"], email, StringComparison.OrdinalIgnoreCase)))
                    return false;
                users.Add(new JObject
                {
                    ["Client"] = Client(clientId)?["ClientName"],
                    ["Username"] = email,
                    ["Password"] = request["Password"],
                    ["UserId"] = users.Max(u => (int)u["UserId"]) + 1,
                    ["Forename"] = request["Forename"],
                    ["Surname"] = request["Surname"],
                    ["Roles"] = new JArray()
                });
            }
            return true;
        }

        public JObject UserOfToken(string token)
        {
            lock (_lock)
                return _tokens.TryGetValue(token, out var user) ? user : null;
        }

        public List<JObject> JobsOf(JObject user)
        {
            lock (_lock)
                return Seed["Jobs"].Cast<JObject>().Where(j => (int)j["UserId"] == (int)user["UserId"]).ToList();
        }

        /// <summary>A posted job replaces the stored one (by job id or offline id); a new one gets the next job id.</summary>
        public void SaveJob(JObject user, string id, JObject data, bool partialSave)
        {
            lock (_lock)
            {
                var jobs = (JArray)Seed["Jobs"];
                var existing = jobs.Cast<JObject>().FirstOrDefault(j => j["JobId"].ToString() == id
                    || (j["OfflineAppointmentId"]?.Type == JTokenType.String && (string)j["OfflineAppointmentId"] == id));
                if (existing != null)
                    existing.Remove();
                if ((int?)data["JobId"] is null or 0)
                    data["JobId"] = jobs.Count == 0 ? 1 : jobs.Max(j => (int)j["JobId"]) + 1;
                data = (JObject)Plain(data);
                data["UserId"] = user["UserId"];
                data["IsSynced"] = !partialSave && (bool?)data["IsComplete"] == true;
                jobs.Add(data);
                if (int.TryParse(id, out _) == false && _files.Remove(id, out var files))
                    _files[data["JobId"].ToString()] = files;
            }
        }

        /// <summary>The app sends answers as validatable values ({ Value, Validations, ... }); the server keeps their plain values.</summary>
        static JToken Plain(JToken token)
        {
            if (token is JObject obj)
            {
                if (obj.ContainsKey("Value") && obj.ContainsKey("Validations"))
                    return Plain(obj["Value"]);
                if (obj.ContainsKey("$values"))
                    return Plain(obj["$values"]);
                var result = new JObject();
                foreach (var property in obj.Properties().Where(p => p.Name != "$type"))
                    result[property.Name] = Plain(property.Value);
                return result;
            }
            if (token is JArray array)
                return new JArray(array.Select(Plain));
            return token.DeepClone();
        }

        public string AddFile(string jobId, byte[] data)
        {
            var name = $"{Guid.NewGuid():N}.jpg";
            lock (_lock)
            {
                if (!_files.TryGetValue(jobId, out var files))
                    _files[jobId] = files = new Dictionary<string, byte[]>();
                files[name] = data;
            }
            return name;
        }

        public Dictionary<string, byte[]> FilesOf(string jobId)
        {
            lock (_lock)
                return _files.TryGetValue(jobId, out var files) ? new Dictionary<string, byte[]>(files) : new Dictionary<string, byte[]>();
        }

        public JArray Of(string list, JObject user)
        {
            lock (_lock)
                return new JArray(Seed[list].Where(n => (int)n["UserId"] == (int)user["UserId"]));
        }

        /// <summary>The posted list replaces the user's notes.</summary>
        public void ReplaceNotes(JObject user, JArray notes)
        {
            lock (_lock)
            {
                var all = (JArray)Seed["Notes"];
                foreach (var note in all.Where(n => (int)n["UserId"] == (int)user["UserId"]).ToList())
                    note.Remove();
                foreach (JObject note in notes)
                {
                    note["UserId"] = user["UserId"];
                    all.Add(note);
                }
            }
        }

        public void Dismiss(JObject user, JObject notification)
        {
            lock (_lock)
                foreach (var stored in Seed["Notifications"].Where(n => (string)n["NotificationId"] == (string)notification["NotificationId"] && (int)n["UserId"] == (int)user["UserId"]))
                    stored["Read"] = true;
        }
    }
}
