// Stand-in for the platform's server: serves one project, the object library and the resources from the data folder
// on 127.0.0.1 (port from the editor's settings file), keeps what the editor saves, and takes typed commands on its
// standard input for changes made on the server side, which the editor reads as events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvvavoServer
{
    public static class Program
    {
        private static readonly object Lock = new object();
        private static string _data;
        private static JObject _project;
        private static JArray _library, _resources;
        private static readonly List<JObject> Events = new List<JObject>();
        private static readonly HashSet<int> ChangedBehaviours = new HashSet<int>();
        /// <summary>The bundle file of a created object: its source's.</summary>
        private static readonly Dictionary<string, string> CopiedFiles = new Dictionary<string, string>();
        private static bool _hasUpdates;

        public static int Main(string[] args)
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            string settings = args.Length > 0 ? args[0] : Path.Combine(here, "settings.json");
            _data = args.Length > 1 ? args[1] : Path.Combine(here, "data");
            string host = (string)JObject.Parse(File.ReadAllText(settings))["ApiHost"];
            var uri = new Uri(host);
            if (!IPAddress.IsLoopback(Dns.GetHostAddresses(uri.Host)[0]))
            {
                Console.WriteLine("the server replacement only listens on this machine: " + host);
                return 1;
            }
            _project = JObject.Parse(File.ReadAllText(Path.Combine(_data, "project.json")));
            _library = JArray.Parse(File.ReadAllText(Path.Combine(_data, "library.json")));
            _resources = JArray.Parse(File.ReadAllText(Path.Combine(_data, "resources.json")));
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://{uri.Host}:{uri.Port}/");
            listener.Start();
            Console.WriteLine($"server listening on {uri.Host}:{uri.Port}");
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                lock (Lock) Console.WriteLine(Command(line.Trim().Split(new[] { ' ' }, 4)));
            }
            if (line == null) Thread.Sleep(Timeout.Infinite);
            listener.Stop();
            return 0;
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status = 200;
            object body;
            byte[] file = null;
            try
            {
                string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
                Dictionary<string, string> query = Query(request.Url.Query);
                string input = new StreamReader(request.InputStream).ReadToEnd();
                lock (Lock) body = Route(request.HttpMethod, path, query, input, ref status, ref file);
            }
            catch (Exception e)
            {
                status = 500;
                body = new JObject { ["Error"] = e.Message };
            }
            byte[] bytes = file ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = file != null ? "application/octet-stream" : "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static object Route(string method, string[] path, Dictionary<string, string> q, string input, ref int status, ref byte[] file)
        {
            string route = method + " " + string.Join("/", path.Select(p => int.TryParse(p, out _) ? "N" : p));
            switch (route)
            {
                case "GET objects":
                    string[] roots = q.TryGetValue("rootGuids", out string r) && r.Length > 0 ? r.Split(',') : null;
                    return Page(_library.Where(o => (roots == null || roots.Contains((string)o["RootGuid"])) && ForMobile(o, q)), q);
                case "GET objects/count":
                    return new JObject { ["Count"] = Named(_library.Where(o => (bool?)o["Embedded"] != true && ForMobile(o, q)), q).Count() };
                case "GET resources":
                    return Page(_resources.Where(o => !q.ContainsKey("type") || (string)o["Type"] == q["type"]), q);
                case "GET projects/N":
                    return WithUsedContent(Project(path[1], ref status));
                case "GET projects/N/scenes/N/objects":
                    return Scene(path[1], path[3], ref status)?["SceneObjects"];
                case "PUT projects/N/scenes/N/objects":
                    JObject scene = Scene(path[1], path[3], ref status);
                    if (scene == null) return null;
                    scene["SceneObjects"] = JArray.Parse(input);
                    ChangedBehaviours.Clear();
                    Console.WriteLine($"saved scene {path[3]}: {scene["SceneObjects"].Count()} objects");
                    return new JObject { ["Saved"] = true };
                case "GET projects/N/behaviours":
                    return new JArray(ChangedBehaviours);
                case "GET projects/N/updates":
                    return new JObject { ["HasUpdates"] = _hasUpdates };
                case "GET license":
                    status = 403;
                    return new JObject { ["Error"] = "no licence for this workspace" };
                case "GET events":
                    int after = q.TryGetValue("after", out string a) ? int.Parse(a) : 0;
                    return new JArray(Events.Where(e => (int)e["Id"] > after));
            }
            if (method == "GET" && path.Length == 2 && path[0] == "resources")
            {
                JToken found = _resources.FirstOrDefault(o => (string)o["Guid"] == path[1]);
                if (found == null) status = 404;
                return found;
            }
            if (method == "GET" && path[0] == "files")
            {
                string name = string.Join("/", path);
                string full = Path.GetFullPath(Path.Combine(_data, CopiedFiles.TryGetValue(name, out string source) ? source : name));
                if (full.StartsWith(Path.GetFullPath(_data)) && File.Exists(full))
                {
                    file = File.ReadAllBytes(full);
                    return null;
                }
            }
            status = 404;
            return new JObject { ["Error"] = "not found: " + route };
        }

        private static bool Flag(Dictionary<string, string> q, string key) => q.TryGetValue(key, out string v) && v == "true";

        /// <summary>Filters by name (case-insensitive) and returns one page after the cursor, which is the index of the last item sent.</summary>
        private static JObject Page(IEnumerable<JToken> items, Dictionary<string, string> q)
        {
            var list = Named(items, q).ToList();
            int start = q.TryGetValue("after", out string a) && a.Length > 0 ? int.Parse(a) + 1 : 0;
            int limit = q.TryGetValue("limit", out string l) ? int.Parse(l) : 50;
            var page = list.Skip(start).Take(limit).ToList();
            return new JObject { ["Items"] = new JArray(page), ["EndCursor"] = (start + page.Count - 1).ToString() };
        }

        /// <summary>With "mobile" asked, only the library objects that are mobile-ready.</summary>
        private static bool ForMobile(JToken item, Dictionary<string, string> q) => !Flag(q, "mobile") || (bool?)item["MobileReady"] == true;

        private static IEnumerable<JToken> Named(IEnumerable<JToken> items, Dictionary<string, string> q)
        {
            string filter = q.TryGetValue("filter", out string f) ? f : "";
            return items.Where(o => NameText(o).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static string NameText(JToken item) => item["Name"] is JObject names ? string.Join(" ", names.Values()) : (string)item["Name"];

        private static JObject Project(string id, ref int status)
        {
            if (_project != null && (string)_project["ProjectId"] == id) return _project;
            status = 404;
            return null;
        }

        /// <summary>A copy of the project naming the library objects and resources its scenes use, as the library has them now.</summary>
        private static JObject WithUsedContent(JObject project)
        {
            if (project == null) return null;
            var copy = (JObject)project.DeepClone();
            var used = project.SelectTokens("Scenes[*].SceneObjects[*].IdObject").Select(x => (int)x).ToList();
            string scenes = project["Scenes"].ToString();
            copy["Objects"] = new JArray(_library.Where(o => used.Contains((int)o["Id"])));
            copy["Resources"] = new JArray(_resources.Where(r => scenes.Contains((string)r["Guid"])));
            return copy;
        }

        private static JObject Scene(string project, string id, ref int status)
        {
            var scene = (JObject)Project(project, ref status)?["Scenes"]?.FirstOrDefault(s => (string)s["Id"] == id);
            if (scene == null) status = 404;
            return scene;
        }

        private static Dictionary<string, string> Query(string query)
            => query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");

        private static void Raise(string type, JObject fields)
        {
            fields["Id"] = Events.Count + 1;
            fields["Type"] = type;
            Events.Add(fields);
        }

        private static JToken Item(JArray list, string id) => list.FirstOrDefault(o => (string)o["Id"] == id);

        /// <summary>The scene the editor opens: the project's first.</summary>
        private static JToken OpenScene() => _project?["Scenes"]?.FirstOrDefault();

        /// <summary>A change made on the server side, typed as a line: it changes the data and raises the event the editor reads.</summary>
        private static string Command(string[] w)
        {
            string what = string.Join(" ", w.Take(2));
            switch (what)
            {
                case "remove object" when w.Length > 2 && Item(_library, w[2]) is JToken o:
                    o.Remove();
                    Raise("LibraryObjectsRemoved", new JObject { ["Ids"] = new JArray(int.Parse(w[2])) });
                    return "removed object " + w[2];
                case "rename object" when w.Length > 3 && Item(_library, w[2]) is JToken o:
                    o["Name"] = new JObject { ["en"] = w[3], ["ru"] = w[3] };
                    Raise("LibraryObjectsUpdated", new JObject { ["Objects"] = new JArray(new JObject { ["Id"] = o["Id"], ["Name"] = o["Name"] }) });
                    return $"renamed object {w[2]} to {w[3]}";
                case "update object" when w.Length > 2 && Item(_library, w[2]) is JToken o:
                    _hasUpdates = true;
                    Raise("LibraryObjectsUpdated", new JObject { ["Objects"] = new JArray(new JObject { ["Id"] = o["Id"], ["Name"] = o["Name"] }) });
                    return "updated object " + w[2];
                case "create object" when w.Length > 2:
                    var copy = (JObject)_library.First(x => (bool?)x["Paid"] != true).DeepClone();
                    int newId = _library.Max(x => (int)x["Id"]) + 1;
                    copy["Id"] = newId;
                    string guid = Guid.NewGuid().ToString();
                    CopiedFiles[$"files/bundles/{guid}.json"] = $"files/bundles/{copy["Guid"]}.json";
                    copy["Guid"] = copy["RootGuid"] = guid;
                    string name = string.Join(" ", w.Skip(2));
                    copy["Name"] = new JObject { ["en"] = name, ["ru"] = name };
                    _library.Add(copy);
                    Raise("LibraryItemCreated", new JObject());
                    return "created object " + newId;
                case "remove package" when w.Length > 2:
                    foreach (JToken p in _library.Where(x => x["Packages"].Any(k => (string)k["Id"] == w[2])).ToList()) p.Remove();
                    Raise("LibraryPackagesRemoved", new JObject { ["Ids"] = new JArray(int.Parse(w[2])) });
                    return "removed package " + w[2];
                case "remove resource" when w.Length > 2 && Item(_resources, w[2]) is JToken o:
                    o.Remove();
                    Raise("LibraryResourcesRemoved", new JObject { ["Ids"] = new JArray(int.Parse(w[2])) });
                    return "removed resource " + w[2];
                case "remove project":
                    _project = null;
                    Raise("ProjectRemoved", new JObject());
                    return "removed the project";
                case "remove scene" when OpenScene() is JToken s:
                    s.Remove();
                    Raise("CurrentSceneRemoved", new JObject());
                    return "removed the scene";
                case "change template" when w.Length > 2 && OpenScene() is JToken s:
                    s["Template"] = string.Join(" ", w.Skip(2));
                    Raise("CurrentSceneTemplateChanged", new JObject());
                    return "changed the scene template to " + s["Template"];
                case "change objects" when w.Length > 3 && OpenScene() is JToken s && s["SceneObjects"].FirstOrDefault(x => (string)x["IdInstance"] == w[2]) is JToken o:
                    o["Name"] = w[3];
                    Raise("CurrentSceneObjectsChanged", new JObject());
                    return $"renamed scene object {w[2]} to {w[3]}";
                case "rename scene" when w.Length > 2 && OpenScene() is JToken s:
                    s["Name"] = string.Join(" ", w.Skip(2));
                    Raise("SceneRenamed", new JObject { ["SceneId"] = s["Id"], ["Name"] = s["Name"] });
                    return "renamed the scene to " + s["Name"];
                case "restore scene" when OpenScene() is JToken s:
                    JToken saved = JObject.Parse(File.ReadAllText(Path.Combine(_data, "project.json")))["Scenes"].First(x => (string)x["Id"] == (string)s["Id"]);
                    s["SceneObjects"] = saved["SceneObjects"];
                    Raise("SceneIsBackedUp", new JObject());
                    return "restored the scene from its backup";
                case "change mobile" when _project != null:
                    _project["MobileReady"] = (bool?)_project["MobileReady"] != true;
                    Raise("MobileReadyChanged", new JObject { ["MobileReady"] = _project["MobileReady"] });
                    return "mobile ready: " + _project["MobileReady"];
                case "change config" when _project != null && _project["ProjectConfigurations"].FirstOrDefault() is JToken c:
                    c["DisablePlatformModeSwitching"] = (bool?)c["DisablePlatformModeSwitching"] != true;
                    Raise("ProjectReloaded", new JObject());
                    return "platform mode switching disabled: " + c["DisablePlatformModeSwitching"];
                case "replace objects":
                    _hasUpdates = false;
                    Raise("LibraryItemsReplaced", new JObject());
                    return "replaced the project's objects by their new versions";
                case "change behaviours" when w.Length > 2:
                    foreach (int id in w.Skip(2).SelectMany(x => x.Split(' ')).Select(int.Parse))
                        if (_project?.SelectTokens("Scenes[*].SceneObjects[*].IdObject").Any(x => (int)x == id) == true) ChangedBehaviours.Add(id);
                    return "behaviours changed: " + string.Join(" ", ChangedBehaviours);
            }
            return "commands: remove object ID | rename object ID NAME | update object ID | create object NAME | remove package ID"
                   + " | remove resource ID | remove project | remove scene | change template NAME | change objects ID NAME | rename scene NAME"
                   + " | restore scene | change mobile | change config | replace objects | change behaviours ID... | quit";
        }
    }
}
