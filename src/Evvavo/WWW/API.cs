using System;
using System.Collections.Generic;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WanzyeeStudio.Json;

namespace Evvavo.WWW
{
    /// <summary>The platform server's calls, at Settings.ApiHost; answers come to the callbacks on the main thread.</summary>
    public static class API
    {
        private static readonly JsonConverter[] Converters = { new ColorConverter(), new Vector2Converter(), new Vector3Converter() };

        private static void Send(string path, Action<JToken> onAnswer, Action<string> onError = null, string method = "GET", string body = null)
        {
            var request = new Request(Settings.Instance.ApiHost + path, method, body);
            request.OnFinish += response => onAnswer(JToken.Parse(response.Text));
            if (onError != null)
            {
                request.OnError += onError;
            }
        }

        private static string E(string value) => Uri.EscapeDataString(value ?? "");

        /// <summary>One page of the library after the cursor; a plain library page (no root guids) keeps its cursor in PrefabObject.EndCursor.</summary>
        public static void GetLibraryObjects(string filter, bool mobileReady, Action<List<PrefabObject>> callback, int limit = 50,
            string after = null, string[] rootGuids = null)
        {
            string roots = rootGuids == null ? "" : "&rootGuids=" + E(string.Join(",", rootGuids));
            Send($"/objects?filter={E(filter)}&mobile={(mobileReady ? "true" : "false")}&limit={limit}&after={E(after)}{roots}", json =>
            {
                if (rootGuids == null)
                {
                    PrefabObject.EndCursor = (string)json["EndCursor"];
                }
                callback(json["Items"].ToObject<List<PrefabObject>>());
            });
        }

        /// <summary>How many tiles the object library lists with the filter it shows: its library objects but the embedded ones.</summary>
        public static void GetLibraryObjectsCount(Action<int> callback)
        {
            var library = UnityEngine.Object.FindObjectOfType<DesktopEditor.EditorObjectLibraryManager>();
            string filter = library ? library.ObjectFilter.text : "";
            Send($"/objects/count?filter={E(filter)}&mobile={(DesktopEditor.EditorController.IsMobileReadyProject ? "true" : "false")}",
                json => callback((int)json["Count"]));
        }

        public static void GetResources(string filter, int limit, string after, ResourceRequestType type,
            Action<List<ResourceDto>> callback, Action<string> endCursorCallback)
        {
            string kind = type switch
            {
                ResourceRequestType.Image => "image",
                ResourceRequestType.Model => "model",
                ResourceRequestType.Audio => "audio",
                ResourceRequestType.Video => "video",
                _ => "text",
            };
            Send($"/resources?type={kind}&filter={E(filter)}&limit={limit}&after={E(after)}", json =>
            {
                endCursorCallback?.Invoke((string)json["EndCursor"]);
                callback(json["Items"].ToObject<List<ResourceDto>>());
            });
        }

        /// <summary>A resource the server does not have comes back empty (no Guid).</summary>
        public static void GetResourceByGuid(string guid, Action<ResourceDto> callback)
            => Send("/resources/" + E(guid), json => callback(json.ToObject<ResourceDto>()), _ => callback(new ResourceDto()));

        /// <summary>Ids of the scene's library objects whose behaviours changed since the scene was saved.</summary>
        public static void GetObjectsBehaviours(Action<List<int>> callback)
            => Send($"/projects/{ProjectData.ProjectId}/behaviours", json => callback(json.ToObject<List<int>>()));

        public static void IsProjectObjectsHasUpdates(int projectId, int workspaceId, Action<bool> callback, Action<string> onError)
            => Send($"/projects/{projectId}/updates?workspace_id={workspaceId}", json => callback((bool)json["HasUpdates"]), onError);

        internal static void GetProject(int projectId, Action<ProjectStructure> callback, Action<string> onError)
            => Send($"/projects/{projectId}", json => callback(json.ToObject<ProjectStructure>()), onError);

        internal static void GetSceneObjects(int projectId, int sceneId, Action<List<SpawnInitParams>> callback, Action<string> onError)
            => Send($"/projects/{projectId}/scenes/{sceneId}/objects", json => callback(json.ToObject<List<SpawnInitParams>>()), onError);

        internal static void SaveSceneObjects(int projectId, int sceneId, List<SpawnInitParams> objects, Action onSaved, Action<string> onError)
            => Send($"/projects/{projectId}/scenes/{sceneId}/objects", _ => onSaved(), onError, "PUT",
                JsonConvert.SerializeObject(objects, Converters));

        /// <summary>Asks for the workspace's licence: valid only when the server grants it.</summary>
        internal static void CheckLicence(Action<bool> callback)
            => Send("/license", json => callback((bool?)json["Valid"] == true), _ => callback(false));

        /// <summary>The server-side changes after the given event id.</summary>
        internal static void GetEvents(int after, Action<JArray> callback, Action<string> onError)
            => Send($"/events?after={after}", json => callback((JArray)json), onError);
    }
}
