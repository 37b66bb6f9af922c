/*
 * Loads projects and library objects from the class's shared test server through LoaderAdapter and
 * checks what the Spawner places in the scene. Loading goes on over frames, so RunWhileLoading
 * runs frames until LoaderAdapter.IsLoadingProcess clears, at most 20 of them. The constructor
 * clears game state and the player before each test, and Get finds scene objects by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvavo;
using Evvavo.Data;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class Spawn : IClassFixture<ServerFixture>
    {
        public Spawn()
        {
            GameStateData.ClearAllData();
            Player.Reset();
        }

        private static void RunWhileLoading()
        {
            // The loop stops after 20 frames even if loading is still going on; later asserts then
            // see a partly loaded scene.
            for (int i = 0; i < 20 && LoaderAdapter.IsLoadingProcess; i++) Player.Frame();
        }

        private static ObjectController Get(int id) => GameStateData.GetObjectControllerInSceneById(id);

        [Fact]
        public void SceneFromTheServerSpawnsWithItsHierarchy()
        {
            var events = new List<string>();
            var progress = new List<float>();
            // The handlers are kept in variables so the very same delegates can be removed in
            // finally; otherwise these static events would keep adding to this test's lists during
            // later tests.
            Action objects = () => events.Add("objects"), spawned = () => events.Add("spawned"), scene = () => events.Add("scene");
            ProjectData.ObjectsLoaded += objects;
            ProjectData.ObjectInitialSpawnProcessCompleted += spawned;
            ProjectData.SceneLoaded += scene;
            LoaderAdapter.OnLoadingUpdate = progress.Add;
            try
            {
                LoaderAdapter.LoadProject(1);
                RunWhileLoading();
            }
            finally
            {
                ProjectData.ObjectsLoaded -= objects;
                ProjectData.ObjectInitialSpawnProcessCompleted -= spawned;
                ProjectData.SceneLoaded -= scene;
                LoaderAdapter.OnLoadingUpdate = null;
            }

            // The events must come in this order: objects loaded, initial spawn done, scene
            // loaded. The last progress report must be 1.
            Assert.Equal(new[] { "objects", "spawned", "scene" }, events);
            Assert.Equal(1f, progress.Last());
            Assert.Equal("Main hall", ProjectData.CurrentScene.Name);
            Assert.True(ProjectData.IsDesktopEditor);
            // Index is an object's place among the roots: Floor 0 to Picture 3.
            Assert.Equal(new[] { "Floor 0", "Table 1", "Chair 2", "Picture 3" }, GameStateData.GetRootObjectsScene().Select(x => $"{x.Name} {x.Index}"));
            // Object 3 hangs under object 2 at world (0, 0.8, 3); object 5 hangs under object 4 at
            // (1.5, 0.5, 3) with local scale 0.3.
            Assert.Equal(2, Get(3).Parent.Id);
            Assert.Equal(new Vector3(0f, 0.8f, 3f), Get(3).transform.position);
            Assert.Same(Get(4).transform, Get(5).transform.parent);
            Assert.Equal(new Vector3(1.5f, 0.5f, 3f), Get(5).transform.position);
            Assert.Equal(Vector3.one * 0.3f, Get(5).transform.localScale);
            Assert.Equal("Oak table", Get(2).InspectorProperties["SampleFurniture_0__Label"].Data.PropertyValue.Value);
            Assert.NotNull(Get(2).transform.Find("Top"));

            const string wood = "5e5f0000-0000-4000-8000-000000000001";
            var texture = (Texture2D)GameStateData.GetResource(wood).Value;
            // The resource comes in as a 64x32 texture, and object 6's sprite property refers to
            // it by the same guid.
            Assert.Equal((64, 32), (texture.width, texture.height));
            Assert.Equal(wood, Get(6).InspectorProperties["EvvavoImage_d7a101f7__Sprite"].Data.PropertyValue.ResourceGuid);

            // The same project and scene are loaded again; the extra frame lets objects destroyed
            // during the reload go, so ids 1 to 6 must each appear exactly once.
            LoaderAdapter.LoadProject(ProjectData.ProjectId, ProjectData.SceneId);
            RunWhileLoading();
            Player.Frame();
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, UnityEngine.Object.FindObjectsOfType<ObjectController>().Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public void PaidObjectIsLockedInTheStarterEditionAndAnUnloadedOneIsNotSpawned()
        {
            UnityWebRequest request = UnityWebRequest.Get(Settings.Instance.ApiHost + "/objects?limit=50");
            request.SendWebRequest();
            Player.Frame();
            // The answer is read after a single frame, and its Items array becomes the library
            // list.
            List<PrefabObject> library = Newtonsoft.Json.Linq.JObject.Parse(request.downloadHandler.text)["Items"].ToObject<List<PrefabObject>>();
            // Only objects 1 and 6 are loaded, so object 2 is left out on purpose for the last
            // check.
            LoaderAdapter.LoadPrefabObjects(library.Where(x => x.Id == 1 || x.Id == 6).ToList());
            RunWhileLoading();

            // ObjectIsLocked is asked by IdServer: the instance of object 6 gets 60 and is locked,
            // while the instance of object 1 gets 10 and is not.
            ObjectController robot = Spawner.Instance.SpawnAsset(new SpawnInitParams { IdObject = 6, IdInstance = 1, IdServer = 60 });
            Spawner.Instance.SpawnAsset(new SpawnInitParams { IdObject = 1, IdInstance = 2, IdServer = 10 });
            // The waypoints must come back as a list of three; any other type counts as 0 and
            // fails.
            Assert.Equal(3, robot.InspectorProperties["SampleRobot_0__Waypoints"].Data.PropertyValue.GetPropertyRealValue() is List<object> l ? l.Count : 0);
            Assert.True(GameStateData.ObjectIsLocked(60));
            Assert.False(GameStateData.ObjectIsLocked(10));

            // Object 2 was never loaded, so SpawnAsset returns null and the scene keeps its two
            // objects.
            Assert.Null(Spawner.Instance.SpawnAsset(new SpawnInitParams { IdObject = 2, IdInstance = 3 }));
            Assert.Equal(2, GameStateData.GetObjectsInScene().Count);
        }
    }
}
