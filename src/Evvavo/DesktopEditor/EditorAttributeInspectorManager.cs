/*
 * Builds the editor's attribute panel for the current selection. When the selection changes, every
 * open window is hidden, refresh handlers move to the newly selected controllers and the panel is
 * rebuilt. A rebuild destroys the previous panels, keeps only component types present on every
 * selected object, and clones a template panel for each such type. Within a panel, entries from
 * all selected objects are grouped by member name, so one field or button is built per property or
 * method, with its kind picked from the property's type. Panels left without controls are removed.
 * A redraw needs a non-empty _controllers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using DesperateDevs.Utils;
using UnityEngine;
using Evvavo.DesktopEditor.UI;
using Evvavo.DesktopEditor.Tools;
using Evvavo.Models.Data;

namespace Evvavo.DesktopEditor
{
    public class EditorAttributeInspectorManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; later instances leave it unchanged.
        /// </summary>
        public static EditorAttributeInspectorManager Instance;
        
        [SerializeField] private EditorController _editorController = null;
        /// <summary>
        /// Template panel that each component panel is cloned from, under the same parent; it is
        /// never added to _wrappers, so ClearAttributeInspector never destroys it.
        /// </summary>
        [SerializeField] private AttributeInspector WrapperRoot = null;

        /// <summary>
        /// Cloned panels now shown; all of them are destroyed at the start of every redraw.
        /// </summary>
        private readonly HashSet<AttributeInspector> _wrappers = new HashSet<AttributeInspector>();
        private Transform WrapperRootParent => WrapperRoot.transform.parent;

        /// <summary>
        /// Property types shown with a resource field. Matching is by exact type, so a derived type
        /// such as Texture2D is not in the set.
        /// </summary>
        private static readonly HashSet<Type> ResourceTypes = new HashSet<Type>
        {
            typeof(Texture),
            typeof(TextureOnDemand),
            typeof(Sprite),
            typeof(SpriteOnDemand),
            typeof(AudioClip),
            typeof(AudioClipOnDemand),
            typeof(TextAsset),
            typeof(EvvavoVideoClip),
            typeof(VideoOnDemand),
            typeof(GameObject)
        };

        /// <summary>
        /// Selection last drawn; compared by reference in UpdateAttributeInspector and passed to
        /// every field builder.
        /// </summary>
        private List<ObjectController> _controllers;

        private void Awake()
        {
            if (!Instance)
            {
                Instance = this;
            }
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled manager does not rebuild on selection
            // changes.
            _editorController.SelectedObjectsChanged += UpdateDrawAttributeInspector;
        }

        private void OnDisable()
        {
            _editorController.SelectedObjectsChanged -= UpdateDrawAttributeInspector;
        }

        /// <summary>
        /// All windows are hidden first, whatever they were showing, then the panel follows the new
        /// selection.
        /// </summary>
        private void UpdateDrawAttributeInspector(List<ObjectController> selectedObjects)
        {
            foreach (BaseWindow window in BaseWindow.AllWindows)
            {
                window.HideWindow();
            }
            UpdateAttributeInspector(selectedObjects);
        }

        private void UpdateAttributeInspector(List<ObjectController> controllers)
        {
            // The same list instance counts as no change, which also keeps the refresh handlers
            // from being subscribed twice. A list changed in place under the same reference is not
            // redrawn here.
            if (_controllers == controllers)
            {
                return;
            }

            // Handlers come off the old selection before the field is replaced; otherwise a
            // deselected object's refresh would still redraw this panel.
            if (_controllers != null)
            {
                foreach (ObjectController controller in _controllers)
                {
                    if (controller != null)
                    {
                        controller.InspectorRefreshed -= TryRedrawAttributeInspector;
                    }
                }
            }

            _controllers = controllers;

            // An empty or null selection only clears the panels; the redraw path is skipped
            // because GetCommonAttributes reads _controllers[0].
            if (_controllers == null || _controllers.Count == 0)
            {
                ClearAttributeInspector();
                return;
            }

            foreach (ObjectController controller in _controllers)
            {
                if (controller != null)
                {
                    // A refresh from any selected object redraws the whole panel.
                    controller.InspectorRefreshed += TryRedrawAttributeInspector;
                }
            }

            TryRedrawAttributeInspector();
        }

        /// <summary>
        /// Exceptions from the rebuild are logged rather than thrown, so the selection event is not
        /// broken. When the rebuild throws, the late layout pass is not started.
        /// </summary>
        private void TryRedrawAttributeInspector()
        {
            try
            {
                RedrawAttributeInspector();
                StartCoroutine(LateUIRedraw());
            }
            catch (Exception e)
            {
                Debug.LogError($"Can't draw inspector\n{e}");
            }
        }

        private IEnumerator LateUIRedraw()
        {
            // Resumes at the end of the frame, after the fields created this frame have gone
            // through the frame's updates, and rebuilds the layouts under this object once more.
            yield return new WaitForEndOfFrame();
            UiUtils.RebuildLayouts(gameObject, true);
        }

        private void ClearAttributeInspector()
        {
            foreach (AttributeInspector attributeInspector in _wrappers)
            {
                // DestroyImmediate removes the old panels at once, so they are gone before the new
                // panels are created in the same call.
                DestroyImmediate(attributeInspector.gameObject);
            }
            _wrappers.Clear();
        }

        public void RedrawAttributeInspector()
        {
            ClearAttributeInspector();

            Dictionary<Type, InspectorPropertyMethodData> commonAttributes = GetCommonAttributes();
            if (commonAttributes == null || commonAttributes.Count == 0)
            {
                return;
            }

            foreach (KeyValuePair<Type, InspectorPropertyMethodData> componentAttrsPair in commonAttributes)
            {
                // Component types marked Obsolete get no panel at all.
                if (componentAttrsPair.Key.GetCustomAttributes<ObsoleteAttribute>(true).ToArray() is { Length: > 0 })
                {
                    continue;
                }

                AttributeInspector attributeInspector = CreateAttributeInspectorForComponent(componentAttrsPair.Key);
                // The panel is registered before its fields are built, so the next clear destroys
                // it even if a field fails.
                _wrappers.Add(attributeInspector);

                // Entries from different selected objects share a property name, so each group
                // becomes one field for all of them. Example: two selected objects with the same
                // component give two Intensity entries, grouped into one field.
                var groupedPropertyData = componentAttrsPair.Value.InspectorProperties.GroupBy(x => x.PropertyInfo.Name);
                foreach (IGrouping<string, InspectorProperty> propertyGroup in groupedPropertyData)
                {
                    // Each group is tried on its own, so a failing property is logged and the rest
                    // of the panel still builds.
                    try
                    {
                        CreateInspectorProperty(propertyGroup.ToList(), attributeInspector);
                    }
                    catch (Exception e)
                    {
                        InspectorProperty firstProperty = propertyGroup.ToList().FirstOrDefault();
                        string propertyName = $"{firstProperty?.PropertyInfo?.Name ?? "<unknown>"}";
                        string propertyNameUniFormat = $"{firstProperty?.Name ?? string.Empty}";
                        // The log label holds the reflected property name, the group key and the
                        // entry's own Name, with a fallback when the first entry or its info is
                        // missing.
                        string path = '"' + propertyName + '"' + " (" + propertyGroup.Key + "; " + '"' + propertyNameUniFormat + '"' + ")";
                        Debug.LogError($"Can't create property field for {path}\n{e}");
                    }
                }

                // Methods are grouped the same way: one button per method name, built from the
                // entries of all selected objects.
                var groupedMethodData = componentAttrsPair.Value.InspectorMethods.GroupBy(x => x.MethodInfo.Name);
                foreach (IGrouping<string, InspectorMethod> methodGroup in groupedMethodData)
                {
                    try
                    {
                        CreateInspectorMethod(methodGroup.ToList(), attributeInspector);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError($"Can't create method button for \"{methodGroup.Key}\"\n{e}");
                    }
                }

                try
                {
                    // A panel with no child controls is removed, for example when every property
                    // was skipped, failed or had an unhandled type. Destroy is deferred, but the
                    // panel is already out of _wrappers, so a later clear does not touch it again.
                    if (attributeInspector.Body.childCount == 0)
                    {
                        _wrappers.Remove(attributeInspector);
                        Destroy(attributeInspector.gameObject);
                    }
                }
                catch (Exception)
                {
                    //ignore
                }
            }

            // Layouts under the panels' shared parent are rebuilt at once;
            // TryRedrawAttributeInspector adds a second pass at the end of the frame.
            UiUtils.RebuildLayouts(WrapperRootParent);
        }

        /// <summary>
        /// Precondition: _controllers is non-empty. Returns null when the selected objects share no
        /// component type.
        /// </summary>
        private Dictionary<Type, InspectorPropertyMethodData> GetCommonAttributes()
        {
            HashSet<Type> commonComponents = new HashSet<Type>();

            // The set is seeded from the first object and narrowed by each object in turn.
            // Example: A has {Light, Collider} and B has {Light}, so the set ends as {Light}.
            foreach (Type type in _controllers[0].InspectorComponentsTypes)
            {
                commonComponents.Add(type);
            }

            foreach (ObjectController controller in _controllers)
            {
                commonComponents.IntersectWith(controller.InspectorComponentsTypes);
            }

            if (commonComponents.Count == 0)
            {
                return null;
            }

            // Entries from every selected object are kept, so a shared property appears once per
            // object until it is grouped by name.
            List<InspectorProperty> allControllerProperties = new List<InspectorProperty>();
            List<InspectorMethod> allControllerMethods = new List<InspectorMethod>();

            foreach (ObjectController controller in _controllers)
            {
                // Entries of components that the whole selection does not share are dropped here.
                List<InspectorProperty> controllerProperty = controller.InspectorProperties.Values.Where(x => commonComponents.Contains(x.ComponentReference.Type)).ToList();
                List<InspectorMethod> controllerMethods = controller.InspectorMethods.Values.Where(x => commonComponents.Contains(x.ComponentReference.Type)).ToList();

                allControllerProperties.AddRange(controllerProperty);
                allControllerMethods.AddRange(controllerMethods);
            }

            // Each common type maps to its entries from all objects, matched on the exact
            // component type.
            return commonComponents.ToDictionary
            (
                type => type,
                type => new InspectorPropertyMethodData
                {
                    InspectorProperties = allControllerProperties.Where(x => x.ComponentReference.Type == type).ToList(),
                    InspectorMethods = allControllerMethods.Where(x => x.ComponentReference.Type == type).ToList()
                }
            );
        }

        private AttributeInspector CreateAttributeInspectorForComponent(Type componentType)
        {
            AttributeInspector attributeInspector = Instantiate(WrapperRoot, WrapperRootParent);
            // The clone takes the template's active state, so it is switched on explicitly.
            attributeInspector.gameObject.SetActive(true);
            attributeInspector.SetWrapperNameByType(componentType);
            return attributeInspector;
        }

        private void CreateInspectorProperty(List<InspectorProperty> properties, AttributeInspector attributeInspector)
        {
            // The first entry of the group decides the field kind and the attributes read; the
            // other entries are not checked.
            Type propertyType = properties[0].PropertyInfo.PropertyType;

            IEnumerable<EvvavoInspectorRangeAttribute> rangeAttributes = properties[0].PropertyInfo.GetCustomAttributes<EvvavoInspectorRangeAttribute>(true);
            EvvavoInspectorRangeAttribute rangeAttribute = rangeAttributes.FirstOrDefault();

            bool isPropertyObsolete = properties[0].PropertyInfo.GetCustomAttributes<ObsoleteAttribute>(true).ToArray() is { Length: > 0 };
            if (isPropertyObsolete)
            {
                return;
            }
            
            // Order matters: string is tested before the IEnumerable branch, which would otherwise
            // take it. A type that matches no branch gets no field.
            if (propertyType == typeof(bool))
            {
                attributeInspector.AddBoolField(properties, _controllers);
            }
            else if (propertyType == typeof(byte) || propertyType == typeof(sbyte) || propertyType == typeof(short) || propertyType == typeof(ushort) || propertyType == typeof(int) || propertyType == typeof(uint) || propertyType == typeof(long) || propertyType == typeof(ulong) || propertyType == typeof(float)
                     || propertyType == typeof(double) || propertyType == typeof(decimal))
            {
                // A numeric property with a range attribute gets a range field bounded by that
                // attribute's Min and Max; without one, it gets a text field.
                if (rangeAttribute != null)
                {
                    attributeInspector.AddRangeField(properties, _controllers, rangeAttribute.MinValue, rangeAttribute.MaxValue);
                }
                else
                {
                    attributeInspector.AddTextField(properties, _controllers);
                }
            }
            else if (propertyType == typeof(string))
            {
                if (properties[0].PropertyInfo.GetCustomAttribute(typeof(EvvavoTextAreaAttribute), true) != null)
                {
                    attributeInspector.AddTextAreaField(properties, _controllers);
                }
                else
                {
                    attributeInspector.AddTextField(properties, _controllers);
                }
            }
            else if (propertyType == typeof(Vector2) || propertyType == typeof(Vector2Int))
            {
                attributeInspector.AddVector2Field(properties, _controllers);
            }
            else if (propertyType == typeof(Vector3) || propertyType == typeof(Vector3Int))
            {
                attributeInspector.AddVector3Field(properties, _controllers);
            }
            else if (IsResourceType(propertyType))
            {
                attributeInspector.AddResourceField(properties, _controllers);
            }
            else if (propertyType == typeof(Color))
            {
                attributeInspector.AddColorField(properties, _controllers);
            }
            else if (propertyType.ImplementsInterface<IEnumerable>())
            {
                attributeInspector.AddArrayField(properties, _controllers);
            }
            else if (propertyType.BaseType == typeof(Enum))
            {
                attributeInspector.AddEnumField(properties, _controllers);
            }
        }

        private static void CreateInspectorMethod(List<InspectorMethod> methods, AttributeInspector attributeInspector)
        {
            attributeInspector.AddMethodButton(methods);
        }

        private static bool IsResourceType(Type type)
        {
            return ResourceTypes.Contains(type);
        }

        /// <summary>
        /// Per-component pair of entry lists built by GetCommonAttributes.
        /// </summary>
        private class InspectorPropertyMethodData
        {
            public List<InspectorProperty> InspectorProperties;
            public List<InspectorMethod> InspectorMethods;
        }
    }
}
