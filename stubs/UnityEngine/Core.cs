// Plain stand-in for the Unity engine (UnityEngine.dll): not the engine, only what the client's
// scripts call. No rendering, no physics.
//
// This file: the object tree (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform,
// RectTransform, ScriptableObject), the MonoBehaviour lifecycle, coroutines, Invoke, and the
// frame loop that drives them:
//
//   UnityEngine.EngineLoop.Step()            runs one frame, Time.deltaTime = real time since the last step
//   UnityEngine.EngineLoop.Step(float dt)    runs one frame of dt seconds
//   UnityEngine.EngineLoop.Run()             steps at Application.targetFrameRate until Application.Quit()
//                                            is called, then sends OnApplicationQuit and destroys the scene
//   UnityEngine.EngineLoop.Reset()           destroys every object and clears the engine's state
//
// One frame: Start for the behaviours not started yet, Update, coroutines (yield null,
// WaitForSeconds, nested IEnumerator/Coroutine, AsyncOperation, WWW...), Invoke timers,
// LateUpdate, WaitForEndOfFrame coroutines, then the objects given to Destroy are destroyed.
// An exception thrown by a script is logged with Debug.LogException and the frame goes on.
//
// Prefab placeholders (see Assets.cs): a GameObject that Resources or an AssetBundle hands out for a
// prefab is a placeholder; asked for a component it lacks (GetComponent, or GetComponentInChildren
// for an engine component),
// a child it lacks (Transform.Find, GetChild), it adds one, and the serialized fields of the
// components it holds are filled with blank placeholders, so the scripts run without null
// references. Instantiate keeps this, with the clone's own tree. A search that includes inactive
// children (GetComponentInChildren(type, true)) looks for one already there and adds none.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId;
        private readonly int m_instanceId = Interlocked.Increment(ref s_nextInstanceId);
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_name; }
        internal virtual void SetName(string value) { m_name = value ?? string.Empty; }

        public int GetInstanceID() { return m_instanceId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_instanceId; }
        public override bool Equals(object other)
        {
            var o = other as Object;
            if (ReferenceEquals(o, null) && other != null) return false;
            return this == o;
        }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, false, position, rotation); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, false, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false, position, rotation); }

        /// <summary>Destroys the object at the end of the frame (or t seconds later).</summary>
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }
        /// <summary>
        /// The allowDestroyingAssets argument is ignored, so both overloads destroy any object, an
        /// asset included. Unity refuses to destroy an asset unless allowDestroyingAssets is true,
        /// and logs an error instead.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { EngineLoop.DestroyNow(obj); }

        /// <summary>The root of the object's tree survives SceneManager.LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (go == null) return;
            go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Only the components of active GameObjects are searched. Asking for GameObject or for a
        /// ScriptableObject type therefore gives null in this stub, while Unity's FindObjectOfType
        /// can return any loaded object of the type.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in EngineLoop.AllLiveGameObjects())
            {
                if (!go.activeInHierarchy) continue;
                var c = go.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform;
        private bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        /// <summary>On a root: an asset (a prefab handed out by Resources or an AssetBundle), never in the scene, never awake.</summary>
        internal bool m_isAsset;

        /// <summary>Whether the tree this GameObject is in is an asset's.</summary>
        internal bool IsAsset
        {
            get { var p = m_transform.m_parent; return p == null ? m_isAsset : p.gameObject.IsAsset; }
        }
        /// <summary>A placeholder: adds the components and children it is asked for.</summary>
        internal bool m_placeholder;
        /// <summary>The placeholder's description from its prefab file: field values by component type name (see Assets.cs).</summary>
        internal Newtonsoft.Json.Linq.JObject m_placeholderData;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            EngineLoop.AddRoot(this);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_transform; } }
        /// <summary>
        /// Any string is accepted as a tag, and any int as a layer. Unity throws for a tag that is
        /// not defined in the project, and logs an error for a layer outside 0 to 31.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || !m_activeSelf) return false;
                var p = m_transform.m_parent;
                return p == null ? !m_isAsset : p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Activating sends Awake (once) and OnEnable down the tree; deactivating sends OnDisable and stops coroutines.</summary>
        public void SetActive(bool value)
        {
            if (m_destroyed || value == m_activeSelf) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Activate();
            else if (was && !now) Deactivate();
        }

        internal void SetActiveSelfSilently(bool value) { m_activeSelf = value; }

        internal void Activate()
        {
            foreach (var c in m_components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                mb.AwakeIfNeeded();
                if (!activeInHierarchy) return;
                if (mb.enabled && !mb.m_destroyed) mb.EnableIfNeeded();
                if (!activeInHierarchy) return;
            }
            foreach (var child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf && !child.m_destroyed) child.gameObject.Activate();
            }
        }

        internal void Deactivate()
        {
            foreach (var c in m_components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                mb.DisableIfNeeded();
                CoroutineScheduler.StopAll(mb);
            }
            foreach (var child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf && !child.m_destroyed) child.gameObject.Deactivate();
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type type, bool runLifecycle)
        {
            // This stub throws InvalidOperationException here, whereas Unity throws
            // MissingReferenceException when AddComponent is called on a destroyed GameObject.
            if (m_destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName + " to " + name);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var rt in req.m_Types)
                {
                    if (rt != null && !rt.IsAbstract && FindComponent(rt) == null) AddComponentInternal(rt, runLifecycle);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null) EngineLoop.Register(mb);
            if (m_placeholder) Placeholders.Fill(c);
            if (runLifecycle && mb != null && activeInHierarchy)
            {
                mb.AwakeIfNeeded();
                if (mb.enabled && activeInHierarchy && !mb.m_destroyed) mb.EnableIfNeeded();
            }
            return c;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        /// <summary>On a placeholder, a missing concrete component is added.</summary>
        internal Component FindOrPlaceholder(Type type)
        {
            var c = FindComponent(type);
            if (c == null && m_placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                c = AddComponentInternal(type, true);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)FindOrPlaceholder(typeof(T)); }
        public Component GetComponent(Type type) { return FindOrPlaceholder(type); }
        public T[] GetComponents<T>() { return m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = FindInChildren(type, includeInactive);
            // A placeholder makes up a missing engine part (a Text...), not the project's own
            // components: those are there only where a prefab or the code puts them.
            if (found == null && m_placeholder && !includeInactive && type.Assembly == typeof(Component).Assembly) found = FindOrPlaceholder(type);
            return found;
        }
        private Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !IsAsset) return null;
            var c = FindComponent(type);
            if (c != null) return c;
            foreach (var child in m_transform.m_children)
            {
                if (!includeInactive && !child.gameObject.m_activeSelf) continue;
                c = child.gameObject.FindInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(result, includeInactive, true);
        }
        private void CollectInChildren<T>(List<T> list, bool includeInactive, bool top)
        {
            if (!includeInactive && !m_activeSelf) return;
            if (top && !includeInactive && !activeInHierarchy && !IsAsset) return;
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && c is T) list.Add((T)(object)c);
            }
            foreach (var child in m_transform.m_children) child.gameObject.CollectInChildren(list, includeInactive, false);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// The walk up the parents checks every GameObject, whatever its active state. Unity's
        /// GetComponentInParent without includeInactive returns only components on active
        /// GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (var t = m_transform; t != null; t = t.m_parent)
            {
                var c = t.gameObject.FindComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Finds an active GameObject by name, or by a path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/').Split('/');
                foreach (var root in EngineLoop.Roots())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    var t = parts.Length == 1 ? root.transform : root.transform.FindPath(parts, 1, false);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in EngineLoop.AllLiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy) return go;
            }
            return null;
        }


        /// <summary>Calls the named method on every behaviour of this GameObject that has it.</summary>
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }
        public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

        internal override string GetName() { return m_gameObject != null ? m_gameObject.name : base.GetName(); }
        internal override void SetName(string value)
        {
            if (m_gameObject != null) m_gameObject.name = value; else base.SetName(value);
        }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type t) { return m_gameObject.GetComponentInChildren(t); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { m_gameObject.GetComponentsInChildren(includeInactive, result); }
        public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type t) { return m_gameObject.GetComponentInParent(t); }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                var mb = this as MonoBehaviour;
                if (mb == null || m_gameObject == null || !m_gameObject.activeInHierarchy || !mb.m_awoken) return;
                if (value) mb.EnableIfNeeded(); else mb.DisableIfNeeded();
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_onEnableSent;

        internal void AwakeIfNeeded()
        {
            if (m_awoken || m_destroyed) return;
            m_awoken = true;
            Messages.Send(this, Messages.Of(GetType()).Awake);
        }
        internal void EnableIfNeeded()
        {
            if (m_onEnableSent || m_destroyed) return;
            m_onEnableSent = true;
            Messages.Send(this, Messages.Of(GetType()).OnEnable);
        }
        internal void DisableIfNeeded()
        {
            if (!m_onEnableSent) return;
            m_onEnableSent = false;
            Messages.Send(this, Messages.Of(GetType()).OnDisable);
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return CoroutineScheduler.Start(this, routine, null); }
        public void StopCoroutine(Coroutine routine) { CoroutineScheduler.Stop(this, c => c == routine); }
        public void StopCoroutine(IEnumerator routine) { CoroutineScheduler.Stop(this, c => c.m_routine == routine); }
        public void StopCoroutine(string methodName) { CoroutineScheduler.Stop(this, c => c.m_methodName == methodName); }
        public void StopAllCoroutines() { CoroutineScheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { InvokeScheduler.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { InvokeScheduler.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { InvokeScheduler.Cancel(this, null); }
        public void CancelInvoke(string methodName) { InvokeScheduler.Cancel(this, methodName); }

    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The instance is created by reflection alone, so a ScriptableObject created here gets no
        /// Awake or OnEnable, unlike Unity, which sends both on CreateInstance. Unity also logs an
        /// error for a type that is not a ScriptableObject, where this cast throws
        /// InvalidCastException instead.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_parent == null ? local : m_parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }
        private static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount { get { return m_children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent || m_destroyed) return;
            for (var a = p; a != null; a = a.m_parent)
            {
                if (a == this) { Debug.LogError("SetParent: " + name + " cannot be a child of itself"); return; }
            }
            var go = gameObject;
            bool wasActive = go.activeInHierarchy;
            bool wasAsset = go.IsAsset;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_parent != null) m_parent.m_children.Remove(this);
            else EngineLoop.RemoveRoot(go);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else
            {
                go.m_isAsset = wasAsset;
                EngineLoop.AddRoot(go);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = go.activeInHierarchy;
            if (!wasActive && nowActive) go.Activate();
            else if (wasActive && !nowActive) go.Deactivate();
        }

        /// <summary>On a placeholder, an index past the children adds placeholder children up to it.</summary>
        public Transform GetChild(int index)
        {
            if (index >= m_children.Count && gameObject.m_placeholder)
            {
                while (m_children.Count <= index) Placeholders.Child(this, name + " child " + m_children.Count);
            }
            // An index out of range on a GameObject that is not a placeholder throws
            // ArgumentOutOfRangeException from the list, where Unity throws a UnityException
            // ("Transform child out of bounds").
            return m_children[index];
        }

        /// <summary>Finds a child by name or by a path "a/b"; on a placeholder a missing one is added.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            return FindPath(n.Split('/'), 0, gameObject.m_placeholder);
        }
        public Transform FindChild(string n) { return Find(n); }

        internal Transform FindPath(string[] parts, int index, bool create)
        {
            var t = this;
            for (int i = index; i < parts.Length; i++)
            {
                if (parts[i].Length == 0) continue;
                var next = t.m_children.FirstOrDefault(c => c.name == parts[i]);
                if (next == null)
                {
                    if (!create) return null;
                    next = Placeholders.Child(t, parts[i]);
                }
                t = next;
            }
            return t;
        }


        public void SetSiblingIndex(int index)
        {
            if (m_parent == null) return;
            var list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }


        /// <summary>The children, as they are when the loop starts.</summary>
        public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
        }
    }

    /// <summary>Every GameObject of the stand-in has a RectTransform as its transform.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        private Rect ParentRect
        {
            get
            {
                var p = m_parent as RectTransform;
                if (p != null) return p.rect;
                return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
            }
        }

        /// <summary>The rectangle in local space: size from sizeDelta and the anchors' span of the parent, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var ps = ParentRect.size;
                var size = m_SizeDelta + Vector2.Scale(ps, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { var r = AnchorReference; localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = sd;
        }



        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            var r = other as RectTransform;
            if (r == null) return;
            m_AnchorMin = r.m_AnchorMin; m_AnchorMax = r.m_AnchorMax; m_Pivot = r.m_Pivot; m_SizeDelta = r.m_SizeDelta;
        }
    }

    // ---------------------------------------------------------------- messages

    /// <summary>The engine's messages of a MonoBehaviour type, found by name as the engine does (private ones too).</summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> s_cache = new Dictionary<Type, Messages>();
        /// <summary>
        /// Only these messages are looked up, so this stub never sends FixedUpdate, OnGUI, or the
        /// physics, collision and trigger messages, all of which Unity sends.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;

        public static Messages Of(Type t)
        {
            lock (s_cache)
            {
                Messages m;
                if (!s_cache.TryGetValue(t, out m))
                {
                    m = new Messages
                    {
                        Awake = FindMethod(t, "Awake", 0),
                        OnEnable = FindMethod(t, "OnEnable", 0),
                        Start = FindMethod(t, "Start", 0),
                        Update = FindMethod(t, "Update", 0),
                        LateUpdate = FindMethod(t, "LateUpdate", 0),
                        OnDisable = FindMethod(t, "OnDisable", 0),
                        OnDestroy = FindMethod(t, "OnDestroy", 0),
                        OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                    };
                    s_cache[t] = m;
                }
                return m;
            }
        }

        public static MethodInfo FindMethod(Type t, string name, int argCount)
        {
            for (var k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(object); k = k.BaseType)
            {
                foreach (var m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) return m;
                }
            }
            return null;
        }

        /// <summary>Calls a message; an exception is logged, as the engine does. A coroutine message (IEnumerator) is started.</summary>
        public static void Send(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return;
            Call(mb, m, null);
        }

        public static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(mb, args);
                var routine = result as IEnumerator;
                // Any message, or any Invoke target, that returns an IEnumerator is started as a
                // coroutine here. Unity does this for Start and some event messages, but not for
                // Awake, Update or LateUpdate, which it rejects as coroutines.
                if (routine != null && !mb.m_destroyed) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }
    }

    // ---------------------------------------------------------------- coroutines

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }


    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// CoroutineScheduler.Ready has no case for this type, so yielding it resumes on the next
    /// frame, as yield null does. No fixed time step runs in this stub, while Unity resumes it
    /// after the next physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }



    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal object m_wait;
        internal int m_yieldFrame;
        internal float m_resumeAt;
        internal Coroutine m_child;
        internal Coroutine() { }
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
            s_running.Add(c);
            Advance(c);
            return c;
        }

        private static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.m_done)
            {
                Finish(c);
                // A coroutine waiting for this one goes on in the same frame.
                foreach (var parent in s_running.ToArray())
                {
                    if (!parent.m_done && parent.m_child == c && !parent.m_owner.m_destroyed && parent.m_owner.gameObject.activeInHierarchy) Advance(parent);
                }
                return;
            }
            object y = c.m_routine.Current;
            c.m_wait = y;
            c.m_child = null;
            c.m_yieldFrame = Time.frameCount;
            if (y is WaitForSeconds) c.m_resumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
            else if (y is Coroutine) c.m_child = (Coroutine)y;
            else if (y is IEnumerator && !(y is CustomYieldInstruction)) c.m_child = Start(c.m_owner, (IEnumerator)y, null);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object y = c.m_wait;
            if (y is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.m_child != null) return c.m_child.m_done;
            if (y is WaitForSeconds) return Time.time >= c.m_resumeAt && Time.frameCount > c.m_yieldFrame;
            if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            return Time.frameCount > c.m_yieldFrame;
        }

        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            if (c.m_child != null && !c.m_child.m_done && c.m_child.m_owner == c.m_owner && c.m_child.m_methodName == null) c.m_child.m_done = true;
            s_running.Remove(c);
        }

        public static void Tick(bool endOfFrame)
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endOfFrame)) Advance(c);
            }
        }

        public static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in s_running.ToArray())
            {
                if (c.m_owner == owner && match(c)) Finish(c);
            }
        }

        public static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }
        public static void Clear() { s_running.Clear(); }
    }

    internal static class InvokeScheduler
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
            public bool Cancelled;
        }

        private static readonly List<Entry> s_entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (Messages.FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            s_entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        public static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (var e in s_entries)
            {
                if (e.Owner == owner && (method == null || e.Method == method)) e.Cancelled = true;
            }
            s_entries.RemoveAll(e => e.Cancelled);
        }


        public static void Tick()
        {
            float now = UnityEngine.Time.time;
            foreach (var e in s_entries.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_destroyed) { e.Cancelled = true; continue; }
                if (now < e.Time) continue;
                if (e.Repeat > 0f) e.Time += e.Repeat; else e.Cancelled = true;
                var m = Messages.FindMethod(e.Owner.GetType(), e.Method, 0);
                if (m != null) Messages.Call(e.Owner, m, null);
            }
            s_entries.RemoveAll(e => e.Cancelled);
        }

        public static void Clear() { s_entries.Clear(); }
    }

    // ---------------------------------------------------------------- the frame loop

    /// <summary>
    /// The stand-in's frame loop: the part of the engine that a player program or a test drives.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Stopwatch s_frameClock = new Stopwatch();
        internal static int s_mainThreadId = Thread.CurrentThread.ManagedThreadId;

        /// <summary>Runs one frame; Time.deltaTime is the real time since the previous step (1/targetFrameRate for the first).</summary>
        public static void Step()
        {
            float dt = s_frameClock.IsRunning ? (float)s_frameClock.Elapsed.TotalSeconds : 1f / FrameRate;
            Step(Math.Min(dt, Time.MaximumDeltaTime));
        }

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            s_frameClock.Restart();
            s_mainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(deltaTime);
            Debug.FlushThreadedLogs();

            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_started || !Live(mb)) continue;
                mb.m_started = true;
                Messages.Send(mb, Messages.Of(mb.GetType()).Start);
            }
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_started && Live(mb)) Messages.Send(mb, Messages.Of(mb.GetType()).Update);
            }
            CoroutineScheduler.Tick(false);
            InvokeScheduler.Tick();
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_started && Live(mb)) Messages.Send(mb, Messages.Of(mb.GetType()).LateUpdate);
            }
            CoroutineScheduler.Tick(true);
            ProcessDestroys();
            SceneManagement.SceneManager.ProcessPendingLoad();
            Input.EndFrame();
        }

        /// <summary>
        /// Steps frames at Application.targetFrameRate (60 when it is not set) until Application.Quit()
        /// is called; then sends OnApplicationQuit, saves PlayerPrefs and destroys the scene.
        /// </summary>
        public static void Run()
        {
            var clock = Stopwatch.StartNew();
            double next = 0;
            while (!Application.s_quitRequested)
            {
                Step();
                next += 1.0 / FrameRate;
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                else next = clock.Elapsed.TotalSeconds;
            }
            Shutdown();
        }

        /// <summary>Destroys every object and clears the engine's state (time, quit flag, coroutines, caches).</summary>
        public static void Reset()
        {
            foreach (var go in s_roots.ToArray()) DestroyNow(go);
            s_roots.Clear();
            s_behaviours.Clear();
            s_pendingDestroy.Clear();
            CoroutineScheduler.Clear();
            InvokeScheduler.Clear();
            Application.s_quitRequested = false;
            Time.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            s_frameClock.Reset();
        }

        private static void Shutdown()
        {
            foreach (var mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed) Messages.Send(mb, Messages.Of(mb.GetType()).OnApplicationQuit);
            }
            PlayerPrefs.Save();
            foreach (var go in s_roots.ToArray()) DestroyNow(go);
        }

        private static int FrameRate { get { return Application.targetFrameRate > 0 ? Application.targetFrameRate : 60; } }

        private static bool Live(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_awoken && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void Register(MonoBehaviour mb) { s_behaviours.Add(mb); }

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_isAsset && !s_roots.Contains(go)) s_roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }
        internal static List<GameObject> Roots() { return s_roots; }

        internal static IEnumerable<GameObject> AllLiveGameObjects()
        {
            var stack = new Stack<Transform>();
            for (int i = s_roots.Count - 1; i >= 0; i--) stack.Push(s_roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.m_destroyed) continue;
                yield return t.gameObject;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void ProcessDestroys()
        {
            if (s_pendingDestroy.Count == 0) return;
            var due = s_pendingDestroy.Where(p => p.Value <= Time.time).ToList();
            s_pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy for the awoken behaviours, down the tree.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) go.Deactivate();
                DestroyTree(go);
                var p = go.transform.m_parent;
                if (p != null) p.m_children.Remove(go.transform);
                s_roots.Remove(go);
                return;
            }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
                return;
            }
            obj.m_destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.m_components.ToArray()) DestroyComponent(c);
            go.m_destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.DisableIfNeeded();
                CoroutineScheduler.StopAll(mb);
                InvokeScheduler.Cancel(mb, null);
                if (mb.m_awoken) Messages.Send(mb, Messages.Of(mb.GetType()).OnDestroy);
                s_behaviours.Remove(mb);
            }
            c.m_destroyed = true;
        }

        /// <summary>For SceneManager.LoadScene: destroys the roots that are not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in s_roots.ToArray())
            {
                if (!go.m_dontDestroyOnLoad) DestroyNow(go);
            }
        }
    }

    // ---------------------------------------------------------------- Instantiate

    /// <summary>
    /// Instantiate: the GameObject tree is copied with new components whose serialized fields
    /// (public or [SerializeField]) are copied; references into the copied tree point at the copies.
    /// Other objects (ScriptableObjects, art) are copied member-wise.
    /// </summary>
    internal static class Cloner
    {
        public static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var map = new Dictionary<object, object>(ReferenceComparer.Instance);
                FieldSerializer.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var mapping = new Dictionary<object, object>(ReferenceComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(srcGo, mapping, pairs);
            clone.name = srcGo.name + "(Clone)";
            foreach (var p in pairs) FieldSerializer.CopyFields(p.Key, p.Value, mapping);

            if (parent != null)
            {
                EngineLoop.RemoveRoot(clone);
                clone.transform.m_parent = parent;
                parent.m_children.Add(clone.transform);
                if (worldStays)
                {
                    clone.transform.position = srcGo.transform.position;
                    clone.transform.rotation = srcGo.transform.rotation;
                }
            }
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (clone.activeInHierarchy) clone.Activate();
            return original is Component ? (Object)mapping[original] : clone;
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, false);
            go.SetActiveSelfSilently(src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_placeholder = src.m_placeholder;
            go.m_placeholderData = src.m_placeholderData;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = go;
                go.m_components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                var mb = copy as MonoBehaviour;
                if (mb != null) EngineLoop.Register(mb);
            }
            foreach (var child in src.transform.m_children)
            {
                if (child.m_destroyed) continue;
                var cc = CloneTree(child.gameObject, map, pairs);
                EngineLoop.RemoveRoot(cc);
                cc.transform.m_parent = go.transform;
                go.transform.m_children.Add(cc.transform);
            }
            return go;
        }
    }

    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();
        public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
        public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
    }
}
