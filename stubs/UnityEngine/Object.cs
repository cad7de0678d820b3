// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject and the attributes the scripts carry. Plain C#: the
// host (the example or a test) builds the objects and runs the frames through Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null and tests false, as in Unity.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) { bool x = a, y = b; return x || y ? ReferenceEquals(a, b) : true; }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o)
        {
            if (!o) return;
            // Destroy takes effect at once here, messages included, whereas Unity destroys the
            // object after the current frame's update loop.
            if (o is GameObject g) g.DestroyNow();
            else if (o is Component c) c.gameObject.Remove(c);
            else o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o)
        {
            var t = o is GameObject g ? g.transform : ((Component)o).transform;
            while (t.parent) t = t.parent;
            t.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = Copy(source, map);
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
            foreach (var b in map.Values.OfType<Behaviour>()) b.awoken = b.started = false;
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            if (copy.activeInHierarchy) Host.Activation(copy, true);
            return (T)map[original];
        }

        // Fields that pointed into the original point into the copy.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out var c)) return c;
            if (value is Object[] a && a.Any(x => x is object && map.ContainsKey(x)))
            {
                var b = (Object[])a.Clone();
                for (int i = 0; i < b.Length; i++) if (b[i] is object && map.TryGetValue(b[i], out var m)) b[i] = m;
                return b;
            }
            return value;
        }

        static GameObject Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var c = new GameObject(g.name) { tag = g.tag, layer = g.layer, active = g.active };
            map[g] = c;
            map[g.transform] = c.transform;
            c.transform.localPosition = g.transform.localPosition;
            c.transform.localRotation = g.transform.localRotation;
            c.transform.localScale = g.transform.localScale;
            foreach (var k in g.components.Where(k => !(k is Transform)))
                map[k] = c.Attach((Component)Activator.CreateInstance(k.GetType(), true));
            foreach (var child in g.transform.children) Copy(child.gameObject, map).transform.SetParent(c.transform);
            return c;
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, keep, prefab;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            Host.objects.Add(this);
        }

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is Behaviour b && !InPrefab) Host.behaviours.Add(b);
            return c;
        }

        internal bool InPrefab { get { var t = transform; while (t.parent) t = t.parent; return t.gameObject.prefab; } }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = (T)Attach(new T());
            if (activeInHierarchy && !Host.building && !InPrefab) Host.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var child in transform.children)
            {
                c = child.gameObject.GetComponentInChildren<T>();
                if (c != null) return c;
            }
            return default;
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Host.Activation(this, value);
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A message no component handles is ignored here; Unity's SendMessage logs an error by
            // default when no receiver is found.
            foreach (var c in components.ToArray()) Host.Send(c, methodName, value);
        }

        public static GameObject Find(string name) => Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag nobody uses gives an empty array here, unlike Unity, which throws for a tag not
        /// defined in its tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        internal void Remove(Component c)
        {
            if (c is Behaviour b && b.enabledSelf && activeInHierarchy) Host.Send(b, "OnDisable");
            // Destroying a single component sends OnDisable but not OnDestroy here, while Unity
            // also calls OnDestroy on it.
            c.destroyed = true;
            components.Remove(c);
            Host.behaviours.Remove(c as Behaviour);
            Host.routines.RemoveAll(r => r.owner == (object)c);
        }

        internal void DestroyNow()
        {
            if (activeInHierarchy) Host.Activation(this, false);
            transform.SetParent(null);
            Forget(this);
        }

        static void Forget(GameObject g)
        {
            g.destroyed = true;
            Host.objects.Remove(g);
            foreach (var c in g.components)
            {
                if (c is Behaviour b && b.awoken) Host.Send(c, "OnDestroy");
                c.destroyed = true;
                Host.behaviours.Remove(c as Behaviour);
            }
            Host.routines.RemoveAll(r => (object)r.owner.gameObject == g);
            foreach (var child in g.transform.children.ToArray()) Forget(child.gameObject);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledSelf = true, awoken, started;
        public bool enabled
        {
            get => enabledSelf;
            set
            {
                if (enabledSelf == value) return;
                enabledSelf = value;
                if (!gameObject.activeInHierarchy || Host.building || gameObject.InPrefab) return;
                if (value) Host.Wake(this);
                else Host.Send(this, "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Starts even on an inactive object here, while Unity refuses to start a coroutine on an
        /// inactive GameObject and logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        internal Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Vector3 lossyScale => parentTransform ? Vector3.Scale(parentTransform.lossyScale, localScale) : localScale;

        public Vector3 position
        {
            get => parentTransform ? parentTransform.TransformPoint(localPosition) : localPosition;
            set => localPosition = parentTransform ? parentTransform.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentTransform ? parentTransform.rotation * localRotation : localRotation;
            set => localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        // Setting the parent keeps the world position and rotation.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var p = position;
                var r = rotation;
                SetParent(value);
                position = p;
                rotation = r;
            }
        }

        internal void SetParent(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index) => children[index];
        public Vector3 forward => rotation * Vector3.forward;
        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var d = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MinAttribute : Attribute { public MinAttribute(float min) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
