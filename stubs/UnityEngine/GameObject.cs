// Stand-in for the Unity engine (UnityEngine.GameObject): components, SetActive / activeSelf /
// activeInHierarchy, tags, layers, GameObject.Find and FindGameObjectWithTag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;          // prefab asset (EngineLoop.NewPrefab / MakePrefab) or a copy under construction
        internal bool m_BeingDestroyed;
        int m_Layer;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asAsset)
        {
            m_Name = name ?? "";
            m_IsAsset = asAsset;
            m_Transform = new Transform();
            AttachComponent(m_Transform);
            if (!asAsset) EngineLoop.RegisterGameObject(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;

        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which accepts only layers 0
        /// to 31 and reports an error for any other value.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        /// <summary>
        /// Any non-empty string becomes the tag in this stub, and null or empty becomes "Untagged";
        /// Unity instead throws when the tag is not defined in the project's tag list, and this
        /// stub keeps no such list.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => m_Tag == tag;
        public bool isStatic { get; set; }

        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return !m_Destroyed;
            }
        }

        // live: in the scene (not a prefab asset) and active in the hierarchy: receives messages
        internal bool IsLive => !m_IsAsset && !m_Destroyed && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool wasLive = IsLive;
            m_ActiveSelf = value;
            bool nowLive = IsLive;
            if (!wasLive && nowLive) EngineLoop.ActivateTree(this);
            else if (wasLive && !nowLive) EngineLoop.DeactivateTree(this);
        }

        // ---------------------------------------------------------------- components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent: " + componentType + " is not a Component");
            if (componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.Name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(m_Transform)) return m_Transform;
                var nt = (Transform)Activator.CreateInstance(componentType, true);
                ReplaceTransform(nt);
                return nt;
            }
            // [RequireComponent]: add what is required first
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (typeof(MonoBehaviour).IsAssignableFrom(componentType) == false && GetComponent(componentType) != null
                && Attribute.IsDefined(componentType, typeof(DisallowMultipleComponent), true))
                return GetComponent(componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            EngineLoop.OnComponentAdded(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        void ReplaceTransform(Transform nt)
        {
            var old = m_Transform;
            nt.m_GameObject = this;
            nt.m_LocalPosition = old.m_LocalPosition;
            nt.m_LocalRotation = old.m_LocalRotation;
            nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            nt.m_Children.AddRange(old.m_Children);
            foreach (var ch in nt.m_Children) ch.m_Parent = nt;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = nt;
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            int idx = m_Components.IndexOf(old);
            m_Components[idx] = nt;
            m_Transform = nt;
            old.m_Destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var c in EnumerateInChildren(includeInactive)) if (c is T t) return t;
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var c in EnumerateInChildren(includeInactive)) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            foreach (var c in EnumerateInParent(includeInactive)) if (c is T t) return t;
            return default;
        }

        // depth first, the object itself first
        internal IEnumerable<Component> EnumerateInChildren(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            var stack = new Stack<Transform>();
            stack.Push(m_Transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.m_GameObject;
                if (!includeInactive && !go.m_ActiveSelf) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        internal IEnumerable<Component> EnumerateInParent(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                var go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray()) if (!c.m_Destroyed) yield return c;
            }
        }

        // ---------------------------------------------------------------- messages
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    any |= EngineLoop.SendMessageTo(mb, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---------------------------------------------------------------- find
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                var parts = name.Trim('/').Split('/');
                foreach (var go in EngineLoop.SceneGameObjects())
                {
                    if (fromRoot && go.m_Transform.m_Parent != null) continue;
                    if (go.name != parts[0] || !go.activeInHierarchy) continue;
                    var t = go.m_Transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var go in EngineLoop.SceneGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in EngineLoop.SceneGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in EngineLoop.SceneGameObjects())
                if (go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
