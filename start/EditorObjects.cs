// The start: the editor scene's objects outside the panels: the editor object with its managers, the editor camera
// with its tools and the transform gizmo, the spawn point, and the platform's service objects.
using System.Collections.Generic;
using DesktopEditor.Scripts.EditorUI;
using Evvavo.DesktopEditor;
using Evvavo.DesktopEditor.Tools;
using Evvavo.DesktopEditor.UI;
using Evvavo.Multiplayer;
using RuntimeGizmos;
using RuntimeSceneGizmo;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

namespace Evvavo.Start
{
    internal static class EditorObjects
    {
        internal static void Build(List<GameObject> roots)
        {
            // The sprites the code loads from the project's Resources folders (blank placeholders for the missing art).
            foreach (string path in new[] { "cube", "scene-icon", "Icons/WarningTooltipIcon" })
                Resources.Register(path, UiKit.Blank(path));
            roots.Add(Services());
            roots.Add(Editor());
            roots.Add(EditorCamera());
        }

        /// <summary>The platform's objects every scene of the editor has.</summary>
        private static GameObject Services()
        {
            var services = new GameObject("Platform");
            services.SetActive(false);
            services.AddComponent<ProjectDataListener>();
            services.AddComponent<PlayerAnchorManager>();
            services.AddComponent<HighlightPlusManager>();
            services.AddComponent<WorldDescriptor>().Name = "Empty template";
            services.AddComponent<UnityTransport>();
            services.AddComponent<EvvavoNetworkManager>();
            Transform spawnPoint = new GameObject("SpawnPoint").transform;
            spawnPoint.SetParent(services.transform, false);
            services.AddComponent<GameObjects>().SpawnPoint = spawnPoint;
            return services;
        }

        /// <summary>The editor object: EditorController and every manager it fetches from its own object.</summary>
        private static GameObject Editor()
        {
            var editor = new GameObject("Editor");
            editor.SetActive(false);
            var controller = editor.AddComponent<EditorController>();
            editor.AddComponent<EditorUIConnectionsManager>();
            editor.AddComponent<EditorHighlightManager>();
            editor.AddComponent<EditorProjectionToolManager>();
            editor.AddComponent<EditorObjectsManager>();
            editor.AddComponent<EditorLibraryManager>();
            editor.AddComponent<EditorAttributeInspectorManager>();
            editor.AddComponent<ApplicationTitleWatcher>();
            var input = editor.GetComponent<EditorInputManager>();
            Player.SetField(input, "_editorController", controller);
            var hotkeys = editor.GetComponent<EditorHotkeyManager>();
            hotkeys.EditorController = controller;
            hotkeys.EditorInputManager = input;
            editor.GetComponent<EditorUIManager>().EditorInputManager = input;

            var placer = new GameObject("ObjectPlacer").AddComponent<ObjectPlacing>();
            placer.transform.SetParent(editor.transform, false);
            placer.Controller = controller;
            var spawn = editor.GetComponent<EditorSpawnManager>();
            spawn.ObjectPlacer = placer;
            spawn.SpawnPointPrefab = SpawnPointPrefab(editor.transform);

            EditorScene.EditorUI = new GameObject("DesktopEditorUI").transform;
            EditorScene.EditorUI.SetParent(editor.transform, false);

            // The box drawn while dragging a selection in the view.
            Canvas boxCanvas = UiKit.Canvas("SelectionBoxCanvas", 5);
            boxCanvas.gameObject.SetActive(true);
            boxCanvas.transform.SetParent(EditorScene.EditorUI, false);
            RectTransform box = UiKit.Rect(boxCanvas.transform, "SelectionBox", Vector2.zero, Vector2.zero, Vector2.zero);
            UiKit.Image(box, new Color(0.5f, 0.7f, 1f, 0.3f)).raycastTarget = false;
            Player.SetField(boxCanvas.gameObject.AddComponent<BoxSelector>(), "_selectionBox", box);

            // The scene gizmo in the view's top right corner.
            Canvas canvas = UiKit.Canvas("ProjectionToolCanvas", 10);
            canvas.gameObject.SetActive(true);
            canvas.transform.SetParent(editor.transform, false);
            RectTransform tool = UiKit.Rect(canvas.transform, "CameraProjectionTool", Vector2.one, new Vector2(-320f, -60f), new Vector2(100f, 100f));
            UiKit.Image(tool, new Color(1f, 1f, 1f, 0.2f));
            tool.gameObject.AddComponent<ProjectionTool>();
            tool.gameObject.AddComponent<PointerHandler>().Hover = PointerHandler.Pointer.Pointer;
            return editor;
        }

        /// <summary>What placing a library object drags under the mouse: a spawn point showing a box until the chosen object's copy is put under it.</summary>
        private static GameObject SpawnPointPrefab(Transform holder)
        {
            // Kept under a hidden holder, so that the prefab sleeps while what Instantiate makes of it is awake.
            var hidden = new GameObject("Prefabs");
            hidden.SetActive(false);
            hidden.transform.SetParent(holder, false);
            GameObject prefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
            prefab.name = "SpawnPointPrefab";
            Object.Destroy(prefab.GetComponent<Collider>());
            prefab.transform.SetParent(hidden.transform, false);
            var spawnPoint = prefab.AddComponent<ObjectSpawnPointOverride>();
            Player.SetField(spawnPoint, "_viewRoot", prefab.GetComponent<Renderer>());
            return prefab;
        }

        /// <summary>The editor camera with its tools (assets in a project, made here) and the transform gizmo.</summary>
        private static GameObject EditorCamera()
        {
            var go = new GameObject("EditorCamera");
            go.SetActive(false);
            go.tag = "MainCamera";
            go.transform.position = new Vector3(0f, 1.6f, -4f);
            var camera = go.AddComponent<Camera>();
            var cameraController = go.AddComponent<EditorCameraController>();
            cameraController.Camera = camera;
            Player.SetField(cameraController, "_focusOnObjectTool", ScriptableObject.CreateInstance<FocusOnObjectTool>());
            Player.SetField(cameraController, "_magnifierTool", ScriptableObject.CreateInstance<MagnifierTool>());
            Player.SetField(cameraController, "_handTool", ScriptableObject.CreateInstance<HandTool>());
            Player.SetField(cameraController, "_rotateTool", ScriptableObject.CreateInstance<RotateTool>());
            var moveTool = ScriptableObject.CreateInstance<MoveTool>();
            foreach (var (field, value) in new[] { ("Speed", 0.005f), ("MaxSpeed", 0.5f), ("Acceleration", 0.005f), ("ShiftMultiplier", 3f) })
                Player.SetField(moveTool, field, value);
            Player.SetField(cameraController, "_moveTool", moveTool);
            go.AddComponent<TransformGizmo>();
            return go;
        }

        internal static void Join()
        {
            var controller = EditorScene.Find<EditorController>();
            Player.SetField(EditorScene.Find<EditorCameraController>(), "_editorController", controller);
            Player.SetField(controller.GetComponent<EditorGizmoManager>(), "_transformGizmoOriginal", EditorScene.Find<TransformGizmo>());
            controller.LogConsole = EditorScene.Find<LogConsole>();
            var connections = controller.GetComponent<EditorUIConnectionsManager>();
            Player.SetField(connections, "_toolsSpaceGroup", EditorScene.Find<ToolsSpaceGroup>());
            Player.SetField(connections, "_toolsPivotGroup", EditorScene.Find<ToolsPivotGroup>());
            var ui = controller.GetComponent<EditorUIManager>();
            ui.DesktopEditorUI = EditorScene.EditorUI.gameObject;
            ui.FullNameLabel = EditorScene.Find<FullNameLabel>();
            ui.VrCanvas = EditorScene.Find<VrCanvasView>()?.gameObject;
        }
    }
}
