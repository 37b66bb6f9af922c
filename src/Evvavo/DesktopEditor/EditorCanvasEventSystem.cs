/*
 * Answers whether the pointer is over UI, counting world-space canvases as not UI. The world-space
 * test reads the last raycast from a EvvavoStandaloneInputModule, which CheckInputModule installs
 * when needed. It caches, by instance id, whether a hit object's Graphic belongs to a world-space
 * canvas. Both caches are static, so every instance shares them, and disabling any instance clears
 * them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evvavo.DesktopEditor
{
    public class EditorCanvasEventSystem : MonoBehaviour
    {
        /// <summary>
        /// Compared with the event system's current module on each call, so a replaced or destroyed
        /// module is looked up again.
        /// </summary>
        private static EvvavoStandaloneInputModule _evvavoStandaloneInputModule;

        /// <summary>
        /// Ids of hit objects on a world-space canvas; the other set holds those on other render
        /// modes. Objects without a Graphic or canvas go in neither and are checked again every
        /// time.
        /// </summary>
        private static HashSet<int> _worldSpaceCanvasCache = new HashSet<int>();
        private static HashSet<int> _overlayCanvasCache = new HashSet<int>();
        
        /// <summary>
        /// The order matters: the world-space test uses EventSystem.current, which the first
        /// operand ensures exists. Over a screen-space panel the result is true; over a world-space
        /// label it is false.
        /// </summary>
        public static bool IsPointerOverUI => EventSystem.current && EventSystem.current.IsPointerOverGameObject() && !IsPointerOverWorldSpaceUI();
        public static bool IsPointerOverWorldSpaceUI()
        {
            // False while the module has no pointer data.
            if (!CheckInputModule() || !_evvavoStandaloneInputModule.TryGetPointerData(out PointerEventData eventData))
            {
                return false;
            }

            GameObject targetGameObject = eventData.pointerCurrentRaycast.gameObject;

            if (!targetGameObject) return false;

            int instanceId = targetGameObject.GetInstanceID();

            bool isWorldSpaceUI = false;

            if (_worldSpaceCanvasCache.Contains(instanceId)) return true;
            if (_overlayCanvasCache.Contains(instanceId)) return false;

            // The render mode is read from the canvas the Graphic belongs to; a hit object without
            // a Graphic counts as not world-space.
            if (targetGameObject.TryGetComponent<Graphic>(out Graphic currentGraphic) && currentGraphic.canvas)
            {
                isWorldSpaceUI = currentGraphic.canvas.renderMode == RenderMode.WorldSpace;

                if (isWorldSpaceUI)
                {
                    _worldSpaceCanvasCache.Add(instanceId);
                }
                else
                {
                    _overlayCanvasCache.Add(instanceId);
                }
            }

            return isWorldSpaceUI;
        }

        private static bool CheckInputModule()
        {
            // Requires EventSystem.current. Any other current module is disabled, and a
            // EvvavoStandaloneInputModule is added to the EventSystem object in its place.
            if (!_evvavoStandaloneInputModule || _evvavoStandaloneInputModule != EventSystem.current.currentInputModule)
            {
                if (!(EventSystem.current.currentInputModule is EvvavoStandaloneInputModule))
                {
                    EventSystem.current.currentInputModule.enabled = false;
                    // One added before the event system switched to it is used again.
                    _evvavoStandaloneInputModule = EventSystem.current.gameObject.GetComponent<EvvavoStandaloneInputModule>();
                    if (!_evvavoStandaloneInputModule)
                    {
                        _evvavoStandaloneInputModule = EventSystem.current.gameObject.AddComponent<EvvavoStandaloneInputModule>();
                    }
                    _evvavoStandaloneInputModule.UpdateModule();

                    return _evvavoStandaloneInputModule;
                }

                // The current module already has the right type, so it becomes the cached one.
                _evvavoStandaloneInputModule = (EvvavoStandaloneInputModule) EventSystem.current.currentInputModule;
            }

            return _evvavoStandaloneInputModule;
        }

        /// <summary>
        /// After re-enabling, every object's render mode is read afresh.
        /// </summary>
        private void OnDisable()
        {
            _worldSpaceCanvasCache.Clear();
            _overlayCanvasCache.Clear();
        }
    }
}
