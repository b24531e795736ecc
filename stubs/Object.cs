// Stand-in for the engine's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour): hierarchy, activation, the script messages and Instantiate. Written from the
// scripts' calls; it does the work for real so the game runs on it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override string ToString()
        {
            // Returns the bare name, unlike the engine, which appends the type in parentheses,
            // such as "Player (UnityEngine.GameObject)".
            return name;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Clones the whole hierarchy with its components and their serialized fields; references
        /// into the original point at the clone's own parts. The clone wakes unless it lands in a
        /// prefab.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only game objects and components are handled: for any other Object, such as a
            // Material, source is null and CloneTree throws, unlike the engine, which copies such
            // an asset.
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject clone = CloneTree(source, map, sources);
            foreach (Component s in sources)
            {
                Serialization.CopyFields(s, (Component)map[s], map);
            }
            clone.name = source.name + "(Clone)";
            clone.isPrefab = false;
            if (parent != null)
            {
                clone.transform.SetParent(parent, false);
            }
            else
            {
                Engine.roots.Add(clone);
                Engine.Sync(clone);
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject clone = new GameObject(source.name, source.transform is RectTransform ? typeof(RectTransform) : null);
            Engine.roots.Remove(clone);
            clone.isPrefab = true;
            clone.activeSelf = source.activeSelf;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.CopyFrom(source.transform);
            foreach (Component s in source.components)
            {
                if (s is Transform) continue;
                Component copy = clone.AddComponent(s.GetType());
                if (s is Behaviour sb) ((Behaviour)copy).enabled = sb.enabled;
                map[s] = copy;
                sources.Add(s);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, sources);
                childClone.isPrefab = false;
                childClone.transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        /// <summary>
        /// Destruction happens at once, so OnDisable and OnDestroy run inside this call and the
        /// object compares equal to null right after it, unlike the engine, which delays
        /// destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                go.DestroyTree();
                go.transform.SetParent(null, false);
                Engine.roots.Remove(go);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.Kill();
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool live;

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "New Game Object", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            // Outside Load this object is not synced here, so live stays false and scripts added
            // to it get no Awake or OnEnable until something such as SetParent syncs it, unlike
            // the engine, which wakes a script on an active object as it is added.
            Engine.roots.Add(this);
            foreach (Type type in types)
            {
                if (type != null && type != typeof(RectTransform)) AddComponent(type);
            }
        }

        public GameObject gameObject { get { return this; } }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal bool InScene
        {
            get { return transform.parent == null ? !isPrefab && !destroyed : transform.parent.gameObject.InScene; }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Engine.Sync(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (live && !Engine.Loading && component is Behaviour b) b.Wake();
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component component in components.ToArray())
            {
                component.Kill();
            }
            destroyed = true;
            live = false;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        /// <summary>
        /// Called once a frame on the components of live objects; stand-ins that change over time
        /// (particles) override it.
        /// </summary>
        internal virtual void Tick(float deltaTime)
        {
        }

        internal virtual void Kill()
        {
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        internal bool awoken;
        internal bool enableSent;
        internal bool started;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.live)
                {
                    if (value) Wake();
                    else Sleep();
                }
            }
        }

        internal void Wake()
        {
            if (!awoken)
            {
                awoken = true;
                Engine.Send(this, "Awake");
            }
            if (isEnabled && !enableSent && gameObject.live && !destroyed)
            {
                enableSent = true;
                Engine.Send(this, "OnEnable");
                if (!started) Engine.pendingStarts.Add(this);
            }
        }

        internal void Sleep()
        {
            if (enableSent)
            {
                enableSent = false;
                Engine.Send(this, "OnDisable");
            }
            if (this is MonoBehaviour mb && !gameObject.live) mb.StopAllCoroutines();
        }

        internal override void Kill()
        {
            Sleep();
            if (this is MonoBehaviour mb) mb.StopAllCoroutines();
            if (awoken) Engine.Send(this, "OnDestroy");
            base.Kill();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.live)
            {
                Debug.LogErrorFormat("Coroutine couldn't be started because the game object '{0}' is inactive!", name);
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in Engine.coroutines)
            {
                if (coroutine.owner == this) coroutine.done = true;
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// The rotation is stored as given and is never combined with a parent's, unlike the
        /// engine, where rotation is the world rotation built from localRotation and the parents.
        /// </summary>
        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Vector3 position
        {
            // Only the parent's position is added; the parent's rotation and scale, which the
            // engine also applies, are ignored.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.roots.Remove(gameObject);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            else if (!gameObject.destroyed && !gameObject.isPrefab)
            {
                Engine.roots.Add(gameObject);
            }
            if (worldPositionStays) position = world;
            Engine.Sync(gameObject);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            // relativeTo and the current rotation are ignored and the offset goes straight into
            // localPosition, whereas the engine moves along the object's own axes for Space.Self
            // and along world axes for Space.World.
            localPosition += new Vector3(x, y, z);
        }

        internal virtual void CopyFrom(Transform source)
        {
            localPosition = source.localPosition;
            localScale = source.localScale;
            rotation = source.rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            RectTransform rect = (RectTransform)source;
            anchoredPosition = rect.anchoredPosition;
            sizeDelta = rect.sizeDelta;
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A running IEnumerator with the ones it yielded stacked on it.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal bool endOfFrame;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready
        {
            get
            {
                if (done || endOfFrame) return false;
                if (waitFor != null) return waitFor.done;
                return Time.frameCount >= resumeFrame && Time.timeAsDouble + 1e-6 >= resumeTime;
            }
        }

        internal void Advance()
        {
            waitFor = null;
            endOfFrame = false;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    done = true;
                    Debug.LogError(e.InnerException ?? e);
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                resumeTime = 0;
                if (current is WaitForSeconds wait) resumeTime = Time.timeAsDouble + wait.seconds;
                else if (current is WaitForEndOfFrame) endOfFrame = true;
                else if (current is Coroutine other) waitFor = other;
                return;
            }
        }
    }

    /// <summary>
    /// The host's side of the stand-in: the running scene, its frames, and the calls a host makes
    /// (load a scene, step a frame, send pause and quit).
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> scenesToLoad = new List<string>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static bool Loading { get; private set; }

        /// <summary>
        /// Builds a scene: objects made inside build wake together once it returns, after their
        /// fields are set.
        /// </summary>
        public static void Load(Action build)
        {
            Loading = true;
            int first = roots.Count;
            try
            {
                build();
            }
            finally
            {
                Loading = false;
            }
            foreach (GameObject root in roots.Skip(first).ToArray())
            {
                Sync(root);
            }
        }

        /// <summary>
        /// Keeps a built object out of the running scene, as a prefab: it never wakes itself.
        /// </summary>
        public static T Prefab<T>(T obj) where T : Object
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            go.isPrefab = true;
            roots.Remove(go);
            return obj;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static void QueueScene(string name)
        {
            scenesToLoad.Add(name);
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return roots.ToArray().SelectMany(All); }
        }

        static IEnumerable<GameObject> All(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
            {
                foreach (GameObject inner in All(child.gameObject)) yield return inner;
            }
        }

        internal static void Sync(GameObject go)
        {
            if (Loading) return;
            bool now = go.activeInHierarchy && go.InScene;
            if (now != go.live)
            {
                go.live = now;
                foreach (Component component in go.components.ToArray())
                {
                    if (component is Behaviour b && !b.destroyed && go.live == now)
                    {
                        if (now) b.Wake();
                        else b.Sleep();
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Sync(child.gameObject);
            }
        }

        /// <summary>
        /// Calls a script message on the most derived type that declares it, if any.
        /// </summary>
        internal static object Send(Behaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>
        /// Sends a message to every live script, as the engine does for the application's pause
        /// and quit.
        /// </summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Objects.Where(g => g.live).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray())
            {
                Send(b, message, args);
            }
        }

        /// <summary>
        /// Runs one frame: scene loads, Start, Update, coroutines, then those waiting for the end
        /// of the frame.
        /// </summary>
        public static void Step()
        {
            Time.Advance();
            foreach (string name in scenesToLoad.ToArray())
            {
                scenesToLoad.Remove(name);
                Load(scenes[name]);
            }
            while (pendingStarts.Count > 0)
            {
                Behaviour b = pendingStarts[0];
                pendingStarts.RemoveAt(0);
                if (b.started || b.destroyed || !b.gameObject.live || !b.enabled) continue;
                b.started = true;
                if (Send(b, "Start") is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
            }
            // Update is the only per-frame message sent in this pass; unlike the engine, no
            // FixedUpdate or LateUpdate is called on scripts at any point in the frame.
            foreach (GameObject go in Objects.Where(g => g.live).ToArray())
            {
                foreach (Component component in go.components.ToArray())
                {
                    component.Tick(Time.deltaTime);
                    if (component is MonoBehaviour b && b.started && b.enabled && go.live) Send(b, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.Ready) coroutine.Advance();
            }
            foreach (Coroutine coroutine in coroutines.Where(c => c.endOfFrame && !c.done).ToArray())
            {
                coroutine.Advance();
            }
            coroutines.RemoveAll(c => c.done);
            Input.keysDown.Clear();
        }
    }

    static class Serialization
    {
        /// <summary>
        /// Copies what the engine serializes: a script's public and [SerializeField] fields (not
        /// dictionaries, which the engine cannot store), and
        /// every field of the engine's own components.
        /// </summary>
        internal static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType || IsSerialized(field))
                    {
                        field.SetValue(target, Map(field.GetValue(source), map));
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            // As in JsonUtility here, a field's custom class type is not checked for
            // [Serializable], unlike the engine, which skips such fields when that attribute is
            // missing.
            return !field.IsInitOnly && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType) &&
                !typeof(IDictionary).IsAssignableFrom(field.FieldType) &&
                (field.IsPublic || field.IsDefined(typeof(SerializeField)));
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case UnityEventBase unityEvent:
                    return unityEvent.Clone(map);
                case Array array:
                    Array copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(array.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    IList listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(Map(item, map));
                    return listCopy;
                // A nested instance of a plain serializable class comes back as the same
                // reference, so the clone and the original share it, unlike the engine, which
                // gives the clone its own copy.
                default:
                    return value;
            }
        }
    }
}
