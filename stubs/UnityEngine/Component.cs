// Stand-in for the Unity engine (UnityEngine.Component, Behaviour, MonoBehaviour): component look-ups,
// enabled / isActiveAndEnabled, coroutines and Invoke. The messages (Awake, Start, Update...) are
// found by name through reflection and sent by EngineLoop, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        // engine components (not MonoBehaviours) hear of activation through these
        internal virtual void EngineOnEnable() { }
        internal virtual void EngineOnDisable() { }
        // called on a copy made by Instantiate after its fields were copied from the original
        internal virtual void EngineOnCloned(Component original) { }

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        internal override string GetNameInternal() => m_GameObject != null ? m_GameObject.name : m_Name;
        internal override void SetNameInternal(string value) { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value ?? ""; }

        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => m_GameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>(false);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineLoop.OnEnabledChanged(this);
            }
        }

        // as Unity: a MonoBehaviour counts once its OnEnable has been sent (so not yet during Awake)
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && !m_Destroyed && m_GameObject.activeInHierarchy
                                          && (!(this is MonoBehaviour mb) || mb.m_OnEnableCalled);
    }

    public class MonoBehaviour : Behaviour
    {
        // engine bookkeeping (not serialized, not copied by Instantiate)
        internal bool m_Awakened;
        internal bool m_OnEnableCalled;
        internal bool m_StartQueued;
        internal bool m_Started;
        internal bool m_Registered;

        // ---------------------------------------------------------------- coroutines
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || m_Destroyed || !m_GameObject.activeInHierarchy || m_GameObject.m_IsAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) Coroutines.Stop(this, routine); }
    }
}
