// The start: the editor scene's objects outside the UI: the platform's services and the scene's well-known objects.
using System.Collections.Generic;
using UnityEngine;

namespace Evvavo.Start
{
    internal static class EditorObjects
    {
        internal static void Build(List<GameObject> roots)
        {
            var listener = new GameObject("ProjectDataListener");
            listener.SetActive(false);
            listener.AddComponent<ProjectDataListener>();
            roots.Add(listener);
            var gameObjects = new GameObject("GameObjects");
            gameObjects.SetActive(false);
            Transform spawnPoint = new GameObject("SpawnPoint").transform;
            spawnPoint.SetParent(gameObjects.transform, false);
            gameObjects.AddComponent<GameObjects>().SpawnPoint = spawnPoint;
            roots.Add(gameObjects);
        }

        internal static void Join()
        {
        }
    }
}
