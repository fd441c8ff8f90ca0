// Stand-in for Unity's Instantiate: copies an object's hierarchy and components; references that point inside
// the copied hierarchy are pointed at the copy. Script components get their serialized fields copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null) return (T)original.ShallowCopy();
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var copy = CopyTree(go, map);
            foreach (var pair in map.ToList())
                if (pair.Value is Component c) Remap(pair.Key, c, map);
            copy.transform.SetParent(parent, false);
            copy.name = go.name + "(Clone)";
            if (copy.activeInHierarchy) Runtime.ActiveChanged(copy, true);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = false };
            copy.components.Clear();
            map[source] = copy;
            foreach (var c in source.components)
            {
                Component cc;
                if (c.GetType().Assembly == typeof(Object).Assembly) { cc = (Component)c.ShallowCopy(); cc.destroyed = false; }
                else cc = (Component)Activator.CreateInstance(c.GetType());
                if (cc is MonoBehaviour mb) { mb.awoken = mb.started = mb.onEnabled = false; }
                cc.go = copy;
                copy.components.Add(cc);
                if (cc is Transform t) copy.transform = t;
                map[c] = cc;
            }
            foreach (var c in copy.components) c.AfterClone(map);
            foreach (var child in source.transform.children)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.parentTransform = copy.transform;
                copy.transform.children.Add(cc.transform);
            }
            copy.active = source.active;
            return copy;
        }

        static void Remap(Object source, Component copy, Dictionary<Object, Object> map)
        {
            bool engine = copy.GetType().Assembly == typeof(Object).Assembly;
            for (var t = copy.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "go" || f.Name == "parentTransform" || f.Name == "children") continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                    if (!engine && !serialized) continue;
                    f.SetValue(copy, Copy(f.GetValue(engine ? copy : source), map, !engine));
                }
        }

        static object Copy(object value, Dictionary<Object, Object> map, bool deep)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a when deep:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, true), i);
                    return arr;
                case IList l when deep && value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Copy(item, map, true));
                    return list;
                // Any other value passes through unchanged, so a field holding an instance of a
                // plain class, such as a Dictionary or a [Serializable] class, is shared between
                // the original and the clone. Unity instead copies serializable class instances by
                // value, and leaves fields of types it does not serialize at their initial values
                // in the clone.
                default: return value;
            }
        }
    }
}
