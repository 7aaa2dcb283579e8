// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component and
// their lifecycle), written from what the plug-ins call. The engine itself is not rebuilt: there
// is no frame loop, so Awake and Start run as soon as a component becomes active.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        [NonSerialized]
        private bool m_destroyed;

        public virtual string name { get; set; }

        private static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (!IsAlive(a) || !IsAlive(b))
            {
                return !IsAlive(a) && !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && !IsAlive(this);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Runs OnDestroy on the object's components (a whole GameObject with its children) and
        /// detaches it; afterwards it compares equal to null.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            // Destruction takes effect at once here, OnDestroy included, so the object compares
            // equal to null right after this call. Unity delays actual destruction until after the
            // current Update loop.
            if (obj is GameObject go)
            {
                go.DestroyTree();
            }
            else if (obj is Component component)
            {
                // A Transform is removed like any other component here, while Unity refuses to
                // destroy a Transform and logs an error.
                component.gameObject.RemoveComponent(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        internal void MarkDestroyed()
        {
            m_destroyed = true;
        }

        /// <summary>
        /// The stand-in has no scene teardown, so every object already outlives a scene load.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null);
            ((copy as GameObject)?.transform ?? (copy as Component).transform).position = position;
            return copy;
        }

        /// <summary>
        /// Copies a GameObject (or the GameObject of a component) with all its components and
        /// children, as the engine serializes them: values and plain objects are deep-copied,
        /// engine objects inside the copied hierarchy point at their copies, others are shared.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            foreach (GameObject go in source.SelfAndDescendants())
            {
                map[go] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
                foreach (Component c in go.m_components)
                {
                    map[c] = RuntimeHelpers.GetUninitializedObject(c.GetType());
                }
            }
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
            }
            GameObject copy = (GameObject)map[source];
            copy.name = source.name + "(Clone)";
            copy.transform.m_parent = null;
            copy.transform.parent = parent;
            copy.WakeTree();
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        field.SetValue(to, CopyValue(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value is Delegate || value is MemberInfo)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (!type.IsValueType && map.TryGetValue(value, out object known))
            {
                return known;
            }
            if (value is Object)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copyArray = (Array)array.Clone();
                map[value] = copyArray;
                for (int i = 0; i < array.Length; i++)
                {
                    copyArray.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copyArray;
            }
            if (value is IList list && type.IsGenericType)
            {
                IList copyList = (IList)Activator.CreateInstance(type);
                map[value] = copyList;
                foreach (object item in list)
                {
                    copyList.Add(CopyValue(item, map));
                }
                return copyList;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                map[value] = copy;
            }
            CopyFields(value, copy, type, map);
            return copy;
        }
    }

    /// <summary>
    /// A named object holding components and, through its Transform, children.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            m_components.Add(new Transform { m_gameObject = this });
        }

        public Transform transform => (Transform)m_components[0];

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy => m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Activating an object wakes every component that becomes active in the hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            m_activeSelf = value;
            // No OnEnable or OnDisable is sent here, unlike Unity, which sends them as the active
            // state in the hierarchy changes.
            WakeTree();
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.m_gameObject = this;
            m_components.Add(component);
            if (activeInHierarchy)
            {
                component.Wake();
                component.Begin();
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            // Components on inactive objects are included here. Unity's GetComponentsInChildren
            // without arguments leaves them out.
            return SelfAndDescendants().SelectMany(go => go.m_components.OfType<T>()).ToArray();
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.m_children.ToList())
            {
                foreach (GameObject go in child.gameObject.SelfAndDescendants())
                {
                    yield return go;
                }
            }
        }

        /// <summary>
        /// Awake on every active component not yet awake, then Start on each, as the engine does
        /// for a hierarchy that becomes active.
        /// </summary>
        internal void WakeTree()
        {
            List<Component> active = SelfAndDescendants().Where(go => go.activeInHierarchy).SelectMany(go => go.m_components.ToList()).ToList();
            active.ForEach(c => c.Wake());
            active.ForEach(c => c.Begin());
        }

        internal void RemoveComponent(Component component)
        {
            component.Message("OnDestroy");
            m_components.Remove(component);
            component.MarkDestroyed();
        }

        internal void DestroyTree()
        {
            Transform own = transform;
            own.parent = null;
            foreach (Transform child in own.m_children.ToList())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component component in m_components.ToList())
            {
                RemoveComponent(component);
            }
            MarkDestroyed();
        }
    }

    /// <summary>
    /// Anything attached to a GameObject; its name is the GameObject's.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_gameObject;
        [NonSerialized]
        private bool m_awake;
        [NonSerialized]
        private bool m_started;

        public GameObject gameObject => m_gameObject;

        public Transform transform => m_gameObject.transform;

        public override string name
        {
            get => m_gameObject.name;
            set => m_gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        internal void Wake()
        {
            if (!m_awake)
            {
                m_awake = true;
                Message("Awake");
            }
        }

        internal void Begin()
        {
            if (m_awake && !m_started)
            {
                m_started = true;
                Message("Start");
            }
        }

        /// <summary>
        /// Calls the named lifecycle method, private ones included, if the class declares it.
        /// </summary>
        internal void Message(string method)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info != null)
                {
                    info.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Position and place in the hierarchy of a GameObject.
    /// </summary>
    public class Transform : Component
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        /// <summary>
        /// A plain field here: setting a parent neither moves it nor makes it relative. In Unity,
        /// position is in world space and follows the parent.
        /// </summary>
        public Vector3 position;

        public Transform parent
        {
            get => m_parent;
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                m_parent?.m_children.Add(this);
            }
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index)
        {
            return m_children[index];
        }
    }

    public class Sprite : Object
    {
    }
}
