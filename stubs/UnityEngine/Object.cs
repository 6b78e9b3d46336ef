// Stand-in for the Unity engine: UnityEngine.Object (destroyed-object == null rule, Destroy, Instantiate), ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] string m_Name = "";

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other == null ? IsNull(this) : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>Destroyed at the end of the current frame (GameObjects and components first get OnDisable/OnDestroy).</summary>
        public static void Destroy(Object obj)
        {
            UnityHost.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            UnityHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        /// <summary>Plain objects (assets) are cloned field by field.</summary>
        internal virtual Object CloneObject()
        {
            // MemberwiseClone is shallow, so the clone shares lists, arrays and other referenced
            // objects with the original, whereas Unity's Instantiate gives a ScriptableObject its
            // own copies of its serialized lists and arrays.
            Object clone = (Object)MemberwiseClone();
            clone.m_Name = m_Name + "(Clone)";
            return clone;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            // Only OnEnable is sent here; Unity also calls Awake on a ScriptableObject made by
            // CreateInstance, before OnEnable.
            UnityHost.Send(so, "OnEnable");
            return so;
        }
    }

    /// <summary>
    /// Instantiate: clones a GameObject hierarchy with its components; serialized fields (public or
    /// [SerializeField]) are copied, lists, arrays and [Serializable] classes copied, references into the
    /// source hierarchy remapped to the clone, UnityEvents start empty.
    /// </summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent = null)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                return original.CloneObject();
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, parent, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, src.GetType(), map);
                }
            }
            if (clone.activeInHierarchy)
            {
                UnityHost.Activate(clone, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            map[src] = go;
            map[src.transform] = go.transform;
            go.m_ActiveSelf = src.activeSelf;
            go.layer = src.layer;
            go.tag = src.tag;
            src.transform.CopyTo(go.transform);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            foreach (Component c in src.m_Components)
            {
                if (!(c is Transform))
                {
                    var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(cc);
                    map[c] = cc;
                }
            }
            foreach (Transform child in src.transform.m_Children)
            {
                CloneTree(child.gameObject, go.transform, map);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    {
                        continue;
                    }
                    object v = CopyValue(f.GetValue(src), map, engine);
                    if (v != s_Skip)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        static readonly object s_Skip = new object();

        static object CopyValue(object v, Dictionary<Object, Object> map, bool engine)
        {
            if (v == null || v is string || v.GetType().IsValueType)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object m) ? m : o;
            }
            if (v is Events.UnityEventBase)
            {
                // Unity copies a serialized UnityEvent's persistent listeners into the clone; here
                // the clone gets a fresh event with no listeners.
                return Activator.CreateInstance(v.GetType(), true);
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(CopyValue(a.GetValue(i), map, true), i);
                }
                return na;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v)
                {
                    nl.Add(CopyValue(e, map, true));
                }
                return nl;
            }
            if (type.IsSerializable && !(v is Delegate) && !type.FullName.StartsWith("System."))
            {
                object nv = Activator.CreateInstance(type, true);
                CopyFields(v, nv, type, map);
                return nv;
            }
            return engine ? v : s_Skip;
        }
    }
}
