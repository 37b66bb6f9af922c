using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evvavo.Data;
using Evvavo.WWW;
using UnityEngine;

namespace Evvavo
{
    /// <summary>The scene's save to the server and its reloads from it.</summary>
    public static partial class Helper
    {
        /// <summary>
        /// Writes the scene's objects (roots in order, each followed by its descendants) to the server; the
        /// pre-save handlers run first. On success ProjectData.OnSave is raised with force, else OnWrongResponce.
        /// </summary>
        public static void SaveSceneObjects(bool force = false)
        {
            ProjectData.OnPreSave?.Invoke();
            List<SpawnInitParams> objects = GameStateData.GetRootObjectsScene().SelectMany(x => x.GetDescendedSpawnInitParams()).ToList();
            API.SaveSceneObjects(ProjectData.ProjectId, ProjectData.SceneId, objects, () =>
            {
                if (ProjectData.CurrentScene != null)
                {
                    ProjectData.CurrentScene.SceneObjects = objects;
                }
                ProjectData.OnSaved(force);
            }, OnWrongResponse);
        }

        /// <summary>Drops unsaved changes: the scene's objects are loaded again as the server holds them.</summary>
        public static void ReloadScene() => ReloadSceneObjects(false, null);

        /// <summary>As ReloadScene, and the library objects and resources are loaded again too.</summary>
        public static void ForceReloadScene() => ReloadSceneObjects(true, null);

        public static IEnumerator ReloadSceneObjectsCoroutine(Action onDone)
        {
            bool done = false;
            ReloadSceneObjects(false, () => done = true);
            while (!done)
            {
                yield return null;
            }
            onDone?.Invoke();
        }

        /// <summary>Loads the project again from the server (its scenes and settings) and then its current scene.</summary>
        public static void RestartProject()
        {
            API.GetProject(ProjectData.ProjectId, project =>
            {
                ProjectData.ProjectStructure = project;
                if (ProjectData.CurrentScene == null && project.Scenes.Count > 0)
                {
                    ProjectData.SceneId = project.Scenes[0].Id;
                }
                Load(true, null);
            }, OnWrongResponse);
        }

        private static void ReloadSceneObjects(bool all, Action onDone)
        {
            API.GetSceneObjects(ProjectData.ProjectId, ProjectData.SceneId, objects =>
            {
                if (ProjectData.CurrentScene != null)
                {
                    ProjectData.CurrentScene.SceneObjects = objects;
                }
                Load(all, onDone);
            }, error =>
            {
                OnWrongResponse(error);
                onDone?.Invoke();
            });
        }

        private static void Load(bool all, Action onDone)
        {
            if (all)
            {
                GameStateData.ClearAllData();
            }
            else
            {
                GameStateData.ClearObjects();
            }
            LoaderAdapter.LoadSceneObjects(() =>
            {
                ProjectData.ObjectsAreChanged = false;
                onDone?.Invoke();
            });
        }
    }
}
