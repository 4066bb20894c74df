// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, coroutines, messages). Plain: no rendering, no collision detection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : ReferenceEquals(o, null) && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object o)
        {
            // Destruction happens at once here: OnDisable and OnDestroy run inside this call and
            // the object reads as destroyed right after it. Unity waits until the end of the
            // current frame before it destroys the object.
            if (o is GameObject) Host.DestroyObject((GameObject)o);
            else if (o is Component) Host.DestroyComponent((Component)o, true);
            else if (!ReferenceEquals(o, null)) o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            var go = o as GameObject ?? ((Component)o).gameObject;
            go.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var src = original as GameObject ?? ((Component)original).gameObject;
            // Each copied component starts as a member-wise copy of the original, so every field
            // is copied, private ones included, and lists, arrays and other non-Object references
            // are shared with the original. Unity instead copies only serialized fields and gives
            // the clone its own arrays and lists.
            var copy = Host.Clone(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var c in map.Values.OfType<Component>().ToList())
                foreach (var f in Host.Fields(c.GetType()))
                {
                    var v = f.GetValue(c) as Object;
                    Object m;
                    if (!ReferenceEquals(v, null) && map.TryGetValue(v, out m)) f.SetValue(c, m);
                }
            foreach (var c in map.Values.OfType<Component>().ToList()) Host.Wake(c);
            return map[original];
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Host.Active().SelectMany(g => g.components).Where(type.IsInstanceOfType).Cast<Object>().ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeFlag = true, keep;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeInHierarchy { get { return activeFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public bool activeSelf { get { return activeFlag; } }
        public void SetActive(bool state) { SetActive(state, false); }
        public void SetActiveRecursively(bool state) { SetActive(state, true); }

        // Sets this object's own state, or with recursive that of every object below it too; everything below that is
        // now inactive loses its coroutines, and each component whose active state changed gets OnEnable/OnDisable.
        void SetActive(bool state, bool recursive)
        {
            var all = transform.Descendants().Select(t => t.gameObject).ToList();
            if (recursive) foreach (var g in all) g.activeFlag = state;
            else activeFlag = state;
            foreach (var g in all)
            {
                if (!g.activeInHierarchy) Host.routines.RemoveAll(r => r.owner.gameObject == g);
                foreach (var c in g.components.ToList()) Host.Wake(c);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
            return AddComponent(type);
        }
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Host.Wake(c);
            return c;
        }

        public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return transform.Descendants(!includeInactive).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            Host.Check(Host.Send(this, methodName, value), methodName, options);
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            for (var t = transform; t != null; t = t.parent) found |= Host.Send(t.gameObject, methodName, value);
            Host.Check(found, methodName, options);
        }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var t in transform.Descendants(true).ToList()) found |= Host.Send(t.gameObject, methodName, value);
            Host.Check(found, methodName, options);
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        /// <summary>
        /// A tag that was never defined gives an empty array here, and FindGameObjectWithTag then
        /// gives null. Unity throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.Active().Where(g => g.tag == tag).ToArray(); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    }

    public class Component : Object
    {
        internal bool awoken, enableSent, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        internal Component CloneRaw() { return (Component)MemberwiseClone(); }

        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(methodName, value, options); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, null, options); }

        public AudioSource audio { get { return gameObject.audio; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Collider collider { get { return gameObject.collider; } }
        public Camera camera { get { return gameObject.camera; } }
        public Animation animation { get { return gameObject.animation; } }
        public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; if (gameObject != null) Host.Wake(this); }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object wait;
        internal int yieldFrame;
        internal float resumeTime;

        internal bool Ready()
        {
            if (Time.frameCount <= yieldFrame) return false;
            if (wait is WaitForSeconds) return Time.time >= resumeTime;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }

        internal void Step()
        {
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e) { done = true; Debug.LogError(e); return; }
            wait = routine.Current;
            yieldFrame = Time.frameCount;
            if (wait is WaitForSeconds) resumeTime = Time.time + ((WaitForSeconds)wait).seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Host.Find(GetType(), methodName, value != null);
            return Start((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine Start(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, routine = routine, methodName = methodName, yieldFrame = -1 };
            c.Step();
            if (!c.done) Host.routines.Add(c);
            return c;
        }

        public void StopCoroutine(string methodName) { Stop(r => r.methodName == methodName); }
        public void StopAllCoroutines() { Stop(r => true); }

        void Stop(Func<Coroutine, bool> which)
        {
            foreach (var r in Host.routines.Where(r => r.owner == this && which(r)).ToList())
            {
                r.done = true;
                Host.routines.Remove(r);
            }
        }
    }

    public class Transform : Component
    {
        Vector3 _localPosition, _localScale = Vector3.one;
        Quaternion _localRotation = Quaternion.identity;
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return _parent; }
            set
            {
                var p = position;
                var r = rotation;
                if (_parent != null) _parent.children.Remove(this);
                _parent = value;
                if (value != null) value.children.Add(this);
                // Only world position and rotation are restored after re-parenting, and localScale
                // is left as it was, so lossyScale changes whenever the new parent is scaled
                // differently. Unity's parent setter also adjusts localScale to keep the world
                // scale.
                position = p;
                rotation = r;
            }
        }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        internal IEnumerable<Transform> Descendants(bool activeOnly = false)
        {
            if (activeOnly && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var c in children.ToList())
                foreach (var d in c.Descendants(activeOnly)) yield return d;
        }

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return _localRotation.eulerAngles; } set { _localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var l = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class ExecuteInEditMode : Attribute { }
    public sealed class HideInInspector : Attribute { }
}
