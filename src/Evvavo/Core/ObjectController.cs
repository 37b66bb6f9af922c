/*
 * Ties one GameObject to a scene object. Create gives it ids, a name and flags, registers it in
 * GameStateData, places it in the tree through SetParent, collects its inspector members with
 * RefreshInspector and then applies the stored property values. SetParent and Delete keep the
 * sibling lists and each Index in step with the Unity transform order. Each property value is kept
 * in two forms: its stored form in the InspectorProperty data, and its converted form (from
 * ConvertValue) on the component. Resource values are stored as guids, resolved through
 * GameStateData and fetched on demand by LoadResources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evvavo.Commands;
using Evvavo.Data;
using Evvavo.Data.ServerData;
using Evvavo.Models.Data;
using Evvavo.WWW;
using UnityEngine;

namespace Evvavo
{
    /// <summary>
    /// A scene object: its id and name, its place in the scene's tree, its editor flags and the
    /// inspector members of its components.
    /// </summary>
    public class ObjectController : MonoBehaviour
    {
        /// <summary>
        /// The direct children in sibling order; Children returns a copy, so callers cannot change
        /// this list.
        /// </summary>
        private readonly List<ObjectController> _children = new List<ObjectController>();
        private string _name;
        private I18n _typeNames;
        /// <summary>
        /// Set at the start of Delete, so a repeated or re-entrant call returns at once.
        /// </summary>
        private bool _deleted;

        public event Action ParentChanged;
        public event Action InspectorRefreshed;
        public event Action EditorSelected;
        public event Action<ObjectController, bool> ActivityChanged;
        public event Action<string, object> PropertyValueChanged;

        public int Id { get; private set; }
        public int IdServer { get; set; }
        /// <summary>Id of the library object it was spawned from.</summary>
        public int IdObject { get; private set; }
        public int Index { get; set; }
        public ObjectController Parent { get; private set; }
        /// <summary>
        /// 0 for a root object.
        /// </summary>
        public int ParentId => Parent ? Parent.Id : 0;
        public List<ObjectController> Children => new List<ObjectController>(_children);
        /// <summary>
        /// Depth-first, with parents before their children: A with children B (which holds C) and D
        /// gives B, C, D.
        /// </summary>
        public List<ObjectController> Descendants => _children.SelectMany(c => new[] { c }.Concat(c.Descendants)).ToList();
        public GameObject RootGameObject => gameObject;
        public Wrapper Wrapper { get; private set; }
        public ObjectEntity Entity { get; private set; }

        public bool SelectableInEditor { get; set; } = true;
        public bool EnableInLogicEditor { get; set; }
        public bool LockChildren { get; set; }
        public bool HierarchyExpandedState { get; set; }
        public bool IsEmbedded { get; internal set; }
        public bool IsVirtualObject { get; }
        public bool IsSceneTemplateObject { get; }
        public bool IsPlayerObject { get; }
        public bool ActiveSelf => gameObject.activeSelf;
        public bool ActiveInHierarchy => gameObject.activeInHierarchy;

        /// <summary>The nearest ancestor that locks its children, or null.</summary>
        public ObjectController LockParent
        {
            get
            {
                // Unity's null check ends the walk at the scene root.
                for (ObjectController p = Parent; p; p = p.Parent)
                {
                    if (p.LockChildren)
                    {
                        return p;
                    }
                }

                return null;
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                // Keeps the GameObject's name equal to the object's name.
                gameObject.name = value;
            }
        }

        public List<Type> InspectorComponentsTypes { get; } = new List<Type>();
        public Dictionary<string, InspectorProperty> InspectorProperties { get; } = new Dictionary<string, InspectorProperty>();
        public Dictionary<string, InspectorMethod> InspectorMethods { get; } = new Dictionary<string, InspectorMethod>();

        /// <summary>
        /// Makes a scene object of a GameObject: gives it the id, name, place and values of the
        /// spawn parameters, registers it in the scene and tells the platform it was spawned. The
        /// spawner calls this for every object it creates.
        /// </summary>
        public static ObjectController Create(GameObject gameObject, SpawnInitParams p, bool internalSpawn = false, bool spawnedByHierarchy = false)
        {
            var controller = gameObject.AddComponent<ObjectController>();
            // Null when the library object is unknown; the type names and the embedded flag then
            // fall back.
            PrefabObject prefab = GameStateData.GetPrefabData(p.IdObject);
            controller.Id = p.IdInstance;
            controller.IdServer = p.IdServer;
            controller.IdObject = p.IdObject;
            // Without library data, the type name is the GameObject's name as the English entry.
            controller._typeNames = prefab?.Name ?? new I18n { en = gameObject.name };
            controller.IsEmbedded = prefab?.Embedded ?? false;
            controller.Name = string.IsNullOrEmpty(p.Name) ? gameObject.name : p.Name;
            controller.Wrapper = new Wrapper(controller);
            controller.Entity = new ObjectEntity(controller);
            controller.SelectableInEditor = p.SelectableInEditor;
            controller.EnableInLogicEditor = p.EnableInLogicEditor;
            controller.LockChildren = p.LockChildren;
            // Registered before SetParent, so the object can already be found by id when
            // parent-change handlers run.
            GameStateData.AddObject(controller);
            // A missing or zero parent id, or an id not in the scene, gives a null parent and so a
            // root. Notify is false, so no parent-change notice reaches the platform during spawn.
            controller.SetParent(GameStateData.GetObjectControllerInSceneById(p.ParentId ?? 0), p.Index, false);
            // Applied after parenting because the transform is local to the new parent.
            p.Transform?.ApplyLocal(gameObject.transform);
            // Must come before the loop below, since LoadedValue and SetInspectorPropertyValue
            // look up names in InspectorProperties.
            controller.RefreshInspector();

            if (p.PropertyValues != null)
            {
                foreach (KeyValuePair<string, object> pair in p.PropertyValues)
                {
                    // Names not among the collected properties are logged and skipped by
                    // SetInspectorPropertyValue.
                    controller.SetInspectorPropertyValue(pair.Key, controller.LoadedValue(pair.Key, pair.Value));
                }
            }

            // Activity is set only once the values are in place.
            gameObject.SetActive(p.ActiveSelf);
            // The spawn notice goes out last, when the object is fully set up.
            ProjectData.OnObjectSpawned(new ObjectSpawnedEventArgs
            {
                ObjectController = controller, InternalSpawn = internalSpawn, SpawnedByHierarchy = spawnedByHierarchy
            });

            return controller;
        }

        public I18n GetLocalizedNames() => _typeNames;
        public string GetLocalizedName() => _typeNames?.GetCurrentLocale();
        public Transform GetAffectedTransform() => transform;

        /// <summary>Sets the object's own activity; it and its descendants tell who watches them.</summary>
        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
            // Handlers get ActiveInHierarchy, so a descendant that is itself inactive reports
            // false even when this object is switched on.
            foreach (ObjectController c in new[] { this }.Concat(Descendants))
            {
                c.ActivityChanged?.Invoke(c, c.ActiveInHierarchy);
            }
        }

        public void OnEditorSelect() => EditorSelected?.Invoke();

        /// <summary>
        /// Moves the object under a parent (null: the scene root) at a place among its siblings
        /// (-1 or past the end: last), keeping its place in the world. With notify the platform
        /// is told of the new parent.
        /// </summary>
        public void SetParent(ObjectController parent, int index, bool notify)
        {
            // Before Create places it, Parent is null and the object is not in the roots yet, so
            // this removal does nothing.
            List<ObjectController> oldSiblings = Parent ? Parent._children : GameStateData.RootList;
            oldSiblings.Remove(this);
            // Closes the gap left behind: [A, B, C] without B renumbers to A 0, C 1.
            Renumber(oldSiblings);

            Parent = parent;
            // worldPositionStays is true, so position, rotation and scale stay the same in the
            // world.
            transform.SetParent(parent ? parent.transform : null, true);
            List<ObjectController> siblings = parent ? parent._children : GameStateData.RootList;
            // With siblings [A, B], index 0 puts it first, 1 between them, and -1 or 5 after B. A
            // move within the same parent works because the object was removed first.
            siblings.Insert(index < 0 || index > siblings.Count ? siblings.Count : index, this);
            Renumber(siblings);

            ParentChanged?.Invoke();
            if (notify)
            {
                ProjectData.OnParentChangedObjects(new List<ObjectController> { this });
            }
        }

        private static void Renumber(List<ObjectController> siblings)
        {
            for (int i = 0; i < siblings.Count; i++)
            {
                siblings[i].Index = i;
                // Root GameObjects are not reordered. For children, moving each one to the end in
                // list order makes the transform order match the list.
                if (siblings[i].transform.parent)
                {
                    siblings[i].transform.SetAsLastSibling();
                }
            }
        }

        /// <summary>Removes the object and its descendants from the scene; a second call does nothing.</summary>
        public void Delete()
        {
            if (_deleted)
            {
                return;
            }
            _deleted = true;
            // Raised before the children are deleted, so a parent's notice comes before those of
            // its descendants.
            ProjectData.OnDeletingObject(this);

            // A copy, since each child removes itself from this list as it is deleted.
            foreach (ObjectController child in _children.ToArray())
            {
                child.Delete();
            }

            List<ObjectController> siblings = Parent ? Parent._children : GameStateData.RootList;
            siblings.Remove(this);
            Renumber(siblings);
            GameStateData.RemoveObject(this);
            // Unity destroys the GameObject at the end of the frame; by then the controller is
            // already out of the registry.
            Destroy(gameObject);
        }

        /// <summary>
        /// A spawn value as a loaded scene holds it (JSON tokens, plain numbers) in the property's own type;
        /// a resource's as its guid or list of guids.
        /// </summary>
        private object LoadedValue(string name, object value)
        {
            // Unknown names pass through unchanged and are rejected later by
            // SetInspectorPropertyValue.
            if (!InspectorProperties.TryGetValue(name, out InspectorProperty property))
            {
                return value;
            }
            Type type = property.PropertyInfo.PropertyType;
            if (property.IsResource)
            {
                // A resource property stores guids: a list value becomes a list of strings, and
                // anything else a single guid string.
                type = value is IList && !(value is string) ? typeof(List<string>) : typeof(string);
            }
            return ConvertValue(value, type);
        }

        /// <summary>
        /// The object's present state as parameters that Create can spawn again; a root gets a null
        /// ParentId.
        /// </summary>
        public SpawnInitParams GetSpawnInitParams() => new SpawnInitParams
        {
            IdObject = IdObject,
            IdInstance = Id,
            IdServer = IdServer,
            Name = Name,
            ParentId = Parent ? Parent.Id : (int?)null,
            Index = Index,
            Transform = transform.ToLocalTransformDT(),
            ActiveSelf = ActiveSelf,
            SelectableInEditor = SelectableInEditor,
            EnableInLogicEditor = EnableInLogicEditor,
            LockChildren = LockChildren,
            PropertyValues = InspectorProperties.ToDictionary(x => x.Key, x => CopyValue(x.Value.Data.PropertyValue.Value)),
        };

        /// <summary>The spawn parameters of the object followed by those of its descendants, parents first.</summary>
        public List<SpawnInitParams> GetDescendedSpawnInitParams()
            => new[] { this }.Concat(Descendants).Select(x => x.GetSpawnInitParams()).ToList();

        /// <summary>The known resources its inspector properties point at.</summary>
        public List<ResourceDto> GetUsingResourcesData()
            => InspectorProperties.Values.Where(x => x.IsResource)
                .SelectMany(x => x.Data.PropertyValue.ResourceGuids ?? new List<string> { x.Data.PropertyValue.ResourceGuid })
                .Select(GameStateData.GetResourceData).Where(x => x != null).Distinct().ToList();

        /// <summary>
        /// Collects the members marked [EvvavoInspector] of the components this object owns (its
        /// own and its children's that belong to no nearer object), with their present values.
        /// </summary>
        public void RefreshInspector()
        {
            // Starts from empty, so values collected earlier are replaced with what the components
            // hold now.
            InspectorComponentsTypes.Clear();
            InspectorProperties.Clear();
            InspectorMethods.Clear();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            // The true argument includes components on inactive GameObjects.
            foreach (MonoBehaviour component in GetComponentsInChildren<MonoBehaviour>(true))
            {
                Type type = component.GetType();
                // Skips the controller itself and any component owned by a nested controller.
                if (component is ObjectController || component.GetComponentInParent<ObjectController>(true) != this)
                {
                    continue;
                }

                // Member keys get a prefix of type name and attribute id: Light with id "5" gives
                // "Light_5__Intensity", and without the attribute "Light_0__Intensity". Two
                // components of one type and id share a prefix, so the later one's members replace
                // the earlier one's.
                string prefix = $"{type.Name}_{type.GetCustomAttribute<EvvavoInspectorAttribute>()?.Id ?? "0"}__";
                var reference = new ComponentReference { Type = type, Component = component };

                foreach (PropertyInfo info in type.GetProperties(flags))
                {
                    var attribute = info.GetCustomAttribute<EvvavoInspectorAttribute>(true);
                    // Only members that can be both read and written are offered.
                    if (attribute == null || !info.CanRead || !info.CanWrite)
                    {
                        continue;
                    }
                    bool isResource = InspectorProperty.IsResourceType(info.PropertyType);
                    // Resource properties start with no stored value; their guid arrives only
                    // through SetInspectorPropertyValue. Other values are read now, and lists are
                    // copied into a List<object>.
                    object value = isResource ? null : info.GetValue(component);
                    InspectorProperties[prefix + info.Name] = new InspectorProperty
                    {
                        Name = prefix + info.Name,
                        LocalizedName = attribute.LocalizedName,
                        PropertyInfo = info,
                        ComponentReference = reference,
                        IsResource = isResource,
                        Data = new InspectorPropertyData { PropertyValue = new PropertyValue { Value = value is IList list ? list.Cast<object>().ToList() : value } },
                    };
                }

                foreach (MethodInfo info in type.GetMethods(flags))
                {
                    var attribute = info.GetCustomAttribute<EvvavoInspectorAttribute>(true);
                    // Only parameterless methods are offered.
                    if (attribute == null || info.GetParameters().Length > 0)
                    {
                        continue;
                    }
                    InspectorMethods[prefix + info.Name] = new InspectorMethod { LocalizedName = attribute.LocalizedName, MethodInfo = info, ComponentReference = reference };
                }

                // A component type is listed only when at least one of its members was collected.
                if (InspectorProperties.Values.Any(x => x.ComponentReference == reference) || InspectorMethods.Values.Any(x => x.ComponentReference == reference))
                {
                    InspectorComponentsTypes.Add(type);
                }
            }

            InspectorRefreshed?.Invoke();
        }

        public void SetInspectorPropertyValue(string name, object value)
            => SetInspectorPropertyValue(name, value, InspectorProperties.TryGetValue(name, out InspectorProperty p) && p.IsResource);

        /// <summary>
        /// Sets a property's value, kept in its data and given to the component. An array member
        /// change is a ChangeArrayMember, CreateArrayMember or RemoveArrayMember, or a plain value
        /// for the element at index. Resources are given by guid.
        /// </summary>
        public void SetInspectorPropertyValue(string name, object value, bool isResource, bool isArrayMember = false, int index = -1)
        {
            if (!InspectorProperties.TryGetValue(name, out InspectorProperty property))
            {
                Debug.LogError($"Object {Id} has no property {name}");
                return;
            }

            // The stored form of the value, kept apart from the component's own.
            PropertyValue data = property.Data.PropertyValue;
            if (isArrayMember)
            {
                // Works on a copy of the stored list, which is empty when there is none yet.
                var list = ((data.Value as IList)?.Cast<object>() ?? Enumerable.Empty<object>()).ToList();
                switch (value)
                {
                    case CreateArrayMember create:
                        // The insert index is clamped: with three members, 7 appends at 3 and -2
                        // inserts at 0.
                        list.Insert(Math.Min(Math.Max(create.Index, 0), list.Count), create.NewMember);
                        break;
                    case RemoveArrayMember remove:
                        // Highest first, so each removal leaves the lower indices in place:
                        // removing 1 and 3 from [a, b, c, d] takes d, then b, giving [a, c].
                        foreach (int i in remove.Indices.OrderByDescending(i => i))
                        {
                            list.RemoveAt(i);
                        }
                        break;
                    case ChangeArrayMember change:
                        // Change and plain set use the index as given; an index outside the list
                        // throws.
                        list[change.Index] = change.Value;
                        break;
                    default:
                        list[index] = value;
                        break;
                }

                value = list;
            }
            else if (value is IList values && !(value is string) && !(value is Newtonsoft.Json.Linq.JObject))
            {
                // Other lists are stored as List<object>, while strings and JSON objects are kept
                // as they are.
                value = values.Cast<object>().ToList();
            }

            data.Value = value;
            // A resource stores either a single guid or a list of guids; the other field is set to
            // null.
            data.ResourceGuid = isResource ? value as string : null;
            data.ResourceGuids = isResource && value is List<object> guids ? guids.Select(x => x as string).ToList() : null;

            Type type = property.PropertyInfo.PropertyType;
            // Resources are looked up from their guids; an unloaded one gives null until
            // LoadResources delivers it.
            object real = isResource ? ResourceValue(value, type) : ConvertValue(value, type);
            property.PropertyInfo.SetValue(property.ComponentReference.Component, real);
            if (isResource)
            {
                // Runs after the component has its value, so loads that finish later replace it.
                LoadResources(name, value);
            }
            // Handlers get the stored form (guids for resources), not the converted value.
            PropertyValueChanged?.Invoke(name, value);
        }

        /// <summary>
        /// Loads through the loader the resources of a value that are not loaded yet; when one arrives and
        /// the property still holds the value, the component gets it.
        /// </summary>
        private void LoadResources(string name, object value)
        {
            // A single value is one guid; a list is taken element by element.
            foreach (string guid in value is List<object> guids ? guids.Cast<string>() : new[] { value as string })
            {
                // Null guids and resources already loaded are not fetched.
                if (guid == null || GameStateData.GetResource(guid) != null)
                {
                    continue;
                }
                API.GetResourceByGuid(guid, resource => LoaderAdapter.LoadResources(new List<ResourceDto> { resource }, () =>
                {
                    // Unity's null check skips objects destroyed while loading.
                    InspectorProperty property = this ? InspectorProperties[name] : null;
                    // A reference comparison: if the property was set again in the meantime, this
                    // late load no longer applies. With several guids, each arrival reapplies the
                    // whole list with whatever has loaded so far.
                    if (property?.Data.PropertyValue.Value == value)
                    {
                        property.PropertyInfo.SetValue(property.ComponentReference.Component, ResourceValue(value, property.PropertyInfo.PropertyType));
                    }
                }));
            }
        }

        private static object ResourceValue(object guids, Type type)
        {
            if (guids is List<object> list)
            {
                // Each guid maps to its loaded value or null, and the list is then shaped to the
                // property type without the sprite or wrapper steps below.
                return ConvertValue(list.Select(g => GameStateData.GetResource(g as string)?.Value).ToList(), type);
            }

            // Null when the guid is null or its resource is not loaded.
            object value = GameStateData.GetResource(guids as string)?.Value;
            // An image resource is a texture; a Sprite property shows it whole, centred.
            if (value is Texture2D texture && (type == typeof(Sprite) || type == typeof(SpriteOnDemand)))
            {
                value = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), 0.5f * Vector2.one);
            }
            // A model resource is a shared inactive tree; each object shows its own active copy.
            if (value is GameObject model && type == typeof(GameObject))
            {
                // Makes a new copy on each call, so every object and every reapplication gets its
                // own instance.
                value = Instantiate(model);
                ((GameObject)value).SetActive(true);
            }

            // The OnDemand types wrap the loaded asset. For example, a Texture2D for a
            // SpriteOnDemand property is first made a Sprite above, then wrapped here.
            if (type == typeof(TextureOnDemand) && value is Texture2D t)
            {
                return new TextureOnDemand { Texture = t };
            }
            if (type == typeof(SpriteOnDemand) && value is Sprite s)
            {
                return new SpriteOnDemand { Sprite = s };
            }
            if (type == typeof(AudioClipOnDemand) && value is AudioClip a)
            {
                return new AudioClipOnDemand { AudioClip = a };
            }
            if (type == typeof(VideoOnDemand) && value is EvvavoVideoClip v)
            {
                return new VideoOnDemand { VideoClip = v };
            }
            // Anything that does not match the property type, including a missing resource, is
            // given as null.
            return type.IsInstanceOfType(value) ? value : null;
        }

        /// <summary>
        /// Shallow: a list is copied, so later edits to the property leave saved parameters
        /// unchanged, but its elements are shared.
        /// </summary>
        private static object CopyValue(object value) => value is List<object> list ? new List<object>(list) : value;

        /// <summary>Turns a stored value (plain, JSON or a list) into one of the property's type.</summary>
        internal static object ConvertValue(object value, Type type)
        {
            if (value == null)
            {
                // Null gives the type's default: 0 for int, false for bool, null for reference
                // types.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is Newtonsoft.Json.Linq.JToken token)
            {
                // JSON from a loaded scene is deserialized straight into the type.
                return token.ToObject(type);
            }

            Type item = null;
            if (type.IsArray)
            {
                item = type.GetElementType();
            }
            else if (type.IsGenericType)
            {
                // For generic types, the first type argument is taken as the element type.
                item = type.GetGenericArguments()[0];
            }
            // Only types that implement IList are built element by element, each element going
            // through this method: a List<object> of 1L and 2L for an int[] gives int[] {1, 2}.
            if (item != null && value is IEnumerable items && typeof(IList).IsAssignableFrom(type))
            {
                object[] converted = items.Cast<object>().Select(x => ConvertValue(x, item)).ToArray();
                // Lists need a parameterless constructor; arrays are sized to the element count.
                var result = type.IsArray ? Array.CreateInstance(item, converted.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < converted.Length; i++)
                {
                    if (type.IsArray)
                    {
                        result[i] = converted[i];
                    }
                    else
                    {
                        result.Add(converted[i]);
                    }
                }

                return result;
            }

            if (type.IsEnum)
            {
                // A string is parsed as a member name, and a number gives the member with that
                // value.
                return value is string s ? Enum.Parse(type, s) : Enum.ToObject(type, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                // Uses the invariant culture, so "1.5" becomes 1.5f under any system locale.
                return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Anything else is returned unchanged, even if it does not fit the type.
            return value;
        }
    }

    /// <summary>The handle content code gets of a scene object.</summary>
    public class Wrapper
    {
        private readonly ObjectController _controller;
        public Wrapper(ObjectController controller) => _controller = controller;
        /// <summary>
        /// Unity's null check: once the object is destroyed, both getters return null.
        /// </summary>
        public GameObject GetGameObject() => _controller ? _controller.gameObject : null;
        public ObjectController GetObjectController() => _controller ? _controller : null;
    }

    /// <summary>The object's name as its entity shows it.</summary>
    public class ObjectEntity
    {
        private readonly ObjectController _controller;
        public ObjectEntity(ObjectController controller) => _controller = controller;
        /// <summary>
        /// Read live from the controller on each access.
        /// </summary>
        public bool hasName => _controller.Name != null;
        /// <summary>
        /// A new component instance on each access.
        /// </summary>
        public ECS.Components.NameComponent name => new ECS.Components.NameComponent { Value = _controller.Name };
    }

    public static class WrapperExtensions
    {
        /// <summary>The wrapper of the scene object the GameObject belongs to, or null.</summary>
        public static Wrapper GetWrapper(this GameObject gameObject)
            => gameObject ? gameObject.GetComponentInParent<ObjectController>(true)?.Wrapper : null;
    }

    /// <summary>
    /// The flags are the ones passed to ObjectController.Create.
    /// </summary>
    public class ObjectSpawnedEventArgs
    {
        public ObjectController ObjectController;
        public bool SpawnedByHierarchy;
        public bool InternalSpawn;
    }

    public class DeleteObjectEventArgs
    {
        public ObjectController ObjectController;
    }

    public class SelectObjectsEventArgs
    {
        public List<ObjectController> ObjectControllers;
    }

    public class ParentChangedObjectsEventArgs
    {
        public List<ObjectController> ObjectControllers;
    }
}

namespace Evvavo.ECS.Components
{
    /// <summary>The name component of an object's entity.</summary>
    public class NameComponent
    {
        public string Value;
    }
}
