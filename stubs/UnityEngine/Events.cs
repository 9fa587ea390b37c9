// Stand-in for the Unity engine: UnityEngine.Events, callbacks a UI element raises.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized] readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void RemoveListener(UnityAction call) => m_calls.Remove(call);
		public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
	}
}
