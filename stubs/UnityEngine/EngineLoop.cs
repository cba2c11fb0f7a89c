// Stand-in for the Unity engine: the scene registry and the player loop (Awake, OnEnable, Start,
// FixedUpdate + 2D physics, Update, coroutines, LateUpdate, end of frame, delayed Destroy), and the
// host API that Player/ and tests/ call (Reset, Step, Run, ApplicationPause, NewPrefab).
// Messages are found by name with reflection (private, protected or public), as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Every Step advances unscaled time by exactly this amount, whereas Unity measures each
        /// frame's real duration; Run(1f) is therefore always 60 frames: 1 / (1/60) minus 0.001 is
        /// ceiled to 60.
        /// </summary>
        public const float FrameDuration = 1f / 60f;

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();   // scene objects, creation order
        static readonly List<GameObject> s_Roots = new List<GameObject>();         // scene roots, sibling order
        static readonly List<GameObject> s_Assets = new List<GameObject>();        // prefab roots made by the host
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static bool s_RuntimeInitDone;
        static bool s_Resetting;

        /// <summary>Exceptions thrown by game code called from the engine (messages, coroutines,
        /// invokes); logged like Unity does and kept here for the host and tests.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>When true, an exception thrown by a message is rethrown to the host instead of logged.</summary>
        public static bool RethrowExceptions;

        // ================================================================ host API
        /// <summary>Destroys every scene object now (OnDisable / OnDestroy are sent) and clears the engine's state
        /// (time, input, coroutines, physics, pending destroys, PlayerPrefs cache): a fresh scene. Assets (prefabs,
        /// ScriptableObjects) are not destroyed, as Unity keeps assets across scene loads.</summary>
        public static void Reset()
        {
            s_Resetting = true;
            try
            {
                for (int pass = 0; pass < 4 && (s_GameObjects.Count > 0 || s_PendingDestroy.Count > 0); pass++)
                {
                    s_PendingDestroy.Clear();
                    foreach (var go in s_Roots.ToArray())
                        if (!go.m_Destroyed) DestroyNow(go);
                    foreach (var go in s_GameObjects.ToArray())
                        if (!go.m_Destroyed) DestroyNow(go);
                }
                foreach (var go in s_GameObjects.ToArray()) HardDestroy(go);
                // assets (prefabs made with NewPrefab, ScriptableObjects, materials...) outlive
                // the scene, as in Unity; the engine only forgets them
            }
            finally { s_Resetting = false; }
            s_GameObjects.Clear(); s_Roots.Clear(); s_Assets.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear();
            s_PendingDestroy.Clear(); s_ScriptableObjects.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Animator.ResetState();
            Physics2D.ResetState();
            Time.ResetState();
            Input.ResetState();
            Application.ResetState();
            PlayerPrefs.ResetState();
            Exceptions.Clear();
            s_RuntimeInitDone = false;
            // The before-scene methods run again on every Reset, and the after-scene ones again on
            // the first Step after it, whereas Unity runs them once when play starts; every load
            // type other than AfterSceneLoad is treated here as one early group, unlike Unity's
            // distinct timings for each.
            RunRuntimeInitializeMethods(before: true);
        }

        /// <summary>One frame of 1/60 s (scaled by Time.timeScale).</summary>
        public static void Step()
        {
            if (!s_RuntimeInitDone) RuntimeInitialize();
            Time.BeginFrame(FrameDuration);
            Input.BeginFrame();

            RunStarts();

            // fixed steps: FixedUpdate, physics and trigger / collision messages, WaitForFixedUpdate
            Time.s_InFixedStep = true;
            try
            {
                while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time + 1e-5f)
                {
                    Time.s_FixedTime += Time.fixedDeltaTime;
                    foreach (var mb in s_Behaviours.ToArray())
                        if (mb.m_Started && IsRunning(mb)) Send(mb, "FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Coroutines.Run(Coroutine.Wait.FixedUpdate);
                }
            }
            finally { Time.s_InFixedStep = false; }

            RunStarts();
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && IsRunning(mb)) Send(mb, "Update");
            Invokes.Run();
            Coroutines.Run(Coroutine.Wait.Frame);
            Animator.RunEvents();
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Started && IsRunning(mb)) Send(mb, "LateUpdate");
            Coroutines.Run(Coroutine.Wait.EndOfFrame);
            ProcessPendingDestroys();
        }

        /// <summary>Steps frames until that much unscaled time has passed.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameDuration - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Sends OnApplicationPause(paused) (and OnApplicationFocus(!paused)) to every MonoBehaviour on an active object.</summary>
        public static void ApplicationPause(bool paused)
        {
            Application.s_IsFocused = !paused;
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Awakened && !mb.m_Destroyed && mb.m_GameObject.IsLive) Send(mb, "OnApplicationFocus", !paused);
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Awakened && !mb.m_Destroyed && mb.m_GameObject.IsLive) Send(mb, "OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every MonoBehaviour on an active object.</summary>
        public static void ApplicationQuit()
        {
            // Only the message is sent: the scene stays alive and nothing is destroyed, whereas
            // after OnApplicationQuit Unity shuts the player down and sends OnDisable and
            // OnDestroy as the scene unloads.
            foreach (var mb in s_Behaviours.ToArray())
                if (mb.m_Awakened && !mb.m_Destroyed && mb.m_GameObject.IsLive) Send(mb, "OnApplicationQuit");
        }

        /// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods that run after the scene loads
        /// (the default); Step() does it on its first frame after Reset() if the host has not.</summary>
        public static void RuntimeInitialize()
        {
            if (s_RuntimeInitDone) return;
            s_RuntimeInitDone = true;
            RunRuntimeInitializeMethods(before: false);
        }

        /// <summary>A prefab asset: a GameObject outside the scene (no messages, not found by Find);
        /// components added to it, and objects parented under it, are part of the asset. Instantiate copies it into the scene.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true);
            s_Assets.Add(go);
            if (components != null) foreach (var t in components) go.AddComponent(t);
            return go;
        }

        // ================================================================ registry
        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
            if (go.m_Transform.m_Parent == null) s_Roots.Add(go);
        }

        internal static GameObject[] SceneGameObjects() => s_GameObjects.ToArray();

        internal static int RootIndex(GameObject go) => s_Roots.IndexOf(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!s_Roots.Remove(go)) return;
            s_Roots.Insert(Math.Max(0, Math.Min(index, s_Roots.Count)), go);
        }

        static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour mb && !mb.m_Registered) { mb.m_Registered = true; s_Behaviours.Add(mb); }
            Physics2D.Register(c);
        }
        static void UnregisterComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_Registered) { mb.m_Registered = false; s_Behaviours.Remove(mb); s_StartQueue.Remove(mb); mb.m_StartQueued = false; }
            Physics2D.Unregister(c);
        }

        internal static void OnComponentAdded(Component c)
        {
            var go = c.m_GameObject;
            if (go.m_IsAsset) return;
            RegisterComponent(c);
            if (!go.IsLive) return;
            if (c is MonoBehaviour mb) ActivateBehaviour(mb);
            else if (!(c is Behaviour b) || b.m_Enabled) c.EngineOnEnable();
        }

        internal static IEnumerable<Object> EnumerateSceneObjects(Type type, bool includeInactive)
        {
            if (type.IsAssignableFrom(typeof(GameObject)))
                foreach (var go in SceneGameObjects())
                    if (!go.m_Destroyed && (includeInactive || go.activeInHierarchy)) yield return go;
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
                foreach (var go in SceneGameObjects())
                {
                    if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                    foreach (var c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
                foreach (var so in s_ScriptableObjects.ToArray())
                    if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        // every GameObject of the subtree, preorder; with onlyActive, skips inactive branches
        internal static List<GameObject> Subtree(GameObject root, bool onlyActive)
        {
            var list = new List<GameObject>();
            void Walk(Transform t)
            {
                if (onlyActive && !t.m_GameObject.m_ActiveSelf && !ReferenceEquals(t.m_GameObject, root)) return;
                list.Add(t.m_GameObject);
                foreach (var ch in t.m_Children.ToArray()) Walk(ch);
            }
            Walk(root.m_Transform);
            return list;
        }

        // ================================================================ activation
        static bool IsRunning(MonoBehaviour mb) => !mb.m_Destroyed && mb.m_Enabled && mb.m_OnEnableCalled && mb.m_GameObject.IsLive;

        internal static void ActivateTree(GameObject root)
        {
            foreach (var go in Subtree(root, true))
            {
                if (!go.IsLive) continue;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (c is MonoBehaviour mb) ActivateBehaviour(mb);
                    else if (!(c is Behaviour b) || b.m_Enabled) c.EngineOnEnable();
                }
            }
        }

        internal static void DeactivateTree(GameObject root)
        {
            foreach (var go in Subtree(root, true))
                foreach (var c in go.m_Components.ToArray())
                {
                    if (c.m_Destroyed) continue;
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Send(mb, "OnDisable"); }
                        Coroutines.StopAll(mb);
                    }
                    else if (!(c is Behaviour b) || b.m_Enabled) c.EngineOnDisable();
                }
        }

        internal static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
            if (!mb.m_Awakened)
            {
                mb.m_Awakened = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = true;
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                Send(mb, "OnEnable");
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || b.m_Destroyed || !b.m_GameObject.IsLive)
                return;
            if (b is MonoBehaviour mb)
            {
                if (mb.m_Enabled) ActivateBehaviour(mb);
                else if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Send(mb, "OnDisable"); }
            }
            else if (b.m_Enabled) b.EngineOnEnable();
            else b.EngineOnDisable();
        }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                var batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (var mb in batch)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Started || !IsRunning(mb)) continue;
                    mb.m_Started = true;
                    var result = Send(mb, "Start");
                    if (result is IEnumerator e && IsRunning(mb)) Coroutines.Start(mb, e, "Start");
                }
            }
        }

        static void SetAssetState(GameObject root, bool asset)
        {
            foreach (var go in Subtree(root, false))
            {
                if (go.m_IsAsset == asset) continue;
                go.m_IsAsset = asset;
                if (asset)
                {
                    s_GameObjects.Remove(go); s_Roots.Remove(go);
                    foreach (var c in go.m_Components) UnregisterComponent(c);
                }
                else
                {
                    s_GameObjects.Add(go);
                    if (go.m_Transform.m_Parent == null) s_Roots.Add(go);
                    foreach (var c in go.m_Components) RegisterComponent(c);
                }
            }
        }

        internal static void OnReparented(GameObject go, bool wasLive, bool wasAsset)
        {
            var parent = go.m_Transform.m_Parent;
            bool nowAsset = parent != null ? parent.m_GameObject.m_IsAsset : wasAsset;
            if (nowAsset != wasAsset)
            {
                if (nowAsset)
                {
                    if (wasLive) DeactivateTree(go);
                    wasLive = false;
                    SetAssetState(go, true);
                }
                else
                {
                    s_Assets.Remove(go);
                    SetAssetState(go, false);
                }
            }
            if (!go.m_IsAsset)
            {
                if (parent == null) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
                else s_Roots.Remove(go);
            }
            else if (parent != null) s_Assets.Remove(go);
            bool nowLive = go.IsLive;
            if (!wasLive && nowLive) ActivateTree(go);
            else if (wasLive && !nowLive) DeactivateTree(go);
        }

        // A copy built by Instantiate enters the scene: registered, then Awake / OnEnable if active.
        internal static void EnterScene(GameObject root)
        {
            var parent = root.m_Transform.m_Parent;
            if (parent != null && parent.m_GameObject.m_IsAsset) return; // instantiated into an asset
            SetAssetState(root, false);
            if (root.IsLive) ActivateTree(root);
        }

        // ================================================================ destroy
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (s_Resetting) { DestroyNow(obj); return; }
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, t <= 0f ? float.NegativeInfinity : Time.time + t));
        }

        static void ProcessPendingDestroys()
        {
            if (s_PendingDestroy.Count == 0) return;
            var due = new List<Object>();
            for (int i = 0; i < s_PendingDestroy.Count; i++)
                if (s_PendingDestroy[i].Value <= Time.time) { due.Add(s_PendingDestroy[i].Key); s_PendingDestroy.RemoveAt(i); i--; }
            foreach (var o in due) if (!o.m_Destroyed) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    SendIfPresent(so, "OnDisable"); SendIfPresent(so, "OnDestroy");
                    so.m_Destroyed = true; s_ScriptableObjects.Remove(so);
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            if (root.m_Destroyed || root.m_BeingDestroyed) return;
            var tree = Subtree(root, false);
            foreach (var go in tree) go.m_BeingDestroyed = true;
            if (!root.m_IsAsset)
            {
                if (root.IsLive) DeactivateTree(root);
                foreach (var go in tree)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awakened && !mb.m_Destroyed)
                        {
                            Coroutines.StopAll(mb);
                            Send(mb, "OnDestroy");
                        }
            }
            var parent = root.m_Transform.m_Parent;
            parent?.m_Children.Remove(root.m_Transform);
            root.m_Transform.m_Parent = null;
            foreach (var go in tree) HardDestroy(go);
        }

        // marks destroyed and unregisters, no messages
        static void HardDestroy(GameObject go)
        {
            foreach (var c in go.m_Components)
            {
                UnregisterComponent(c);
                if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
            s_Roots.Remove(go);
            s_Assets.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            var go = c.m_GameObject;
            if (c is MonoBehaviour mb && go != null && !go.m_IsAsset)
            {
                if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Send(mb, "OnDisable"); }
                if (mb.m_Awakened) Send(mb, "OnDestroy");
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            else if (go != null && go.IsLive) c.EngineOnDisable();
            if (c.m_Destroyed) return;
            UnregisterComponent(c);
            go?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ================================================================ messages
        static readonly Dictionary<(Type, string), MethodInfo> s_MethodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            if (s_MethodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !m.IsAbstract)
                    {
                        if (found == null || m.GetParameters().Length > found.GetParameters().Length) found = m;
                    }
                if (found != null) break;
            }
            s_MethodCache[key] = found;
            return found;
        }

        internal static object Send(MonoBehaviour mb, string message, object arg = null) => Invoke(mb, FindMethod(mb.GetType(), message), arg);

        internal static object SendIfPresent(Object target, string message, object arg = null) => Invoke(target, FindMethod(target.GetType(), message), arg);

        internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object arg)
        {
            var m = FindMethod(mb.GetType(), methodName);
            if (m == null) return false;
            Invoke(mb, m, arg);
            return true;
        }

        static object Invoke(Object target, MethodInfo m, object arg)
        {
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) return m.Invoke(target, null);
                if (arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
                return m.Invoke(target, new[] { arg });
            }
            catch (TargetInvocationException tie) when (tie.InnerException != null)
            {
                ReportException(tie.InnerException, target);
                return null;
            }
        }

        internal static void ReportException(Exception e, Object context)
        {
            Exceptions.Add(e);
            // With RethrowExceptions set, the exception escapes to whoever called the message,
            // coroutine step or invoke; Unity never does that: it only logs the exception and goes
            // on with the frame.
            if (RethrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            Debug.LogException(e, context);
        }

        // ================================================================ [RuntimeInitializeOnLoadMethod]
        static void RunRuntimeInitializeMethods(bool before)
        {
            var engine = typeof(Object).Assembly;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == engine || asm.IsDynamic) continue;
                bool refsEngine;
                try { refsEngine = asm.GetReferencedAssemblies().Any(n => n.Name == engine.GetName().Name); }
                catch { continue; }
                if (!refsEngine) continue;
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        var attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr == null || m.GetParameters().Length != 0 || m.IsGenericMethodDefinition) continue;
                        bool isBefore = attr.loadType != RuntimeInitializeLoadType.AfterSceneLoad;
                        if (isBefore != before) continue;
                        try { m.Invoke(null, null); }
                        catch (TargetInvocationException tie) when (tie.InnerException != null) { ReportException(tie.InnerException, null); }
                    }
            }
        }
    }

    public static class Time
    {
        internal static float s_Time, s_UnscaledTime, s_FixedTime, s_DeltaTime, s_UnscaledDeltaTime, s_Realtime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        internal static void ResetState()
        {
            s_Time = s_UnscaledTime = s_FixedTime = s_DeltaTime = s_UnscaledDeltaTime = s_Realtime = 0f;
            s_InFixedStep = false; s_TimeScale = 1f; frameCount = 0; fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f;
        }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            s_UnscaledDeltaTime = dt;
            // deltaTime has no upper bound here: at timeScale 30 one frame adds 1/60 × 30 = 0.5 s
            // to Time.time and 25 fixed steps of 0.02 s run, whereas Unity caps deltaTime at
            // maximumDeltaTime (0.3333 s by default).
            s_DeltaTime = dt * s_TimeScale;
            s_UnscaledTime += dt;
            // Real time advances by the same fixed frame length as unscaled time, not by the wall
            // clock as in Unity.
            s_Realtime += dt;
            s_Time += s_DeltaTime;
        }

        public static float time => s_InFixedStep ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_InFixedStep ? fixedUnscaledDeltaTime : s_UnscaledDeltaTime;
        public static float fixedTime => s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => s_TimeScale > 0 ? fixedDeltaTime / s_TimeScale : fixedDeltaTime;
        /// <summary>
        /// Nothing in this file reads this value, so setting it limits neither deltaTime nor the
        /// number of fixed steps, unlike in Unity.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup => s_Realtime;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => s_TimeScale;
            set
            {
                // Only negative values are rejected here; values above 100 are accepted, although
                // the message names 100 as the upper limit, as Unity enforces.
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                s_TimeScale = value;
            }
        }
    }
}
