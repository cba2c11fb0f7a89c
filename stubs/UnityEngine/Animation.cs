// Stand-in for the Unity engine: AnimationCurve (Hermite between keys, as Unity), Animator (remembers
// its parameters and the last state played; no clips run), ParticleSystem and its modules (whether it
// plays, its main / emission / colour settings; nothing is simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

    /// <summary>
    /// Unity's Keyframe also holds tangent weights and a weighted mode. This one has neither, so
    /// Evaluate always uses plain, unweighted Hermite tangents.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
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
    }

    // ---------------------------------------------------------------- animator
    public class Animator : Behaviour
    {
        readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        readonly HashSet<int> m_Triggers = new HashSet<int>();
        readonly List<string> m_TriggerHistory = new List<string>();
        int m_StateHash;
        string m_StateName;
        float m_StateStart;

        public float speed { get; set; } = 1f;

        /// <summary>Host: raised on SetTrigger, with the trigger's name (the stand-in runs no state machine).</summary>
        public event Action<Animator, string> triggered;
        /// <summary>Host: raised on Play / CrossFade with the state's name.</summary>
        public event Action<Animator, string> played;
        /// <summary>Host: the triggers set so far, in order.</summary>
        public IReadOnlyList<string> triggerHistory => m_TriggerHistory;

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

        // The controller's defaults: the parameters set before the Animator first wakes (on a prefab, or on a scene
        // object while the scene is built). Like Unity's, it goes back to them when disabled, and a copy starts with them.
        readonly Dictionary<int, object> m_Defaults = new Dictionary<int, object>();
        bool m_Woken;

        internal override void EngineOnEnable() => m_Woken = true;
        internal override void EngineOnDisable()
        {
            m_Params.Clear();
            m_Triggers.Clear();
            foreach (var d in m_Defaults) m_Params[d.Key] = d.Value;
        }
        internal override void EngineOnCloned(Component original)
        {
            var a = (Animator)original;
            foreach (var n in a.m_Names) m_Names[n.Key] = n.Value;
            foreach (var d in a.m_Defaults) m_Defaults[d.Key] = m_Params[d.Key] = d.Value;
        }

        /// <summary>
        /// Any name is taken and becomes a parameter here. Unity's Animator only sets parameters
        /// its controller declares, and it logs a warning for an unknown name.
        /// </summary>
        public void SetBool(string name, bool value) { int id = Id(name); m_Params[id] = value; if (!m_Woken) m_Defaults[id] = value; }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && v is bool b ? b : m_Triggers.Contains(id);
        /// <summary>
        /// No state machine runs, so a trigger is never used up by a transition. It stays set, and
        /// GetBool reports it, until ResetTrigger or a disable clears it. In Unity a transition
        /// resets the trigger it takes.
        /// </summary>
        public void SetTrigger(string name) { int id = Id(name); m_Triggers.Add(id); m_TriggerHistory.Add(name); ScheduleEvents(name); triggered?.Invoke(this, name); }
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) { m_StateName = stateName; Play(Id(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_StateHash = stateNameHash;
            if (m_Names.TryGetValue(stateNameHash, out var n)) m_StateName = n;
            m_StateStart = Time.time;
            ScheduleEvents(m_StateName);
            played?.Invoke(this, m_StateName);
        }
    }

    // ---------------------------------------------------------------- particles
    public enum ParticleSystemCurveMode { Constant = 0 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMin = gradientMax = gradient; }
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
            public bool useUnscaledTime;
            public MinMaxGradient colorOverLifetime = Color.white;
        }

        internal Settings m_Settings = new Settings();
        bool m_Playing, m_Paused, m_Emitting;
        float m_PlayStart;
        int m_Emitted;

        public MainModule main => new MainModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        float Now => m_Settings.useUnscaledTime ? Time.unscaledTime : Time.time;
        bool Finished => !m_Settings.loop && Now - m_PlayStart >= m_Settings.duration + m_Settings.startLifetime.constantMax;

        /// <summary>Playing: since Play(), until Stop() or (not looping) its duration plus the particles' lifetime.</summary>
        public bool isPlaying => m_Playing && !m_Paused && !Finished;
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
        /// <summary>
        /// stopBehavior is ignored. No particles exist in this stub, so StopEmittingAndClear and
        /// StopEmitting end in the same state.
        /// </summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Targets(withChildren)) { ps.m_Playing = false; ps.m_Emitting = false; ps.m_Paused = false; }
        }

        internal override void EngineOnEnable() { if (m_Settings.playOnAwake) { m_Playing = false; m_Paused = false; PlaySelf(); } }
        internal override void EngineOnDisable() { m_Playing = false; m_Emitting = false; m_Paused = false; }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            Settings S => m_PS.m_Settings;
            /// <summary>
            /// This setter changes the duration at any time. Unity refuses the change, and logs an
            /// error, while the system is still playing.
            /// </summary>
            public float duration { get => S.duration; set => S.duration = value; }
            public MinMaxCurve startLifetime { get => S.startLifetime; set => S.startLifetime = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_PS;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_PS = ps; }
            public MinMaxGradient color { get => m_PS.m_Settings.colorOverLifetime; set => m_PS.m_Settings.colorOverLifetime = value; }
        }
    }
}
