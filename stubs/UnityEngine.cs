// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, the script
// messages, coroutines, Instantiate and Destroy, scenes and a frame loop that a console start
// drives. It holds only the members that the game's scripts call, and behaves as Unity does where
// the game rests on it. Engine is the part Unity's player does itself: the start registers the
// scene builders there and calls Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Object
    {
        string objectname = "";
        internal bool destroyed;

        public virtual string name { get { return objectname; } set { objectname = value; } }

        /// <summary>
        /// A destroyed object equals null, as in Unity.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool anull = a is null || a.destroyed, bnull = b is null || b.destroyed;
            if (anull || bnull) return anull && bnull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object other ? this == other : o == null && this == null; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Serialization.Instantiate(original); }
        /// <summary>
        /// Unlike Unity, whose Destroy takes any Object and removes it at the end of the frame,
        /// this takes only a GameObject and kills it at once, so it equals null on the very next
        /// line.
        /// </summary>
        public static void Destroy(GameObject obj) { obj.Kill(); }

        /// <summary>
        /// Components of type T on the active objects of the scene, in the order they were made.
        /// </summary>
        public static T[] FindObjectsOfType<T>()
        {
            return Engine.objects.Where(o => o.inScene && o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }
        public static T FindObjectOfType<T>() { return FindObjectsOfType<T>().FirstOrDefault(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>
        /// An asset outside the scene, such as a prefab: it and its children get no messages.
        /// </summary>
        public bool isPrefab;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = (Transform)Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            Engine.objects.Add(this);
            foreach (var type in types)
                if (type != typeof(RectTransform)) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool inScene
        {
            get
            {
                var root = transform;
                while (root.parent != null) root = root.parent;
                return !destroyed && !root.gameObject.isPrefab;
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            var component = Attach((Component)Activator.CreateInstance(type, true));
            Serialization.FillEmpty(component);
            Refresh();
            return component;
        }
        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            Refresh();
        }

        /// <summary>
        /// Sends Awake, OnEnable and OnDisable to this object and its children where their
        /// activity changed.
        /// </summary>
        internal void Refresh()
        {
            foreach (var component in components.ToArray()) component.Sync();
            foreach (var child in transform.children.ToArray()) child.gameObject.Refresh();
        }

        internal void Kill()
        {
            if (destroyed) return;
            SetActive(false);
            foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
            transform.SetParent(null);
            destroyed = true;
            foreach (var component in components) component.destroyed = true;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
        internal virtual void Sync() { }
    }

    public class Transform : Component
    {
        [SerializeField] Vector3 position_;
        [SerializeField] Vector3 scale_ = Vector3.one;
        Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get { return parent_; } }
        public Vector3 localPosition { get { return position_; } set { position_ = value; } }
        public Vector3 localScale { get { return scale_; } set { scale_ = value; } }
        /// <summary>
        /// World position: the parents' positions added up (nothing here rotates or scales a
        /// position).
        /// </summary>
        public Vector3 position
        {
            get { return parent_ == null ? position_ : parent_.position + position_; }
            set { position_ = parent_ == null ? value : value - parent_.position; }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var world = position;
            if (parent_ != null) parent_.children.Remove(this);
            parent_ = parent;
            if (parent != null) parent.children.Add(this);
            // Only the world position is kept. Unity with worldPositionStays also changes
            // localScale and rotation to keep the world ones, while here localScale is left as it
            // was.
            if (worldPositionStays) position = world;
            gameObject.Refresh();
        }

        public void SetAsLastSibling()
        {
            if (parent_ == null) return;
            parent_.children.Remove(this);
            parent_.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool enabled_ = true;
        public bool enabled { get { return enabled_; } set { enabled_ = value; Sync(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<Type, MethodInfo[]> messagemethods = new Dictionary<Type, MethodInfo[]>();
        Action[] messages;
        bool awoken;
        internal bool live, started;

        internal void Send(Message message)
        {
            if (messages == null)
            {
                MethodInfo[] methods;
                if (!messagemethods.TryGetValue(GetType(), out methods))
                    messagemethods[GetType()] = methods = Enum.GetNames(typeof(Message)).Select(n => FindMessage(GetType(), n)).ToArray();
                messages = methods.Select(m => m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), this, m)).ToArray();
            }
            if (messages[(int)message] != null) messages[(int)message]();
        }

        /// <summary>
        /// A message may be private and may sit on a base class, as Unity finds it.
        /// </summary>
        static MethodInfo FindMessage(Type type, string name)
        {
            for (; type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null) return method;
            }
            return null;
        }

        internal override void Sync()
        {
            if (destroyed || Engine.loading || !gameObject.inScene) return;
            if (gameObject.activeInHierarchy && !awoken)
            {
                awoken = true;
                Send(Message.Awake);
            }
            bool want = gameObject.activeInHierarchy && enabled && !destroyed;
            if (want && !live)
            {
                live = true;
                Engine.live.Add(this);
                Send(Message.OnEnable);
            }
            else if (!want && live)
            {
                live = false;
                Engine.live.Remove(this);
                Send(Message.OnDisable);
            }
            if (!gameObject.activeInHierarchy)
                foreach (var routine in Engine.routines.Where(r => r.owner == this).ToArray()) routine.Stop();
        }

        /// <summary>
        /// Runs to the first yield at once; Engine.Frame runs the rest.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    /// <summary>
    /// The script messages, in the order of a behaviour's life.
    /// </summary>
    internal enum Message { Awake, OnEnable, Start, Update, OnDisable }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumetime;
        internal int resumeframe;

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                Stop();
                return;
            }
            // Only WaitForSeconds gives a longer wait. Any other yielded value resumes on the next
            // frame, including a Coroutine, which Unity would wait out to its end.
            var wait = routine.Current as WaitForSeconds;
            resumetime = Time.time + (wait == null ? 0f : wait.seconds);
            resumeframe = Time.frameCount + 1;
        }
        internal void Stop() { Engine.routines.Remove(this); }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The part of Unity's player that runs the game: the list of scenes, the frame loop and the
    /// scene loads.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Scene builders by build index, as the start registers them.
        /// </summary>
        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static bool loading;
        internal static int pendingscene = -1;

        public static int scene { get; private set; } = -1;
        /// <summary>
        /// True while a coroutine runs or a scene waits to load.
        /// </summary>
        public static bool busy { get { return routines.Count > 0 || pendingscene >= 0; } }

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            foreach (var behaviour in live.ToArray())
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send(Message.Start);
                }
            foreach (var behaviour in live.ToArray())
                if (behaviour.live && behaviour.started) behaviour.Send(Message.Update);
            foreach (var routine in routines.ToArray())
                if (routines.Contains(routine) && Time.frameCount >= routine.resumeframe && Time.time >= routine.resumetime) routine.Step();
            Input.EndFrame();
            if (pendingscene >= 0) Load(pendingscene);
        }

        /// <summary>
        /// Ends the objects of the current scene, then builds the new one; its objects get their
        /// first messages once it is whole.
        /// </summary>
        static void Load(int index)
        {
            pendingscene = -1;
            foreach (var obj in objects.ToArray())
                if (obj.transform.parent == null) obj.Kill();
            objects.Clear();
            scene = index;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (var obj in objects.ToArray())
                if (obj.transform.parent == null) obj.Refresh();
        }
    }

    /// <summary>
    /// Unity's serializer as far as the game rests on it: a new component's empty serialized
    /// fields, and Instantiate's copy of a whole hierarchy.
    /// </summary>
    static class Serialization
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != typeof(Object) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField), false)) && !field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
                        yield return field;
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && type != typeof(string) && !typeof(Object).IsAssignableFrom(type) && (type.Attributes & TypeAttributes.Serializable) != 0;
        }

        internal static void FillEmpty(object obj)
        {
            foreach (var field in Fields(obj.GetType()))
            {
                if (field.GetValue(obj) != null) continue;
                var type = field.FieldType;
                if (type.IsArray) field.SetValue(obj, Array.CreateInstance(type.GetElementType(), 0));
                else if (IsSerializableClass(type)) field.SetValue(obj, Activator.CreateInstance(type, true));
            }
        }

        internal static Object Instantiate(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, null, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            clone.Refresh();
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The clone keeps the source's name, where Unity's Instantiate appends "(Clone)".
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.activeSelf = source.activeSelf;
            if (parent != null) clone.transform.SetParent(parent, false);
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.components)
                if (!(component is Transform)) map[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (var child in source.transform.children) CloneTree(child.gameObject, clone.transform, map);
            return clone;
        }

        /// <summary>
        /// Unity's Instantiate runs ISerializationCallbackReceiver callbacks on what it copies.
        /// None run here, so a NonSerialized field keeps what the new instance's constructor set,
        /// and arrays that are null between the callbacks stay null in the copy.
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in Fields(source.GetType()))
            {
                object value;
                if (Copy(field.GetValue(source), field.FieldType, map, out value)) field.SetValue(target, value);
            }
        }

        /// <summary>
        /// References inside the copied hierarchy point at the clones; lists, arrays and
        /// [Serializable] classes are copied deep. Anything else is not serialized.
        /// </summary>
        static bool Copy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            Object mapped;
            if (value == null || type.IsValueType || type == typeof(string)) return true;
            if (value is Object) { if (map.TryGetValue((Object)value, out mapped)) copy = mapped; return true; }
            if (type.IsArray)
            {
                var array = (Array)value;
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    Copy(array.GetValue(i), type.GetElementType(), map, out item);
                    result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    object item;
                    Copy(element, type.GetGenericArguments()[0], map, out item);
                    list.Add(item);
                }
                copy = list;
                return true;
            }
            if (!IsSerializableClass(type)) return false;
            copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute;
        /// <summary>
        /// There is no sound here: a sound that would be heard is written to the console.
        /// </summary>
        public void Play()
        {
            if (!mute) Debug.Log("sound " + name);
        }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public struct Ray2D
    {
        public Vector2 origin;
        public Vector2 direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only a ray that points nowhere is cast, as the game does: it hits the active box that
        /// holds its origin.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            foreach (var box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                Vector3 center = box.transform.position;
                // The box's size is used as it is, with no offset and no transform scale, while
                // Unity scales a BoxCollider2D by its transform.
                if (box.enabled && Mathf.Abs(origin.x - center.x) <= box.size.x * 0.5f && Mathf.Abs(origin.y - center.y) <= box.size.y * 0.5f)
                {
                    hit.collider = box;
                    break;
                }
            }
            return hit;
        }
    }

    public class Camera
    {
        public static readonly Camera main = new Camera();
        /// <summary>
        /// Screen and world are one here.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public enum KeyCode { None, Escape }

    /// <summary>
    /// The start sets the mouse and keys for one frame; Engine.Frame clears them after it.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseButtonDown, mouseButtonUp;
        public static KeyCode keyDown;

        /// <summary>
        /// Only the left button (0) is reported. Any other button always gives false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseButtonUp; }
        public static bool GetKeyDown(KeyCode key) { return key == keyDown; }

        internal static void EndFrame()
        {
            mouseButtonDown = mouseButtonUp = false;
            keyDown = KeyCode.None;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer here, whatever the machine, where Unity reports the platform the
        /// player runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// A folder under the current directory unless set, so saves go into Data beside it.
        /// </summary>
        public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");
        /// <summary>
        /// The same folder as dataPath, while Unity gives a separate writable folder for persistent
        /// data.
        /// </summary>
        public static string persistentDataPath { get { return dataPath; } }
    }

    public static class Screen
    {
        /// <summary>
        /// There is no window here to size.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { }
    }

    public static class Social
    {
        /// <summary>
        /// The platform that signs the user in, set by its Activate.
        /// </summary>
        public static ISocialPlatform Active;
        public static readonly LocalUser localUser = new LocalUser();

        public class LocalUser
        {
            public bool authenticated { get; private set; }
            public void Authenticate(Action<bool> callback)
            {
                // Signs in at once whenever any platform has been set active, and calls back
                // before returning. In Unity, Social.localUser is the active platform's own user,
                // and that platform does the sign-in.
                authenticated = Active != null;
                callback(authenticated);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// Empty here, while Unity's ISocialPlatform declares the platform's members, such as the local
    /// user and score reporting. The Google Play stub's methods are therefore reached only through
    /// its own type.
    /// </summary>
    public interface ISocialPlatform { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the end of this frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.pendingscene = sceneBuildIndex; }
    }
}
