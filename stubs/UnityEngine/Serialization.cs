// Plain stand-in for the Unity engine (UnityEngine.dll): not the engine, only what the client's
// scripts call. This file: the engine's serialization rules (which fields are serialized: public
// or [SerializeField], not static, readonly or [NonSerialized]), used by Instantiate to copy
// components, by JsonUtility and the asset loaders to read JSON (Newtonsoft.Json underneath),
// and by prefab placeholders, whose serialized component fields get blank placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class FieldSerializer
    {
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        /// <summary>The serialized fields of a type, base classes' first.</summary>
        public static FieldInfo[] SerializedFields(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] result;
                if (s_fields.TryGetValue(type, out result)) return result;
                var list = new List<FieldInfo>();
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                foreach (var t in chain)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.Name.IndexOf('<') >= 0) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!IsSerializableType(f.FieldType, 0)) continue;
                        list.Add(f);
                    }
                }
                result = list.ToArray();
                s_fields[type] = result;
                return result;
            }
        }

        private static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (depth > 0 && (t.IsArray || IsList(t))) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            if (IsList(t)) return IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t == typeof(object)) return false;
            if (t.IsGenericType) return false;
            return t.IsSerializable || t.Namespace == "UnityEngine";
        }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return FormatterServices.GetUninitializedObject(t); }
        }

        /// <summary>Copies the serialized fields; references found in map are pointed at their copies.</summary>
        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            CopyFields(src, dst, map, 0);
        }

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = f.GetValue(src);
                if (v is UnityEventBase)
                {
                    if (f.GetValue(dst) == null) f.SetValue(dst, NewInstance(v.GetType()));
                    continue;
                }
                f.SetValue(dst, CopyValue(v, map, depth));
            }
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            var o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return copy;
            }
            if (IsList(t))
            {
                var list = (IList)NewInstance(t);
                foreach (var e in (IList)v) list.Add(CopyValue(e, map, depth));
                return list;
            }
            if (depth >= MaxDepth) return null;
            var obj = NewInstance(t);
            CopyFields(v, obj, map, depth + 1);
            return obj;
        }

        /// <summary>As after the engine's deserialization: no serialized string, array, list or plain class is left null.</summary>
        public static void FillDefaults(object obj) { FillDefaults(obj, 0); }

        private static void FillDefaults(object obj, int depth)
        {
            if (obj == null || depth >= MaxDepth) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (typeof(Object).IsAssignableFrom(ft) || ft.IsPrimitive || ft.IsEnum) continue;
                if (v == null)
                {
                    if (ft == typeof(string)) v = string.Empty;
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (!ft.IsValueType) v = NewInstance(ft);
                    if (v != null) f.SetValue(obj, v);
                }
                if (v == null || v is string || ft.IsValueType) continue;
                if (v is IList)
                {
                    foreach (var e in (IList)v) { if (e != null && !(e is Object) && !e.GetType().IsValueType && !(e is string)) FillDefaults(e, depth + 1); }
                }
                else if (!(v is UnityEventBase)) FillDefaults(v, depth + 1);
            }
        }

        public static void Populate(string json, object target)
        {
            JsonConvert.PopulateObject(json, target, JsonSettings);
        }

        /// <summary>Reads JSON with the engine's field rules: fields only, private [SerializeField] ones too, object references left out.</summary>
        private sealed class UnityContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.Namespace == "System" || objectType.Namespace != null && objectType.Namespace.StartsWith("System.")) return base.GetSerializableMembers(objectType);
                return SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                var ft = ((FieldInfo)member).FieldType;
                var et = ft.IsArray ? ft.GetElementType() : (IsList(ft) ? ft.GetGenericArguments()[0] : ft);
                if (typeof(Object).IsAssignableFrom(et) || typeof(UnityEventBase).IsAssignableFrom(ft)) p.Ignored = true;
                return p;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Engine objects are filled field by field, never through their ISerializable or list shape.
                if (typeof(Object).IsAssignableFrom(objectType)) return CreateObjectContract(objectType);
                return base.CreateContract(objectType);
            }
        }
    }

    /// <summary>
    /// Blank placeholders for prefabs: a placeholder GameObject adds the components and children it
    /// is asked for, and the serialized fields of its components that are left empty get blank
    /// objects: GameObject, Transform and component fields get a new child GameObject (named after
    /// the field) holding that component (or the child of that name that the prefab file describes,
    /// or, for a project's component type, the nearest one of that type already there or above it); art
    /// fields (Sprite, Material, AudioClip...) get a blank object; strings, arrays and lists are
    /// never null.
    /// </summary>
    internal static class Placeholders
    {
        private const int MaxDepth = 6;

        public static GameObject Prefab(string name)
        {
            return new GameObject(name, true) { m_placeholder = true };
        }

        public static Transform Child(Transform parent, string name)
        {
            var go = new GameObject(name, parent.gameObject.m_isAsset) { m_placeholder = true };
            EngineLoop.RemoveRoot(go);
            go.transform.m_parent = parent;
            parent.m_children.Add(go.transform);
            return go.transform;
        }

        private static int Depth(GameObject go)
        {
            int d = 0;
            for (var t = go.transform.m_parent; t != null && t.gameObject.m_placeholder; t = t.m_parent) d++;
            return d;
        }

        private static string Label(FieldInfo f)
        {
            var n = f.Name;
            if (n.StartsWith("m_")) n = n.Substring(2);
            return n.TrimStart('_');
        }

        /// <summary>Adds the components and children that a prefab file's JSON names.</summary>
        public static void Build(GameObject go, JObject node)
        {
            go.m_placeholderData = node;
            // The children first: a component's field named like one of them refers to it.
            var children = node["children"] as JObject;
            if (children != null)
            {
                foreach (var child in children.Properties())
                {
                    if (child.Value is JObject) Build(Child(go.transform, child.Name).gameObject, (JObject)child.Value);
                }
            }
            foreach (var p in node.Properties())
            {
                var value = p.Value as JObject;
                if (value == null || p.Name == "children") continue;
                var ct = AssetFiles.FindComponentType(p.Name);
                // "Transform" places the object: {"Transform": {"m_LocalPosition": {"x": 0, "y": 0, "z": -100}}}.
                if (ct != null && typeof(Transform).IsAssignableFrom(ct)) FieldSerializer.Populate(value.ToString(), go.transform);
                else if (ct != null) go.AddComponentInternal(ct, false);
                else Debug.LogWarning("Prefab " + go.name + ": no component type " + p.Name);
            }
            // A ToggleGroup groups the toggles that the file puts below it.
            var group = go.FindComponent(typeof(UI.ToggleGroup)) as UI.ToggleGroup;
            if (group != null) foreach (var t in go.GetComponentsInChildren<UI.Toggle>(true)) t.group = group;
        }

        public static void Fill(Component c)
        {
            var go = c.gameObject;
            var data = go.m_placeholderData == null ? null : (go.m_placeholderData[c.GetType().Name] ?? go.m_placeholderData[c.GetType().FullName]) as JObject;
            if (data != null)
            {
                try { FieldSerializer.Populate(data.ToString(), c); }
                catch (JsonException e) { Debug.LogError("Prefab data for " + c.GetType().Name + " on " + go.name + ": " + e.Message); }
            }
            FillObject(c, c, Depth(go), data);
        }

        private static void FillObject(object obj, Component owner, int depth, JObject data)
        {
            foreach (var f in FieldSerializer.SerializedFields(obj.GetType()))
            {
                if (f.IsDefined(typeof(KeepNullAttribute), true)) continue;
                var ft = f.FieldType;
                var v = f.GetValue(obj);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if ((Object)v == null && depth < MaxDepth)
                    {
                        var p = Make(ft, Label(f), owner);
                        if (p != null) f.SetValue(obj, p);
                    }
                    continue;
                }
                if (ft.IsPrimitive || ft.IsEnum || ft.IsValueType) continue;
                var et = ft.IsArray ? ft.GetElementType() : (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null);
                var count = data == null ? null : data[f.Name] as JValue;
                if (et != null && typeof(Object).IsAssignableFrom(et) && count != null && count.Type == JTokenType.Integer && (v == null || ((IList)v).Count == 0))
                {
                    int n = (int)count;
                    var items = Array.CreateInstance(et, n);
                    for (int i = 0; i < n; i++) items.SetValue(Make(et, Label(f) + i, owner), i);
                    v = ft.IsArray ? (object)items : Activator.CreateInstance(ft, items);
                    f.SetValue(obj, v);
                    continue;
                }
                if (v == null)
                {
                    if (ft == typeof(string)) v = string.Empty;
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else
                    {
                        try { v = Activator.CreateInstance(ft, true); }
                        catch (MissingMethodException) { v = FormatterServices.GetUninitializedObject(ft); }
                    }
                    f.SetValue(obj, v);
                }
                if (v is string || v is IList || v is UnityEventBase) continue;
                if (depth < MaxDepth) FillObject(v, owner, depth + 1, null);
            }
        }

        private static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            if (t == typeof(Texture)) return typeof(Texture2D);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            return null;
        }

        /// <summary>The child the prefab file names after a field, anywhere below the owner.</summary>
        private static Transform Named(Transform t, string label)
        {
            foreach (var c in t.m_children)
            {
                var found = c.gameObject.m_placeholderData != null && c.gameObject.name == label ? c : Named(c, label);
                if (found != null) return found;
            }
            return null;
        }

        private static Object Make(Type ft, string label, Component owner)
        {
            // A child that the prefab file names after the field (made before the component) is the one it refers to.
            var named = Named(owner.transform, label);
            if (named != null && (ft == typeof(GameObject) || typeof(Transform).IsAssignableFrom(ft) || (typeof(Component).IsAssignableFrom(ft) && Concrete(ft) != null)))
                return ft == typeof(GameObject) ? named.gameObject : typeof(Transform).IsAssignableFrom(ft) ? named : (Object)named.gameObject.FindOrPlaceholder(Concrete(ft));
            if (ft == typeof(GameObject)) return Child(owner.transform, label).gameObject;
            if (typeof(Transform).IsAssignableFrom(ft)) return Child(owner.transform, label);
            var concrete = Concrete(ft);
            if (concrete == null || ft == typeof(Object) || ft == typeof(Component)) return null;
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (named != null) return named.gameObject.FindOrPlaceholder(concrete);
                // A project component above may be what the field refers to (an item's panel...);
                // an engine component (Text, Image...) always gets its own child.
                for (var t = ft.Assembly == typeof(Component).Assembly ? null : owner.transform; t != null; t = t.m_parent)
                {
                    foreach (var c in t.gameObject.m_components)
                    {
                        if (c != owner && !c.m_destroyed && ft.IsInstanceOfType(c)) return c;
                    }
                }
                return Child(owner.transform, label).gameObject.AddComponentInternal(concrete, true);
            }
            var obj = typeof(ScriptableObject).IsAssignableFrom(concrete)
                ? ScriptableObject.CreateInstance(concrete)
                : (Object)Activator.CreateInstance(concrete, true);
            obj.name = label;
            return obj;
        }
    }

    /// <summary>Marks a stand-in field that a prefab placeholder leaves empty (as an unset reference in a real prefab).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class KeepNullAttribute : Attribute { }
}
