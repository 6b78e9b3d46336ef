// Stand-in for the Unity engine: GameObject (components, active state, tags, find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            Attach(m_Transform);
            UnityHost.s_Objects.Add(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is accepted and compared here, including by CompareTag and
        /// FindGameObjectWithTag; Unity rejects a tag not defined in the Tag Manager, throwing on
        /// assignment and on FindGameObjectWithTag and logging an error from CompareTag.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>A prefab (made by UnityHost.NewPrefab) and everything under it stays out of the scene.</summary>
        internal bool isAsset
        {
            get { return m_Transform.root.gameObject.m_IsAsset; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            if (activeInHierarchy != was && !isAsset)
            {
                UnityHost.Activate(this, !was);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(m_Transform is RectTransform))
            {
                var rt = new RectTransform();
                rt.m_GameObject = this;
                m_Transform.CopyTo(rt);
                m_Transform.ReplaceWith(rt);
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                m_Transform = rt;
                return rt;
            }
            // Only RequireComponent is honoured here; DisallowMultipleComponent is not checked, so
            // a second copy is added where Unity refuses.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type) == null)
                {
                    AddComponent(req.m_Type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && !isAsset)
            {
                UnityHost.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            GetComponentsInChildren(includeInactive, list);
            return list.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, includeInactive, result);
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (c is T t)
                {
                    result.Add(t);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>Calls the named method (no argument or one) on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && UnityHost.FindMethod(c.GetType(), methodName) != null)
                {
                    received = true;
                    UnityHost.Send(c, methodName, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// <summary>Finds an active scene object by name, or by a path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            int slash = name.IndexOf('/');
            foreach (GameObject go in UnityHost.s_Objects.ToArray())
            {
                if (!go.activeInHierarchy || go.isAsset)
                {
                    continue;
                }
                if (slash < 0 && go.name == name)
                {
                    return go;
                }
                if (slash > 0 && go.transform.parent == null && go.name == name.Substring(0, slash))
                {
                    Transform t = go.transform.Find(name.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in UnityHost.s_Objects)
            {
                if (go.activeInHierarchy && !go.isAsset && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }

        internal override Object CloneObject()
        {
            return Cloner.Clone(this);
        }
    }
}
