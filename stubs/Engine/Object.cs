// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int _nextId = 1;
        private readonly int _id = _nextId++;
        internal bool Destroyed;
        internal bool DestroyQueued;
        private string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }
        public int GetInstanceID() => _id;
        public override int GetHashCode() => _id;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && Destroyed;
        public override string ToString() => $"{name} ({GetType().FullName})";

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Cloner.Clone(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj) || obj.DestroyQueued) return;
            obj.DestroyQueued = true;
            Player.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);
        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyQueued = true;
            obj.OnDestroyNow();
        }
        internal virtual void OnDestroyNow() => Destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to a root object or a component on one, and warns otherwise;
            // here the root of whatever object is given is marked instead.
            if (go != null) go.transform.root.gameObject.DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (go.Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.Components)
                    if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) found.Add(c);
            }
            foreach (Object asset in ScriptableObject.Loaded)
                if (type.IsInstanceOfType(asset) && !asset.Destroyed) found.Add(asset);
            return found.ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool DontDestroy;
        internal bool WasActiveInHierarchy;
        private bool _activeSelf = true;

        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }
        internal GameObject(string name, bool rectTransform, params Type[] components)
        {
            this.name = name;
            var t = rectTransform || components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            t.Attach(this);
            t.Init();
            Components.Add(t);
            WasActiveInHierarchy = true;
            All.Add(this);
            foreach (Type c in components)
                if (!typeof(Transform).IsAssignableFrom(c)) AddComponent(c);
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !Destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            UpdateActivation();
        }

        internal void UpdateActivation()
        {
            var tree = transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (GameObject go in tree)
            {
                bool now = go.activeInHierarchy;
                if (now == go.WasActiveInHierarchy) continue;
                go.WasActiveInHierarchy = now;
                foreach (Component c in go.Components.ToArray())
                    if (c is MonoBehaviour mb) { if (now) mb.Activate(); else mb.Deactivate(); }
            }
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ((Transform)Components[0]).ReplaceWithRect();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            Components.Add(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activate();
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public Component[] GetComponents(Type type) => Components.Where(c => type.IsInstanceOfType(c) && !c.Destroyed).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
            => transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>(false).FirstOrDefault();
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored, so nothing is logged when no component receives the
            // message, unlike Unity, which logs an error for RequireReceiver.
            foreach (Component c in Components.ToArray())
                if (c is MonoBehaviour mb) mb.Message(method, value);
        }

        internal override void OnDestroyNow()
        {
            foreach (Transform child in transform.Children.ToArray()) DestroyNow(child.gameObject);
            bool wasActive = activeInHierarchy;
            foreach (Component c in Components.ToArray().Reverse())
                if (c is MonoBehaviour mb) mb.Teardown(wasActive);
            foreach (Component c in Components) c.Destroyed = true;
            transform.Detach();
            Destroyed = true;
            All.Remove(this);
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Component : Object
    {
        private GameObject _gameObject;
        internal void Attach(GameObject go) => _gameObject = go;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public bool CompareTag(string t) => gameObject.CompareTag(t);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);

        internal override void OnDestroyNow()
        {
            // Destroying a Transform here destroys its whole GameObject, whereas Unity refuses and
            // logs an error that the transform component may not be destroyed.
            if (this is Transform) { DestroyNow(gameObject); return; }
            if (this is MonoBehaviour mb) mb.Teardown(gameObject.activeInHierarchy);
            gameObject.Components.Remove(this);
            Destroyed = true;
        }
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy) mb.EnabledChanged();
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy && !Destroyed;
    }

    public partial class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool Awoken, Started, OnEnableCalled;
        [NonSerialized] internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
        [NonSerialized] private readonly Dictionary<IEnumerator, string> _named = new Dictionary<IEnumerator, string>();

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (!Messages.TryGetValue(type, out var cache)) Messages[type] = cache = new Dictionary<string, MethodInfo>();
            if (cache.TryGetValue(name, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
                if (m != null) break;
            }
            return cache[name] = m;
        }

        internal object Message(string name, object arg = null)
        {
            MethodInfo m = FindMessage(GetType(), name);
            if (m == null) return null;
            try
            {
                object result = m.Invoke(this, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine) StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal void Activate()
        {
            if (!Awoken) { Awoken = true; Message("Awake"); }
            if (enabled && !OnEnableCalled && gameObject.activeInHierarchy && !Destroyed) { OnEnableCalled = true; Message("OnEnable"); }
        }

        internal void Deactivate()
        {
            if (OnEnableCalled) { OnEnableCalled = false; Message("OnDisable"); }
            StopAllCoroutines();
        }

        internal void EnabledChanged()
        {
            if (enabled) Activate();
            else if (OnEnableCalled) { OnEnableCalled = false; Message("OnDisable"); }
        }

        internal void Teardown(bool wasActive)
        {
            if (Destroyed) return;
            if (OnEnableCalled) { OnEnableCalled = false; Message("OnDisable"); }
            StopAllCoroutines();
            if (Awoken) Message("OnDestroy");
            Destroyed = true;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // There is no check that the object is active here, unlike Unity, which refuses with
            // an error to start a coroutine on an inactive GameObject.
            var c = new Coroutine(this, routine);
            Coroutines.Add(c);
            c.Step(Coroutine.Phase.Immediate);
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            // A name with no matching method gives a null MethodInfo here, so this throws a
            // NullReferenceException, where Unity logs that the coroutine could not be started.
            var routine = (IEnumerator)FindMessage(GetType(), methodName).Invoke(this, null);
            _named[routine] = methodName;
            return StartCoroutine(routine);
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.Finished = true; Coroutines.Remove(routine); } }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutines.Where(c => _named.TryGetValue(c.Root, out string n) && n == methodName).ToArray()) StopCoroutine(c);
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutines) c.Finished = true;
            Coroutines.Clear();
        }
    }

    /// <summary>
    /// Destroying an instance only sets Destroyed through Object's DestroyNow, with no OnDisable or
    /// OnDestroy call, unlike Unity, which calls both on a destroyed ScriptableObject.
    /// </summary>
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> Loaded = new List<ScriptableObject>();
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Unity leaves the name of a new instance empty; here it is set to the type's name.
            so.name = type.Name;
            Loaded.Add(so);
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(so, null);
            type.GetMethod("OnEnable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(so, null);
            return so;
        }
    }
}
