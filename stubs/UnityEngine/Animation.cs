// Stand-in for the Unity engine: AnimationCurve (Hermite between keys, as Unity), Animator (remembers
// its parameters and the last state played; no clips run), ParticleSystem and its modules (whether it
// plays, its main / emission / colour settings; nothing is simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public AnimationCurve() { m_Keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => (Keyframe[])m_Keys.Clone();
            set { m_Keys = value != null ? (Keyframe[])value.Clone() : new Keyframe[0]; Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => m_Keys.Length;
        public Keyframe this[int index] => m_Keys[index];

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
        public int AddKey(Keyframe key)
        {
            var list = new List<Keyframe>(m_Keys);
            foreach (var k in list) if (k.time == key.time) return -1;
            list.Add(key);
            keys = list.ToArray();
            return Array.FindIndex(m_Keys, k => k.time == key.time);
        }
        public int MoveKey(int index, Keyframe key) { var list = new List<Keyframe>(m_Keys); list[index] = key; keys = list.ToArray(); return Array.FindIndex(m_Keys, k => k.time == key.time); }
        public void RemoveKey(int index) { var list = new List<Keyframe>(m_Keys); list.RemoveAt(index); m_Keys = list.ToArray(); }

        public float Evaluate(float time)
        {
            var k = m_Keys;
            if (k.Length == 0) return 0f;
            if (k.Length == 1) return k[0].value;
            float start = k[0].time, end = k[k.Length - 1].time, span = end - start;
            if (time < start) time = Wrap(time, start, span, preWrapMode);
            else if (time > end) time = Wrap(time, start, span, postWrapMode);
            if (time <= start) return k[0].value;
            if (time >= end) return k[k.Length - 1].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time > k[i].time) continue;
                var a = k[i - 1]; var b = k[i];
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value; // stepped
                float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
                return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
            }
            return k[k.Length - 1].value;
        }

        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (span <= 0f) return start;
            switch (mode)
            {
                case WrapMode.Loop: return start + Mathf.Repeat(time - start, span);
                case WrapMode.PingPong: return start + Mathf.PingPong(time - start, span);
                default: return time;
            }
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    // ---------------------------------------------------------------- animator
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
        public AnimationClip() { }
    }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;
        internal float m_Length;
        public bool IsName(string name) => Animator.StringToHash(name) == m_Hash;
        public int fullPathHash => m_Hash;
        public int shortNameHash => m_Hash;
        public int nameHash => m_Hash;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => 1f;
        public bool loop => false;
        public bool IsTag(string tag) => false;
    }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly List<string> m_TriggerHistory = new List<string>();
        int m_StateHash;
        string m_StateName;
        float m_StateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool fireEvents { get; set; } = true;
        public Avatar avatar { get; set; }
        public bool isInitialized => m_GameObject != null && m_GameObject.activeInHierarchy;
        public bool hasBoundPlayables => runtimeAnimatorController != null;
        public int layerCount => 1;

        /// <summary>Host: raised on SetTrigger, with the trigger's name (the stand-in runs no state machine).</summary>
        public event Action<Animator, string> triggered;
        /// <summary>Host: raised on Play / CrossFade with the state's name.</summary>
        public event Action<Animator, string> played;
        /// <summary>Host: the triggers set so far, in order.</summary>
        public IReadOnlyList<string> triggerHistory => m_TriggerHistory;
        /// <summary>Host: the name of the last state played, or null.</summary>
        public string currentStateName => m_StateName;

        // ---------------------------------------------------------------- animation events (host)
        sealed class PendingEvent { public Animator animator; public float time; public string function; }
        static readonly List<PendingEvent> s_Pending = new List<PendingEvent>();
        // a plain serializable list, so that Instantiate carries the events to the copies, as they come with the clips
        [Serializable] sealed class AnimationEvent { public string name; public float delay; public string function; }
        List<AnimationEvent> m_Events = new List<AnimationEvent>();

        /// <summary>Host: stands for an animation event on a clip. When the trigger (or the state) of that name is
        /// set (played), functionName is sent to the object's MonoBehaviours delay seconds later (game time), if the
        /// Animator is then still enabled on an active object, as Unity's animation events are.</summary>
        public void AddAnimationEvent(string triggerOrState, float delay, string functionName)
        {
            m_Events.Add(new AnimationEvent { name = triggerOrState, delay = delay, function = functionName });
        }

        void ScheduleEvents(string name)
        {
            foreach (var e in m_Events)
                if (e.name == name) s_Pending.Add(new PendingEvent { animator = this, time = Time.time + e.delay / Math.Max(0.0001f, speed), function = e.function });
        }

        internal static void ResetState() => s_Pending.Clear();

        internal static void RunEvents()
        {
            if (s_Pending.Count == 0) return;
            var due = s_Pending.FindAll(e => Time.time >= e.time);
            if (due.Count == 0) return;
            s_Pending.RemoveAll(e => due.Contains(e));
            foreach (var e in due)
            {
                var a = e.animator;
                if (!a || !a.isActiveAndEnabled) continue;
                a.m_GameObject.SendMessage(e.function, null, SendMessageOptions.DontRequireReceiver);
            }
        }

        public static int StringToHash(string name) => name == null ? 0 : StableHash(name);
        static int StableHash(string s) { unchecked { int h = 5381; foreach (char c in s) h = h * 33 ^ c; return h; } }

        int Id(string name) { int id = StringToHash(name); m_Names[id] = name; return id; }

        public void SetBool(string name, bool value) => m_Params[Id(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && v is bool b ? b : m_Triggers.Contains(id);
        public void SetFloat(string name, float value) => m_Params[Id(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(string name, int value) => m_Params[Id(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Params.TryGetValue(id, out var v) && v is int i ? i : 0;
        public void SetTrigger(string name) { int id = Id(name); m_Triggers.Add(id); m_TriggerHistory.Add(name); ScheduleEvents(name); triggered?.Invoke(this, name); }
        public void SetTrigger(int id) { m_Triggers.Add(id); var n = m_Names.TryGetValue(id, out var s) ? s : "#" + id; m_TriggerHistory.Add(n); ScheduleEvents(n); triggered?.Invoke(this, n); }
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);
        /// <summary>Host: whether a trigger is set (not reset since).</summary>
        public bool IsTriggerSet(string name) => m_Triggers.Contains(StringToHash(name));

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) { m_StateName = stateName; Play(Id(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_StateHash = stateNameHash;
            if (m_Names.TryGetValue(stateNameHash, out var n)) m_StateName = n;
            m_StateStart = Time.time;
            ScheduleEvents(m_StateName);
            played?.Invoke(this, m_StateName);
        }
        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) => Play(stateName, layer);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) => Play(stateName, layer);
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => Play(stateName, layer);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { m_Hash = m_StateHash, m_NormalizedTime = Time.time - m_StateStart, m_Length = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;
        public float GetLayerWeight(int layerIndex) => 1f;
        public void SetLayerWeight(int layerIndex, float weight) { }
        public int GetLayerIndex(string layerName) => 0;
        public void Rebind() { m_Params.Clear(); m_Triggers.Clear(); m_StateHash = 0; m_StateName = null; }
        public void Update(float deltaTime) { }
        public void StopPlayback() { }
    }

    public class Avatar : Object { }

    /// <summary>Legacy Animation component: remembers what it was asked to play.</summary>
    public sealed class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public string lastPlayed { get; private set; }
        bool m_Playing;
        public bool isPlaying => m_Playing;
        public bool Play() { m_Playing = true; lastPlayed = clip != null ? clip.name : null; return true; }
        public bool Play(string animation) { m_Playing = true; lastPlayed = animation; return true; }
        public void Stop() { m_Playing = false; }
        public void Stop(string name) { m_Playing = false; }
        public bool IsPlaying(string name) => m_Playing && lastPlayed == name;
        public void CrossFade(string animation) => Play(animation);
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }

    // ---------------------------------------------------------------- particles
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12, Rectangle = 18 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public Material trailMaterial { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMax = value; constantMin = value; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; curveMax = curve; }
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constantMax;
            public float Evaluate(float time, float lerpFactor) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : Evaluate(time);
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set { colorMax = value; colorMin = value; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get => gradientMax; set { gradientMax = value; gradientMin = value; } }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMin = gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }
            public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradientMax != null ? gradientMax.Evaluate(time) : colorMax;
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        // the settings the modules show (one object so that Instantiate copies them together)
        [Serializable]
        internal sealed class Settings
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve gravityModifier = 0f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopAction stopAction;
            public bool useUnscaledTime;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public bool colorOverLifetimeEnabled;
            public MinMaxGradient colorOverLifetime = Color.white;
            public bool sizeOverLifetimeEnabled;
            public MinMaxCurve sizeOverLifetime = 1f;
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float shapeRadius = 1f;
            public float shapeAngle = 25f;
            public Vector3 shapeScale = Vector3.one;
            public Vector3 shapePosition;
            public Vector3 shapeRotation;
            public bool velocityOverLifetimeEnabled;
            public bool textureSheetEnabled;
        }

        internal Settings m_Settings = new Settings();
        bool m_Playing, m_Paused, m_Emitting;
        float m_PlayStart;
        int m_Emitted;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule(this);

        float Now => m_Settings.useUnscaledTime ? Time.unscaledTime : Time.time;
        bool Finished => !m_Settings.loop && Now - m_PlayStart >= m_Settings.duration + m_Settings.startLifetime.constantMax;

        /// <summary>Playing: since Play(), until Stop() or (not looping) its duration plus the particles' lifetime.</summary>
        public bool isPlaying => m_Playing && !m_Paused && !Finished;
        public bool isEmitting => isPlaying && m_Emitting && (m_Settings.loop || Now - m_PlayStart < m_Settings.duration);
        public bool isStopped => !m_Playing || Finished;
        public bool isPaused => m_Paused;
        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren) => isPlaying;
        public int particleCount => isPlaying ? Math.Min(m_Settings.maxParticles, Math.Max(1, m_Emitted)) : 0;
        public float time { get => m_Playing ? Math.Min(Now - m_PlayStart, m_Settings.duration) : 0f; set => m_PlayStart = Now - value; }
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }
        /// <summary>Host: how many times Play() started this system.</summary>
        public int playCount { get; private set; }

        IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren) { yield return this; yield break; }
            foreach (var ps in m_GameObject.GetComponentsInChildren<ParticleSystem>(true)) yield return ps;
        }

        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var ps in Targets(withChildren)) ps.PlaySelf(); }
        void PlaySelf()
        {
            if (m_Paused) { m_Paused = false; return; }
            if (isPlaying && m_Emitting) return;
            m_Playing = true; m_Emitting = true; m_PlayStart = Now; m_Emitted = 0; playCount++;
        }
        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Targets(withChildren)) { ps.m_Playing = false; ps.m_Emitting = false; ps.m_Paused = false; }
        }
        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var ps in Targets(withChildren)) if (ps.m_Playing) ps.m_Paused = true; }
        public void Clear() => Clear(true);
        public void Clear(bool withChildren) { foreach (var ps in Targets(withChildren)) ps.m_Emitted = 0; }
        public void Emit(int count) { m_Emitted += count; }
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { }

        internal override void EngineOnEnable() { if (m_Settings.playOnAwake) { m_Playing = false; m_Paused = false; PlaySelf(); } }
        internal override void EngineOnDisable() { m_Playing = false; m_Emitting = false; m_Paused = false; }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            Settings S => m_PS.m_Settings;
            public float duration { get => S.duration; set => S.duration = value; }
            public bool loop { get => S.loop; set => S.loop = value; }
            public bool playOnAwake { get => S.playOnAwake; set => S.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => S.startLifetime; set => S.startLifetime = value; }
            public float startLifetimeMultiplier { get => S.startLifetime.constantMax; set => S.startLifetime = value; }
            public MinMaxCurve startSpeed { get => S.startSpeed; set => S.startSpeed = value; }
            public float startSpeedMultiplier { get => S.startSpeed.constantMax; set => S.startSpeed = value; }
            public MinMaxCurve startSize { get => S.startSize; set => S.startSize = value; }
            public float startSizeMultiplier { get => S.startSize.constantMax; set => S.startSize = value; }
            public MinMaxCurve startRotation { get => S.startRotation; set => S.startRotation = value; }
            public MinMaxCurve startDelay { get => S.startDelay; set => S.startDelay = value; }
            public MinMaxCurve gravityModifier { get => S.gravityModifier; set => S.gravityModifier = value; }
            public MinMaxGradient startColor { get => S.startColor; set => S.startColor = value; }
            public float simulationSpeed { get => S.simulationSpeed; set => S.simulationSpeed = value; }
            public int maxParticles { get => S.maxParticles; set => S.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => S.simulationSpace; set => S.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => S.scalingMode; set => S.scalingMode = value; }
            public ParticleSystemStopAction stopAction { get => S.stopAction; set => S.stopAction = value; }
            public bool useUnscaledTime { get => S.useUnscaledTime; set => S.useUnscaledTime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.emissionEnabled; set => m_PS.m_Settings.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_PS.m_Settings.rateOverTime; set => m_PS.m_Settings.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => m_PS.m_Settings.rateOverTime.constantMax; set => m_PS.m_Settings.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => m_PS.m_Settings.rateOverDistance; set => m_PS.m_Settings.rateOverDistance = value; }
            public int burstCount => 0;
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.colorOverLifetimeEnabled; set => m_PS.m_Settings.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => m_PS.m_Settings.colorOverLifetime; set => m_PS.m_Settings.colorOverLifetime = value; }
        }

        public struct SizeOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal SizeOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.sizeOverLifetimeEnabled; set => m_PS.m_Settings.sizeOverLifetimeEnabled = value; }
            public MinMaxCurve size { get => m_PS.m_Settings.sizeOverLifetime; set => m_PS.m_Settings.sizeOverLifetime = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.shapeEnabled; set => m_PS.m_Settings.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => m_PS.m_Settings.shapeType; set => m_PS.m_Settings.shapeType = value; }
            public float radius { get => m_PS.m_Settings.shapeRadius; set => m_PS.m_Settings.shapeRadius = value; }
            public float angle { get => m_PS.m_Settings.shapeAngle; set => m_PS.m_Settings.shapeAngle = value; }
            public Vector3 scale { get => m_PS.m_Settings.shapeScale; set => m_PS.m_Settings.shapeScale = value; }
            public Vector3 position { get => m_PS.m_Settings.shapePosition; set => m_PS.m_Settings.shapePosition = value; }
            public Vector3 rotation { get => m_PS.m_Settings.shapeRotation; set => m_PS.m_Settings.shapeRotation = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.velocityOverLifetimeEnabled; set => m_PS.m_Settings.velocityOverLifetimeEnabled = value; }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem m_PS;
            internal TextureSheetAnimationModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_Settings.textureSheetEnabled; set => m_PS.m_Settings.textureSheetEnabled = value; }
        }
    }
}
