// Stand-in for Unity's events (UnityEngine.Events): UnityAction delegates and UnityEvents that keep their listeners
// and call them on Invoke. Persistent listeners stand for the calls Unity's inspector wires (the scene code adds them
// with AddPersistentListener, the host's part); like Unity's, they survive RemoveListener / RemoveAllListeners and run
// before the runtime listeners. Runtime listeners are not serialized (an instantiated copy starts without them);
// persistent ones are, with their target mapped into the copy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>A persistent listener: a method on a target Object (or a static method), kept as names so that
	/// Instantiate copies it with the target mapped into the copy, as Unity's serialized calls are. A lambda on a
	/// plain object is kept as it is, and is not copied.</summary>
	[Serializable]
	internal class PersistentCall
	{
		public Object target;
		public string typeName;
		public string methodName;
		public string[] parameterTypes;
		[NonSerialized] private Delegate _call;

		internal PersistentCall(Delegate call)
		{
			_call = call;
			if (call.Target == null || call.Target is Object)
			{
				target = call.Target as Object;
				typeName = call.Method.DeclaringType.AssemblyQualifiedName;
				methodName = call.Method.Name;
				parameterTypes = Array.ConvertAll(call.Method.GetParameters(), p => p.ParameterType.AssemblyQualifiedName);
			}
		}

		private PersistentCall() { }

		internal Delegate GetDelegate(Type delegateType)
		{
			if (_call != null || methodName == null) return _call;
			var type = Type.GetType(typeName);
			var types = Array.ConvertAll(parameterTypes, Type.GetType);
			var flags = BindingFlags.Public | BindingFlags.NonPublic | (target is null ? BindingFlags.Static : BindingFlags.Instance);
			var method = type?.GetMethod(methodName, flags, null, types, null);
			if (method == null) return null;
			_call = method.IsStatic ? Delegate.CreateDelegate(delegateType, method) : Delegate.CreateDelegate(delegateType, target, method);
			return _call;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		private List<PersistentCall> _persistent = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> _runtime;

		private List<Delegate> Runtime => _runtime ?? (_runtime = new List<Delegate>());

		protected void Add(Delegate call) { if (call != null) Runtime.Add(call); }
		protected void AddPersistent(Delegate call) { if (call != null) _persistent.Add(new PersistentCall(call)); }

		/// <summary>The listeners to call, persistent first, as a snapshot (changes during an Invoke apply next
		/// time). As Unity does, a listener on a destroyed Object is skipped.</summary>
		protected T[] Calls<T>() where T : Delegate
		{
			var all = new List<T>();
			foreach (var p in _persistent)
				if (p.GetDelegate(typeof(T)) is T d && Allowed(d)) all.Add(d);
			if (_runtime != null)
				foreach (T d in _runtime)
					if (Allowed(d)) all.Add(d);
			return all.ToArray();
		}

		private static bool Allowed(Delegate d) => !(d.Target is Object o) || o != null;

		public void RemoveAllListeners() { _runtime?.Clear(); }
		public override string ToString() => base.ToString() + " " + GetType().FullName;
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void AddPersistentListener(UnityAction call) => AddPersistent(call);
		public void Invoke() { foreach (var c in Calls<UnityAction>()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void Invoke(T0 arg0) { foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) => Add(call);
		public void Invoke(T0 arg0, T1 arg1) { foreach (var c in Calls<UnityAction<T0, T1>>()) c(arg0, arg1); }
	}
}
