using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Start
{
    /// <summary>
    /// Fills a behaviour's serialized references the way a saved scene would: each public or
    /// [SerializeField] field holding a component, GameObject, Transform or art asset (or an array or
    /// list of them, or a [Serializable] class holding them) gets a child object named after the
    /// field, with that component, filled in turn. A field whose type the scene already holds once
    /// (a top-level view, the camera) points at that one. A field named "...prefab..." gets an object
    /// kept out of the scene (UnityHost.NewPrefab) for Instantiate to clone. A field's object that the
    /// code shows or hides as a group holds the objects of the fields named for it.
    /// </summary>
    public class SceneFiller
    {
        private const int k_MaxDepth = 8;

        private readonly Dictionary<Type, Object> m_Shared = new Dictionary<Type, Object>();
        private readonly Func<string, int> m_CountOf;
        private readonly Dictionary<string, Type[]> m_Companions;
        private readonly Dictionary<string, object> m_Values;
        private readonly Dictionary<string, string[]> m_Groups;

        /// <summary>
        /// countOf answers the element count of an empty list field, by "Type.field", or -1: then a
        /// list of art gets one placeholder and any other list stays empty. companions names the
        /// components an object carries beside a component of a type (by type name) or beside a
        /// field's (by "Type.field"). values holds the scene's own settings, by "Type.field". groups names
        /// the fields of the same owner whose objects a group's object holds, by "Type.field" of the group.
        /// </summary>
        public SceneFiller(Func<string, int> countOf, Dictionary<string, Type[]> companions, Dictionary<string, object> values, Dictionary<string, string[]> groups = null)
        {
            m_CountOf = countOf;
            m_Companions = companions;
            m_Values = values;
            m_Groups = groups ?? new Dictionary<string, string[]>();
        }

        /// <summary>
        /// Fields of this exact type point at obj instead of getting their own.
        /// </summary>
        public T Share<T>(T obj) where T : Object
        {
            m_Shared[obj.GetType()] = obj;
            return obj;
        }

        /// <summary>
        /// A new object named name under parent with a component of the type, not filled yet.
        /// </summary>
        public Component Place(Type type, Transform parent, string name)
        {
            return (Component)Make(type, name, parent, 0, true, null, false);
        }

        public T Place<T>(Transform parent, string name) where T : Component
        {
            return (T)Place(typeof(T), parent, name);
        }

        /// <summary>
        /// A new object named name under parent with a component of the type, filled.
        /// </summary>
        public T Add<T>(Transform parent, string name) where T : Component
        {
            return (T)Make(typeof(T), name, parent, 0, true, null, true);
        }

        public void Fill(object owner, Transform host, int depth = 0)
        {
            for (Type t = owner.GetType(); t != null && IsScript(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly)
                    {
                        FillField(owner, f, t.Name + "." + f.Name, host, depth);
                    }
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m_Groups.TryGetValue(t.Name + "." + f.Name, out string[] members))
                    {
                        foreach (string member in members)
                        {
                            TransformOf(t.GetField(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner)).SetParent(TransformOf(f.GetValue(owner)), false);
                        }
                    }
                }
            }
        }

        private static Transform TransformOf(object obj)
        {
            return obj is GameObject go ? go.transform : ((Component)obj).transform;
        }

        private void FillField(object owner, FieldInfo f, string key, Transform host, int depth)
        {
            Type type = f.FieldType;
            object value = f.GetValue(owner);
            Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (m_Values.TryGetValue(key, out object setting))
            {
                f.SetValue(owner, setting);
            }
            else if (IsFilled(type))
            {
                if (value as Object == null)
                {
                    f.SetValue(owner, Beside(owner, f) ?? Make(type, f.Name, host, depth, false, key, true));
                }
            }
            else if (element != null && (IsFilled(element) || IsRecord(element)))
            {
                IList list = (IList)value;
                int count = list != null && list.Count > 0 ? list.Count : m_CountOf(key);
                count = count >= 0 ? count : IsArt(element) ? 1 : 0;
                Array items = Array.CreateInstance(element, count);
                for (int i = 0; i < count; i++)
                {
                    object item = list != null && i < list.Count ? list[i] : null;
                    if (item == null || item is Object o && o == null)
                    {
                        item = IsRecord(element) ? MakeRecord(element, f.Name + "[" + i + "]", host, depth) : Make(element, f.Name + i, host, depth, true, key, true);
                    }
                    items.SetValue(item, i);
                }
                f.SetValue(owner, type.IsArray ? items : Activator.CreateInstance(type, items));
            }
            else if (IsRecord(type))
            {
                f.SetValue(owner, value != null && !type.IsValueType ? value : MakeRecord(type, f.Name, host, depth));
            }
            else if (value == null && (element != null || type == typeof(string)))
            {
                // Unity's serializer never leaves a string, list or array null: it loads them empty.
                f.SetValue(owner, type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
            }
        }

        /// <summary>
        /// A component that needs another one (e.g. a button's colorizer) sits on the object of the
        /// owner's field it is named after (upgradeButtonColorizer beside upgradeButton).
        /// </summary>
        private Component Beside(object owner, FieldInfo f)
        {
            foreach (RequireComponent need in f.FieldType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (FieldInfo other in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (other != f && f.Name.StartsWith(other.Name) && need.m_Type.IsAssignableFrom(other.FieldType) && other.GetValue(owner) is Component target && target != null)
                    {
                        Component c = target.gameObject.AddComponent(f.FieldType);
                        Fill(c, target.transform, 1);
                        return c;
                    }
                }
            }
            return null;
        }

        private object MakeRecord(Type type, string name, Transform host, int depth)
        {
            object record = Activator.CreateInstance(type, true);
            GameObject go = new GameObject(name);
            go.transform.SetParent(host, false);
            Fill(record, go.transform, depth + 1);
            return record;
        }

        private object Make(Type type, string name, Transform parent, int depth, bool distinct, string key, bool fill)
        {
            if (!distinct && m_Shared.TryGetValue(type, out Object shared))
            {
                return shared;
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                // Art: a blank placeholder asset; data assets are the data file's, not the scene's.
                Object art = IsArt(type) ? (Object)Activator.CreateInstance(type, true) : null;
                if (art != null)
                {
                    art.name = name;
                }
                return art;
            }
            if (type.IsAbstract || depth > k_MaxDepth)
            {
                return null;
            }
            bool prefab = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            // A UI graphic's object has a RectTransform, as in the editor.
            GameObject go = prefab ? UnityHost.NewPrefab(name) : new GameObject(name, typeof(UnityEngine.UI.Graphic).IsAssignableFrom(type) ? typeof(RectTransform) : typeof(Transform));
            if (!prefab)
            {
                go.transform.SetParent(parent, false);
            }
            Component c = type == typeof(GameObject) ? null : type == typeof(Transform) ? go.transform : go.AddComponent(type);
            foreach (string companionKey in new[] { type.Name, key })
            {
                if (companionKey != null && m_Companions.TryGetValue(companionKey, out Type[] companions))
                {
                    foreach (Type companion in companions)
                    {
                        Component added = go.GetComponent(companion) ?? go.AddComponent(companion);
                        if (IsScript(companion))
                        {
                            Fill(added, go.transform, depth + 1);
                        }
                    }
                }
            }
            if (fill && c != null && IsScript(type))
            {
                Fill(c, go.transform, depth + 1);
            }
            return type == typeof(GameObject) ? go : (object)c;
        }

        private static bool IsScript(Type type)
        {
            return type.Assembly != typeof(Object).Assembly && type.Assembly != typeof(object).Assembly;
        }

        private static bool IsFilled(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || IsArt(type);
        }

        /// <summary>
        /// Sprites, sounds, materials, SVG and the like: the engine's and the SVG renderer's assets.
        /// </summary>
        private static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                && (type.Assembly == typeof(Object).Assembly || type.Namespace == "SVGImporter");
        }

        /// <summary>
        /// A [Serializable] class of the scripts (not an asset), e.g. one row of a view's table, or
        /// such a struct that holds scene objects.
        /// </summary>
        private static bool IsRecord(Type type)
        {
            return (type.IsClass || Array.Exists(type.GetFields(), f => IsFilled(f.FieldType))) && type.IsSerializable && !typeof(Object).IsAssignableFrom(type) && IsScript(type) && !typeof(Delegate).IsAssignableFrom(type);
        }
    }
}
